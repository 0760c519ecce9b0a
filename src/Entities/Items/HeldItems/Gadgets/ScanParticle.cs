/*
 * A scan particle that moves at constant velocity and fades linearly over its lifetime. While
 * still bright, it checks the tile under it. On a non-air tile with an overlay, it marks that tile
 * coordinate in WristScanner.LitTileDict and dies. The ping sound plays only the first time a tile
 * is marked.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    class ScanParticle
    {
        double _lifeTimeRemainingSeconds;
        double _startingTimeSeconds;
        public bool IsDead;
        public double Alpha = 1d;
        public Vector2 Position;
        public Vector2 Velocity;

        public ScanParticle(Vector2 position, Vector2 velocity, double lifeTime)
        {
            // Remaining and starting lifetimes are kept separately so Alpha can be their ratio.
            _lifeTimeRemainingSeconds = lifeTime;
            _startingTimeSeconds = lifeTime;
            Position = position;
            Velocity = velocity;

        }

        public void Update(float deltaSeconds, Map map)
        {
            _lifeTimeRemainingSeconds -= deltaSeconds;
            // The death check comes before the alpha update, so Alpha is never recomputed from a
            // non-positive remaining time.
            if(_lifeTimeRemainingSeconds <= 0d)
            {
                IsDead = true;
                return;
            }
            // With lifetime 2 s, after 0.5 s the remaining time is 1.5 and Alpha is 0.75. Alpha
            // stays above 0.6 only during the first 40% of the particle's life.
            Alpha = _lifeTimeRemainingSeconds / _startingTimeSeconds;

            // The tile coordinate serves as the dictionary key, and the tile itself is tested for
            // air and overlay.
            IntPoint intPoint = Map.GetTileLocAtPoint(Position);
            Tile scannedTile = map.GetTileAtPoint(Position);

            if(Alpha > .6f && !scannedTile.IsAir() && scannedTile.OverlayType != Types.OverlayType.NULL)
            {
                float extraLit;
                // A tile already in the dictionary gets no second sound, but the particle still
                // dies on it.
                if(WristScanner.LitTileDict.TryGetValue(intPoint, out extraLit) == false)
                {
                    Audio.AudioHandler.PlayPositionalSoundFX("scanner_ore_ping", Position);
                    WristScanner.LitTileDict[intPoint] = 1f;
                }
                
                IsDead = true;
            }

            // Movement comes after the check, so each check tests the position reached on the
            // previous update.
            Position += Velocity * deltaSeconds;
        }
    }
}
