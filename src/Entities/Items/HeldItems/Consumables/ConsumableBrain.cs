/*
 * A throwable, edible human brain that bursts into a spray of fleshy particles when it hits a tile
 * or a living entity fast enough. Mob hits are routed into the same Collided path as tile hits.
 * Collided compares the summed absolute last velocity against a burst threshold that is rolled in
 * the constructor, and calls Shatter when it is exceeded. Shatter plays a squish sound and spawns
 * ten fading, shrinking, colour-shifting particles above the lighting layer.
 */
using System;

using Microsoft.Xna.Framework;

using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Network;
using SignsOfLife.Audio;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.HeldItems.Consumables
{
    class ConsumableBrain : Consumable
    {
        #region Member Variables

        /// <summary>
        /// The speed a collision must exceed to burst the brain; rolled once per instance from the
        /// min/max pair below.
        /// </summary>
        private float _burstThreshhold;
        float _burstThreshholdMin = 3f;
        float _burstThresholdMax = 3f;

        Vector2 _spitStartScale = new Vector2(0.02f, 0.02f);
        Vector2 _spitEndScale= new Vector2(0.01f, 0.01f);
        double _magnitudeScale = 1d;
        Color _spitStartColor = new Color(204, 153, 153);
        Color _spitEndColor = new Color(153, 102, 102);
        #endregion

        #region Constructors

        public ConsumableBrain() : base("hahn_brain", 0.1f)
        {
            Name = "Human Brain";
            Category = "Consumable";
            Stackable = true;
            Description = "A human brain. It looks like it was living... until recently.";

            NewInventoryItemType = InventoryItemType.BRAIN;
            _consumeAction = ConsumeAction.EAT;
            // Uniform roll in [min, max); with both bounds at 3 this is 0 * NextDouble() + 3, so
            // the threshold is always 3.
            _burstThreshhold = (float)MathUtils.random.NextDouble() * (_burstThresholdMax - _burstThreshholdMin) + _burstThreshholdMin;
            _hitsMobs = true;
        }

        protected override void HitLivingEntity(LivingEntity livingEntity)
        {
            // Reuses tile-collision handling for mob hits: (-1, -1) stands in for the tile
            // location, BOTTOM for the side, and the entity's centre for the point of impact.
            Collided(new IntPoint(-1, -1), BoxSide.BOTTOM, _lastVel, CurGlobalCenter);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            // The test uses the Manhattan size of the last velocity, not velocityAtImpact: for
            // example, (2.5, -1) gives 3.5 > 3 and bursts, while (2, 1) gives 3 and does not.
            if (Math.Abs(_lastVelX) + Math.Abs(_lastVelY) > _burstThreshhold)
            {
                Shatter(_map);
            }
        }

        public void Shatter(Map map)
        {
            AudioHandler.PlayPositionalSoundFX("squishy_object_impact", Pos, 0);
            int numPtcl = 10;
            // Each particle gets a random direction in degrees and a speed in [2, 5) times
            // _magnitudeScale.
            for (int i = 0; i < numPtcl; i++)
            {
                Vector2 ptclRotv = GeomUtils.angleDegToVector(MathUtils.random.NextDouble() * 360);
                double ptclRotMag = (MathUtils.random.NextDouble() * 3d + 2d) * _magnitudeScale;
                Vector2 ptclVel = ptclRotv * (float)ptclRotMag;
                CollisionParticle cp = new CollisionParticle(this, CurGlobalCenter, ptclVel, "smoke_test", 5000);
                cp.DoLerpScale = true;
                // The start scale ranges from zero up to twice _spitStartScale, that is 0 to 0.04
                // per axis, so some particles grow and others shrink towards the fixed 0.01 end
                // scale.
                cp.StartScale = _spitStartScale * (float)MathUtils.random.NextDouble() * 2;
                cp.EndScale = _spitEndScale;
                cp.DoLerpColor = true;
                cp.StartColor = _spitStartColor;
                cp.EndColor = _spitEndColor;
                cp.ColorLerpMultiplier = 5f;
                cp.DoLerpAlpha = true;
                cp.StartAlpha = 1;
                cp.EndAlpha = 0;
                // Particles go to the map returned by GetMap(), not to the map passed in.
                GetMap().AboveLightingManualParticles.Add(cp);
            }
        }
        #endregion
    }
}
