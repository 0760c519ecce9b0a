/*
 * Fires a straight, gravity-free bolt that can hurt players, mobs and its owner, and that stops on
 * ground. Whenever it strikes a tile or a living entity, it runs the base hit handling and then
 * drops an MS_FlashFreeze magic structure at the impact. It uses the homeward particle effects.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.MagicStructures;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class FlashFreezeBolt : MagicProjectile
    {
        public FlashFreezeBolt(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner, 
            LivingEntity target, int alienEnergyValue, float damageMod) 
            : base(spell, map, x, y, velocity, owner, target, alienEnergyValue, damageMod)
        {
            HarmsPlayers = true;
            HarmsMobs = true;
            HarmsOwner = true;

            NoticesGravity = false;
            Seeking = false;
            CollidesWithGround = true;
        }

        protected override void ExplodeFX()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/spell_homeward_impact", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING);
        }

        protected override void HandleDurationFX()
        {
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spell_homeward", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, 
            Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            EmitFlashFreeze(collisionPoint);
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);

            EmitFlashFreeze(collisionPoint);
        }

        /// <summary>
        /// Subtracting Velocity steps back one velocity step along the flight path, so the
        /// structure sits on the approach side of the impact point. There is no host check or
        /// network call here: the structure is added to whichever map runs this.
        /// </summary>
        private void EmitFlashFreeze(Vector2 position)
        {
            var ff = new MS_FlashFreeze(_map, position - Velocity, 6000);
            _map.AddMagicStructure(ff);
        }
    }
}
