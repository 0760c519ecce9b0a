/*
 * A straight, gravity-free ice bolt that deals 25 to 30 damage to players, mobs or its owner and
 * stops on ground. It shows its own ice-dart particle effects, and each hit also freezes the
 * target.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class IceDart : MagicProjectile
    {
        public IceDart(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner, LivingEntity target, int alienEnergyValue, float damageMod)
            : base(spell, map, x, y, velocity, owner, target, alienEnergyValue, damageMod)
        {
            HarmsPlayers = true;
            HarmsMobs = true;
            HarmsOwner = true;

            NoticesGravity = false;
            Seeking = false;
            CollidesWithGround = true;

            MinDamage = 25;
            MaxDamage = 30;
        }

        /// <summary>
        /// Adds nothing beyond the base update.
        /// </summary>
        public override void Update(Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);
        }

        protected override void ExplodeFX()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/spell_ice_dart_impact", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING);
        }

        protected override void HandleDurationFX()
        {
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spell_ice_dart", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING);
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);

            // Runs after the base hit handling. It adds to lE a FREEZE status effect built by
            // StatusEffect.GetStatusEffectByType with the arguments 2000f, 1f, false, false.
            lE.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.FREEZE, lE, 2000f, 1f, false, false));
        }
    }
}
