using Microsoft.Xna.Framework;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// Ammo that is itself the projectile: fired from a bow or rivet gun, it flies as an item,
    /// sticks into what it hits (_isAttached) and can be picked up again. Its damage comes from
    /// the arrow balance settings of its name.
    /// </summary>
    class Arrow : Ammo
    {
        public bool _isColliding;
        public bool _isAttached;

        /// <summary>
        /// How fast this kind flies compared with a plain arrow, and how drawn the bow was when it
        /// was shot (damage scales with it).
        /// </summary>
        public float _velocityModifier = 1f;
        public float _chargePercent = 1f;

        public Arrow(string itemTextureName, string name) : base(itemTextureName, null)
        {
            Name = name;
            ArrowBalanceSettings balanceSettings;
            if (name != null && Config.ArrowBalanceSettingsByNameDict.TryGetValue(name, out balanceSettings))
            {
                MinDamage = balanceSettings.MinDamage;
                MaxDamage = balanceSettings.MaxDamage;
                Description = balanceSettings.Description;
                _velocityModifier = balanceSettings.VelocityModifier > 0 ? balanceSettings.VelocityModifier : 1f;
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            if (_isAttached)
            {
                return;
            }
            base.Update(gameTime, map);
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            float minDamage = MinDamage;
            float maxDamage = MaxDamage;
            MinDamage *= _chargePercent;
            MaxDamage *= _chargePercent;
            base.HitLivingEntity(lE, collisionPoint);
            MinDamage = minDamage;
            MaxDamage = maxDamage;
        }

        public override void Collided(BoxSide side, Map map)
        {
            base.Collided(side, map);
            _isColliding = true;
        }
    }
}
