/*
 * Strikes one tile column from above for a set time. Update counts the remaining time down and,
 * every 100 ms, finds the column's current highest block, sets it burning for 4 s, lights the spot
 * and plays an impact effect. The height is looked up again on each strike, so the beam follows
 * the surface as blocks change.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Maps
{
    /// <summary>
    /// World event: a beam from orbit strikes the surface at one column for a while, setting the
    /// top block there on fire and lighting the area.
    /// </summary>
    class SpaceLaser
    {
        private const int IGNITE_TIME_MS = 4000;
        private const int STRIKE_INTERVAL_MS = 100;

        private int _tileX;
        private float _remainingMS;
        private float _strikeTimerMS;

        public SpaceLaser(int tileX, int durationMS)
        {
            _tileX = tileX;
            _remainingMS = durationMS;
        }

        public bool IsDone
        {
            get { return _remainingMS <= 0; }
        }

        public void Update(Map map, GameTime gameTime)
        {
            if (IsDone)
            {
                return;
            }
            float elapsedMS = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            _remainingMS -= elapsedMS;
            // The strike timer starts at zero, so the first Update that runs strikes at once.
            _strikeTimerMS -= elapsedMS;
            if (_strikeTimerMS > 0)
            {
                return;
            }
            _strikeTimerMS = STRIKE_INTERVAL_MS;
            int tileY = map.GetHighestBlock(_tileX);
            // Aimed at the horizontal middle of the column and the top edge of the block.
            Vector2 strikePoint = new Vector2(_tileX * EnumUtils.TILE_SIZE + EnumUtils.TILE_SIZE / 2, tileY * EnumUtils.TILE_SIZE);
            map.IgniteTile(_tileX, tileY, IGNITE_TIME_MS);
            map.LightRadiusSimple(strikePoint, 8f);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/thermothrower_projectileHeat_impact", strikePoint, ParticleDepth.OVER_LIGHTING, 0f);
        }
    }
}
