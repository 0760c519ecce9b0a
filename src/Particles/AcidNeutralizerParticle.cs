/*
 * Neutralizer spray drop that dies on its first hit. Landing on solid ground gives the tile the
 * acid-neutralizer covering, and touching a living entity ends its SPITTER_SPIT status effects.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Utils;

namespace SignsOfLife.Particles
{
    /// <summary>
    /// A drop of neutralizer spray. Tiles it lands on get the neutralizer covering, and on a
    /// creature or player it washes off any acid burn.
    /// </summary>
    internal class AcidNeutralizerParticle : CollisionParticle
    {
        public AcidNeutralizerParticle(Entity owner, Vector2 position, Vector2 velocity, string particleName, int lifeTime)
            : base(owner, position, velocity, particleName, lifeTime)
        {
            _dieOnHit = true;
        }

        public override void HitTile(Map map, int tileX, int tileY)
        {
            base.HitTile(map, tileX, tileY);
            // When connected to a remote server, the drop leaves the tile unchanged here.
            if (NetworkUtils.IsConnectedToRemoteServer)
                return;
            // The column goes through LoopInt with the column count; rows are only bounds-checked,
            // and out-of-range rows are ignored.
            tileX = MathUtils.LoopInt(map.GetNumCols(), tileX);
            if (tileY < 0 || tileY >= map.GetNumRows())
                return;
            Tile tile = map.GetTileUnsafe(tileX, tileY);
            // Air and already-covered tiles are skipped, so SetTile runs only when the covering
            // actually changes.
            if (!tile.IsAir() && tile.CoveringType != CoveringType.ACID_NEUTRALIZER)
            {
                tile.CoveringType = CoveringType.ACID_NEUTRALIZER;
                map.SetTile(tileX, tileY, tile, true);
            }
        }

        public override void HitLivingEntity(LivingEntity livingEntity)
        {
            base.HitLivingEntity(livingEntity);
            IsDead = true;
            // Effects are flagged dead rather than removed, so the collection is not altered while
            // it is being enumerated.
            foreach (Entities.StatusEffects.StatusEffect statusEffect in livingEntity.StatusEffects)
            {
                if (statusEffect.EffectType == Entities.StatusEffects.StatusEffectType.SPITTER_SPIT)
                    statusEffect.IsDead = true;
            }
        }
    }
}
