/*
 * Timed health change that pays out a fixed amount per tick, at a set tick rate, for a limited
 * number of ticks. The caller polls getHealthEffect with the game clock and applies the returned
 * amount; activeEffect becomes false once the final ticks are paid.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities
{
    class HealthEffect
    {
        private readonly int _healthPerTick;
        private int _ticksRemaining;
        private readonly int _ticksPerSecond;
        /// <summary>
        /// Start of the interval not yet counted; 0 means the effect has not started.
        /// </summary>
        private double _gameTimeMiliseconds;

        public bool activeEffect;
        public HealthEffect(int healthPerTick, int ticksPerSecond, int ticks)
        {
            _healthPerTick = healthPerTick;
            _ticksPerSecond = ticksPerSecond;
            _ticksRemaining = ticks;
            _gameTimeMiliseconds = 0;
            activeEffect = true;
        }

        public int getHealthEffect(GameTime gameTime)
        {
            // The first call only records the clock and returns 0; if the clock reads exactly 0 at
            // that point, the next call does the same again.
            if (_gameTimeMiliseconds == 0)
            {
                _gameTimeMiliseconds = gameTime.TotalGameTime.TotalMilliseconds;
                return 0;
            }

            if (_ticksRemaining > 0)
            {
                double timeElapsed = gameTime.TotalGameTime.TotalMilliseconds - _gameTimeMiliseconds;
                // time elapsed / (1000 / ticksPerSecond) = tick
                int ticksElapsed = 0;
                // The test is strictly greater: at 4 ticks per second the interval is 250 ms, so
                // exactly 250 ms counts no tick. A ticksPerSecond of 0 makes the interval infinite
                // in double math, so no tick ever fires.
                if (timeElapsed > (1000d/_ticksPerSecond))
                {
                    ticksElapsed = (int)(timeElapsed / (1000d / _ticksPerSecond));
                    // When at least as many ticks have passed as remain, the rest is paid out at
                    // once and activeEffect becomes false.
                    if (ticksElapsed >= _ticksRemaining)
                    {
                        activeEffect = false;
                        return _healthPerTick * _ticksRemaining;
                    }

                    // Only whole ticks are consumed: at 250 ms per tick, 600 ms elapsed pays 2
                    // ticks and moves the start by 500 ms, carrying 100 ms over to the next call.
                    _gameTimeMiliseconds += ticksElapsed * (1000d / _ticksPerSecond);
                    _ticksRemaining -= ticksElapsed;
                }

                return _healthPerTick * ticksElapsed;
            }

            return 0;
        }
    }
}
