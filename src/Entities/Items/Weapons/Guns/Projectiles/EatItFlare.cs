/*
 * A flare that bursts into a burst of confetti-like particles on impact. Any tile collision runs
 * the base collision handling and then `pop`. `pop` kills the flare, sets off a small explosion,
 * plays an explosion particle effect and animated decal just ahead of the flare, and sprays 150
 * manual particles. Each sprayed particle has a random direction, speed, size and start and end
 * colours, and fades to transparent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.UI;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class EatItFlare : Flare
    {
        int time;
        int _curLostTargetTime;
        int maxTime = 1000;

        static int MAX_LOST_TARGET_TIME = 2000;

        private Vector2 _spitStartScale = new Vector2(0.05f, 0.05f);
        private Vector2 _spitEndScale = new Vector2(0.03f, 0.03f);

        private static string _name = "Eat It Flare";
        private double _magnitudeScale = 3;

        public EatItFlare(float x, float y, Vector2 velocity, LivingEntity owner)
            :base(_name, x, y, velocity, owner, "ParticleEffects/eat_it_flare", 14000, 7, 11, true)
        {
            // `Name` is replaced after the base constructor has used the display name "Eat It
            // Flare".
            Name = "ProjectileEatItFlare";
            ProjectileType = ProjectileType.EAT_IT_FLARE;
            _alertsAliens = true;
        }

        public override void Update(Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            pop(_map);
        }

        private void pop(Map map)
        {
            // Marking the flare dead first ensures the burst happens only on this collision.
            IsDead = true;

            _map.BetterExplosion(CurGlobalCenter, 1, 1, false, false, null);

            // The effect and decal are placed one velocity step ahead of the flare, at about the
            // spot it would have reached next frame.
            ParticleHandler.TriggerManagedOnce("ParticleEffects/eat_it_explosion", new Vector2(X + VelX, Y + VelY));
            
            AnimatedDecal a = new AnimatedDecal(X + VelX, Y + VelY, "Decals/eatitSpriteSheet", 3, 0.05f, 3);
            map.AddAnimatedDecal(a);

            int numMarbles = 150;
            Vector2 centerPoint = GetGlobalCenter();

            for (int i = 0; i < numMarbles; i++)
            {
                Vector2 dir = GeomUtils.angleDegToVector(MathUtils.random.NextDouble() * 360.0);
                // Speed is (random 0–1 × 5 + 2) × 3, giving 6 to 21. For example, a random value
                // of 0.5 gives 4.5 × 3 = 13.5.
                double mag = ((MathUtils.random.NextDouble() * 5) + 2) * _magnitudeScale;
                Vector2 trailVel = dir * (float)mag;
                ManualParticle p = new ManualParticle(centerPoint, trailVel, "smoke_test", 5000);

                p.DoLerpScale = true;
                // Start scale is 0.05 times a random factor from 0 to 2, so particles begin
                // between 0 and 0.1 and ease toward 0.03.
                p.StartScale = _spitStartScale * (float)MathUtils.random.NextDouble() * 2;
                p.EndScale = _spitEndScale;

                p.DoLerpColor = true;
                // Start and end colours are chosen independently per channel, so each particle
                // shifts between two random colours as it fades.
                p.StartColor = new Color((MathUtils.random.Next(255) / 255.0f), (MathUtils.random.Next(255) / 255.0f), (MathUtils.random.Next(255) / 255.0f));
                p.EndColor = new Color((MathUtils.random.Next(255) / 255.0f), (MathUtils.random.Next(255) / 255.0f), (MathUtils.random.Next(255) / 255.0f));
                p.ColorLerpMultiplier = 5;

                p.DoLerpAlpha = true;
                p.StartAlpha = 1f;
                p.EndAlpha = 0.0f;

                GetMap().AboveLightingManualParticles.Add(p);
            }
        }
    }
}
