/*
 * Base for ammunition items. The constructor copies the damage bounds from the projectile kind.
 * Each update, a shot piece in the world turns to face along its velocity and tests its center
 * against creatures in its chunk. A hit deals random damage between the bounds and stops the
 * piece, and a tile collision also ends the shot.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// Stackable ammunition. Each kind names the projectile its rounds become; an ammo item can
    /// also fly itself (arrows, bolts), damaging the first creature it meets.
    /// </summary>
    abstract class Ammo : InventoryItem
    {
        public Projectile ProjectileObject;

        public float MinDamage;
        public float MaxDamage;

        public Ammo(string itemTextureName, Projectile projectileObject) : base(0, 0, ContentHandler.GetItemTextureBounds(itemTextureName))
        {
            ProjectileObject = projectileObject;
            Stackable = true;
            IsAmmo = true;
            Category = "ammo";
            // With no projectile, the bounds stay 0 until a subclass sets them.
            if (projectileObject != null)
            {
                MinDamage = projectileObject.MinDamage;
                MaxDamage = projectileObject.MaxDamage;
            }
        }

        /// <summary>
        /// A shot piece points along its flight and hits the first creature in its way.
        /// </summary>
        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            if (!_shot || !IsInWorld)
            {
                return;
            }
            if (Velocity != Vector2.Zero)
            {
                // Rotation is left as it was once the piece stops moving.
                _rotation = (float)System.Math.Atan2(VelY, VelX);
            }
            if (CurChunk == null)
            {
                return;
            }
            Vector2 tip = CurGlobalCenter;
            // A copy of the list is walked, so the live list can change during a hit without
            // breaking the loop.
            foreach (LivingEntity livingEntity in new System.Collections.Generic.List<LivingEntity>(CurChunk.NearbyMobs))
            {
                // The shooter and dead or dying creatures are skipped. Only the first creature
                // that contains the center point is hit.
                if (livingEntity == Owner || livingEntity.IsDead || livingEntity.Dying)
                {
                    continue;
                }
                if (livingEntity.IsPointColliding((int)tip.X, (int)tip.Y))
                {
                    HitLivingEntity(livingEntity, tip);
                    break;
                }
            }
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);
            // Damage is uniform from Min up to Max. If Max is below Min, the spread is clamped to
            // 0: bounds 5..8 give 5 + r*3, while 8..5 always give 8.
            float damage = MinDamage + (float)MathUtils.random.NextDouble() * System.Math.Max(0f, MaxDamage - MinDamage);
            // Without an owner, the damage is credited to LivingEntity.World.
            lE.DamagedByDirectDamage(Owner ?? LivingEntity.World, damage, collisionPoint, DamageType.PUNCTURE);
            _shot = false;
            Velocity = Vector2.Zero;
        }

        public override void Collided(BoxSide side, Map map)
        {
            base.Collided(side, map);
            // The shot ends on a tile collision without stopping the velocity, unlike a creature
            // hit.
            _shot = false;
        }
    }
}
