/*
 * An egg that is thrown or fired as ammo and breaks on its first hit. A creature it touches in
 * flight takes a flat Damage and the egg shatters, and a block it hits while flying also shatters
 * it. Shatter plays the splat particles and sound, then lets the base take the egg out of the
 * world.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades
{
    /// <summary>
    /// An egg: thrown (or fired from the egg gun) it splats on whatever it hits, hurting a
    /// creature for Damage.
    /// </summary>
    class ThrowableEgg : Throwable
    {
        public ThrowableEgg() : base("egg_brown")
        {
            Name = "Brown Egg";
            Description = "A fragile brown egg. It would make a satisfying splat.";
            Stackable = true;
            IsAmmo = true;
            NewInventoryItemType = InventoryItemType.BROWN_EGG;
            _hitsMobs = true;
            Damage = 2;
        }

        protected override void HitLivingEntity(LivingEntity livingEntity)
        {
            // Only a flying egg hurts; an egg lying in the world and touching a creature does
            // nothing.
            if (!_thrown)
            {
                return;
            }
            livingEntity.DamagedByDirectDamage(Owner ?? LivingEntity.World, Damage, CurGlobalCenter, DamageType.PHYSICAL);
            Shatter(_map, CurGlobalCenter);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            // Read before the base call, because the base clears _thrown when landing on a bottom
            // side and the splat would then be skipped.
            bool wasThrown = _thrown;
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            if (wasThrown)
            {
                Shatter(_map, CurGlobalCenter);
            }
        }

        public override void Shatter(Map map, Vector2 centerPos)
        {
            // Effects come first, while the egg is still in the world.
            ParticleHandler.TriggerManagedOnce("ParticleEffects/egg_splat", centerPos, ParticleDepth.OVER_LIGHTING);
            AudioHandler.PlayPositionalSoundFX("egg_splat", centerPos);
            base.Shatter(map, centerPos);
        }
    }
}
