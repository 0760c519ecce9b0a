/*
 * A thrown sac that bursts into glowing particles when it hits something hard enough. Each
 * instance draws its own burst speed when created. Hitting a mob runs the same collision check as
 * hitting a tile, then points nearby flyers at that mob. Shatter sprays fifty fading particles
 * before the base shatter runs.
 */
using Lidgren.Network;
using System;
using MonoGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Utils;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades
{
    class FlashBulb : Throwable
    {
        float _burstThreshhold;
        float _burstThreshholdMin = 3;
        float _burstThresholdMax = 8;

        Vector2 _spitStartScale = new Vector2(0.035f, 0.035f);
        Vector2 _spitEndScale = new Vector2(0.02f, 0.02f);

        double _magnitudeScale = 1;

        Color _spitStartColor = new Color(255, 205, 51);
        Color _spitEndColor = new Color(255, 205, 51);

        public FlashBulb() : base("ant_bulb")
        {
            Name = "Ant Bulb";
            Description = "A small sac filled with a putrid glowing substance.";

            NewInventoryItemType = InventoryItemType.ANT_BULB;

            // Uniform in [3, 8); for example, a random draw of 0.5 gives 0.5 * 5 + 3 = 5.5.
            _burstThreshhold = ((float)MathUtils.random.NextDouble() *
    (_burstThresholdMax - _burstThreshholdMin) + _burstThreshholdMin);

            _hitsMobs = true;
        }

        protected override void HitLivingEntity(LivingEntity livingEntity)
        {
            // Tile location (-1,-1) and the bottom side are passed so that a mob hit goes through
            // the same speed check and burst as a wall hit.
            Collided(new IntPoint(-1, -1), BoxSide.BOTTOM, _lastVel, CurGlobalCenter);

            //Make air mobs follow us!
            if (livingEntity.CurChunk != null)
                foreach (LivingEntity e in livingEntity.CurChunk.NearbyMobs)
                {
                    if (e is Flyer)
                        e.Target = livingEntity;
                }
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            //Collided into wall or mob...
            if ((Math.Abs(_lastVelX) + Math.Abs(_lastVelY) > _burstThreshhold)
                && !Network.NetworkUtils.IsConnectedToRemoteServer)
            {
                Shatter(_map, CurGlobalCenter);
            }
        }


        public override void Shatter(Map map, Vector2 centerPos)
        {
            int spitAmt = 50;

            for (int i = 0; i < spitAmt; i++)
            {
                Vector2 vec = GeomUtils.angleDegToVector(MathUtils.random.NextDouble() * 360);
                // Speed falls in [2, 7) while _magnitudeScale stays at 1.
                double speed = (MathUtils.random.NextDouble() * 5 + 2) * _magnitudeScale;

                Vector2 vel = vec * (float)speed;

                CollisionParticle koParticle = new CollisionParticle(this,
                    centerPos, vel, "smoke_test", 5000);

                koParticle.DoLerpScale = true;

                // The random factor ranges over [0, 2), so the start size is between 0 and 0.07
                // and can start smaller than the 0.02 end size.
                koParticle.StartScale = _spitStartScale * (float)MathUtils.random.NextDouble() * 2.0f;
                koParticle.EndScale = _spitEndScale;

                koParticle.DoLerpColor = true;

                koParticle.StartColor = _spitStartColor;
                koParticle.EndColor = _spitEndColor;
                koParticle.ColorLerpMultiplier = 5;

                koParticle.DoLerpAlpha = true;

                koParticle.StartAlpha = 1;
                koParticle.EndAlpha = 0;

                GetMap().AboveLightingManualParticles.Add(koParticle);
            }
            // The base call runs after the particles are queued.
            base.Shatter(map, centerPos);
        }
    }
}
