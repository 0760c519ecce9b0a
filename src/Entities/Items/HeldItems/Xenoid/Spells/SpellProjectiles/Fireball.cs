/*
 * A gravity-affected fireball that explodes on contact with a living entity, terrain or a static
 * prefab, and sets nearby targets on fire. Each contact override runs its base handler and then
 * Detonate. Detonate makes an explosion, then applies a FIRE status effect to chunk mobs and to
 * map players who are inside a radius around the blast and in line of sight of it.
 */
using Microsoft.Xna.Framework;

using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Audio;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class Fireball : Entities.Items.Weapons.Guns.Projectiles.MagicProjectile
    {
        public Fireball(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner, LivingEntity target, int alienEnergyValue, float damageMod) : base(spell, map, x, y, velocity, owner, target, alienEnergyValue, damageMod)
        {
            HarmsPlayers = true;
            HarmsMobs = true;
            HarmsOwner = true;
            NoticesGravity = true;
            Seeking = false;
            CollidesWithGround = true;
        }

        protected override void ExplodeFX()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/spell_fireball_impact", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING, 0, null, null, null);
            AudioHandler.PlayPositionalSoundFX("fireball_spell_impact", Pos, 0);
        }

        protected override void HandleDurationFX()
        {
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spell_fireball", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING, 0, null, null, null);
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);

            this.Detonate();
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            this.Detonate();
        }

        protected override void HitStaticPrefab(StaticPrefab staticPrefab, Vector2 collisionPoint)
        {
            base.HitStaticPrefab(staticPrefab, collisionPoint);

            this.Detonate();
        }

        private void Detonate()
        {
            // With no map there is nothing to explode or search, so detonation is skipped.
            if (_map == null) return;
            _map.BetterExplosion(Pos, 7, 4, false, null);
            // Mobs are only searched in the chunk at the blast point, through its NearbyMobs list.
            // Players are searched map-wide below.
            Chunk c = _map.GetChunkAtPoint(Pos);
            if (c != null)
            {
                foreach (LivingEntity le in c.NearbyMobs)
                {
                    // Mobs of type XENOID_SPECIALIST are never set on fire by the blast.
                    if (le.LivingEntityType != LivingEntityType.XENOID_SPECIALIST)
                    {
                        // The reach is 64 plus the mob's rough bounding radius, so a mob with
                        // radius 20 is caught when its centre is within 84 units.
                        if (GeomUtils.isWithin(le.CurGlobalCenter, Pos, 64 + le.BoundingRadiusRough))
                        {
                            // Line of sight from the mob to the blast is required, so terrain in
                            // between blocks the fire.
                            if(_map.IsLineOfSight(le.CurGlobalCenter, Pos))
                            {
                                // FIRE is created with arguments 5000 and 3. Mobs and players get
                                // the same values.
                                le.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.FIRE, le, 5000, 3));
                            }
                        }
                    }
                }
            }
            foreach (PlayerEntity player in _map.Players)
            {
                // Players use only half their rough radius: a radius of 20 gives a reach of 74,
                // where a mob of the same radius gets 84.
                if (GeomUtils.isWithin(player.CurGlobalCenter, Pos, 64 + player.BoundingRadiusRough / 2))
                {
                    if(_map.IsLineOfSight(player.CurGlobalCenter, Pos))
                    {
                        player.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.FIRE, player, 5000, 3));
                    }
                }
            }
        }
    }
}
