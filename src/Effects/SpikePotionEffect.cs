/*
 * A GameEffect with a fixed 1.5 s life whose Extension curve sets both the drawn length and when
 * the spike hurts. Started plays a particle burst for its direction. Each later update, while the
 * spike is at least half out, checks mobs in the chunk at Position and damages and pushes each one
 * only the first time, tracked in _hit.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Effects
{
    /// <summary>
    /// One spike of a spike potion's wave: it bursts out of the surface in its direction,
    /// impales every creature it reaches once, holds, then sinks back.
    /// </summary>
    class SpikePotionEffect : GameEffect
    {
        private const int LIFETIME_MS = 1500;
        /// <summary>
        /// Extension grows over the first 15 % (225 ms), stays full until 80 % (1200 ms), then
        /// sinks over the last 300 ms.
        /// </summary>
        private const float GROW_PART = 0.15f;
        private const float SINK_PART = 0.8f;
        private const float DAMAGE = 25f;

        private Texture2D _texture;
        private Rectangle _spriteBounds;
        private List<LivingEntity> _hit = new List<LivingEntity>();

        public SpikePotionEffect()
            : base(32, 64, LIFETIME_MS)
        {
            _texture = ContentHandler.GetTexture("SpriteSheets/EffectsSpriteSheet");
            _spriteBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/EffectsSpriteSheetMap", "spike_potion_spike");
        }

        /// <summary>How far out the spike stands, 0 to 1.</summary>
        private float Extension
        {
            get
            {
                float progress = Progress;
                if (progress < GROW_PART)
                    return progress / GROW_PART;
                // E.g. at 1350 ms progress is 0.9, so 1 - 0.1/0.2 = 0.5.
                if (progress > SINK_PART)
                    return 1f - (progress - SINK_PART) / (1f - SINK_PART);
                return 1f;
            }
        }

        protected override void Started(Map map)
        {
            // Indexed by Direction's enum value, so this order must match EffectDirection.
            string[] names = { "up", "down", "left", "right" };
            ParticleHandler.TriggerManagedOnce("ParticleEffects/spike_potion_" + names[(int)Direction], Position, ParticleDepth.OVER_LIGHTING);
        }

        protected override void UpdateEffect(GameTime gameTime, Map map)
        {
            // Extension is at least 0.5 from 112.5 ms (progress 0.075) to 1350 ms (progress 0.9),
            // so only that window can hurt.
            if (Extension < 0.5f)
                return;
            Chunk chunk = map.GetChunkAtPoint(Position);
            if (chunk == null)
                return;
            // Only mobs listed as near the one chunk holding Position are tested.
            foreach (LivingEntity mob in chunk.NearbyMobs)
            {
                // _hit stops a mob from being struck on every frame it overlaps; dying mobs are
                // skipped.
                if (!_hit.Contains(mob) && !mob.Dying && mob.IsAtPointSemiOptimized(Position))
                {
                    _hit.Add(mob);
                    // The damage is credited to the local player.
                    mob.DamagedByDirectDamage(SpaceGame._playerEntity, DAMAGE, Position, DamageType.HALF_PIERCE);
                    // The push angle is the spike's rotation turned back a quarter turn, scaled by
                    // 8 and added to the current velocity.
                    mob.Velocity += GeomUtils.angleRadToVector(GetDirectionRotation() - MathHelper.PiOver2) * 8f;
                }
            }
        }

        protected override void DrawEffect(SpriteBatch spriteBatch)
        {
            // The scale (1, Extension) stretches only the height, about the sprite's centre, so
            // the spike grows both ways from Position.
            spriteBatch.Draw(_texture, Position, _spriteBounds, Color.White, GetDirectionRotation(),
                new Vector2(_spriteBounds.Width / 2f, _spriteBounds.Height / 2f), new Vector2(1f, Extension), SpriteEffects.None, 0f);
        }
    }
}
