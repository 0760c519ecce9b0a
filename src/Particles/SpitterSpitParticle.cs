using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.StatusEffects;

namespace SignsOfLife.Particles
{
    /// <summary>
    /// A glob of corrosive spit (from a spitter or a spitter pistol). It splashes on what it
    /// hits: acid damage and a lingering spitter-spit burn, and it eats into the tile it lands on.
    /// </summary>
    internal class SpitterSpitParticle : CollisionParticle
    {
        private const float DAMAGE = 4f;
        private readonly Entity _owner;
        public float _damageScale = 1f;

        public SpitterSpitParticle(Entity owner, Vector2 position, Vector2 velocity, int lifeTime)
            : base(owner, position, velocity, "spitter_spit", lifeTime)
        {
            _owner = owner;
            _dieOnHit = true;
        }

        public override void HitLivingEntity(LivingEntity livingEntity)
        {
            base.HitLivingEntity(livingEntity);
            IsDead = true;
            DynamicEntity source = _owner as DynamicEntity;
            if (source != null && source.Owner != null && !(source is LivingEntity))
            {
                source = source.Owner;
            }
            livingEntity.DamagedByDirectDamage(source, DAMAGE * _damageScale, Position, DamageType.CORROSIVE);
            livingEntity.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.SPITTER_SPIT, livingEntity, 3000f, 1f, false));
        }

        public override void HitTile(Maps.Map map, int tileX, int tileY)
        {
            base.HitTile(map, tileX, tileY);
            if (!Network.NetworkUtils.IsConnectedToRemoteServer)
            {
                map.CorrodeTile(tileX, tileY, 3000, 1f);
            }
        }
    }
}
