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

        public Arrow(string itemTextureName, string name) : base(itemTextureName, null)
        {
            Name = name;
            ArrowBalanceSettings balanceSettings;
            if (name != null && Config.ArrowBalanceSettingsByNameDict.TryGetValue(name, out balanceSettings))
            {
                MinDamage = balanceSettings.MinDamage;
                MaxDamage = balanceSettings.MaxDamage;
                Description = balanceSettings.Description;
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

        public override void Collided(BoxSide side, Map map)
        {
            base.Collided(side, map);
            _isColliding = true;
        }
    }
}
