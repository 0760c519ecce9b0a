/*
 * Counts down heat on one tile. Each Update subtracts elapsed game time, marks the record dead at
 * zero or below, and otherwise re-triggers a burn overlay particle at the tile's center under a
 * fixed particle ID. Refresh revives the same record.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    internal class TileHeatData
    {
        public bool IsDead;

        public int TileX;

        public int TileY;

        private double _heatTimeRemainingMS;

        private int _pID;

        public TileHeatData(int tileX, int tileY, double heatTimeMS)
        {
            TileX = tileX;
            TileY = tileY;
            _heatTimeRemainingMS = heatTimeMS;
            // The ID is taken once and reused on every Update and across Refresh calls.
            _pID = ParticleHandler.GetNextParticleID();
        }

        public void Update(GameTime gameTime)
        {
            _heatTimeRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_heatTimeRemainingMS <= 0)
            {
                IsDead = true;
            }

            if (!IsDead)
            {
                // Converts the tile to its center point, e.g. tile (2,3) gives (80,112).
                Vector2 tilePos = new Vector2(TileX * 32 + 16, TileY * 32 + 16);
                ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/mining_laser_tileBurn_overlay", tilePos, ParticleDepth.OVER_LIGHTING, 0f, null, null, null);
            }
        }

        public void Refresh(int tileX, int tileY, double heatTimeMS)
        {
            TileX = tileX;
            TileY = tileY;
            _heatTimeRemainingMS = heatTimeMS;
            // Clearing the flag lets Update trigger the overlay again under the original _pID.
            IsDead = false;
        }
    }
}
