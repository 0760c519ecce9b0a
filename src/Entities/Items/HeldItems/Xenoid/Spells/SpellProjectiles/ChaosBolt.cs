/*
 * A wandering bolt whose heading jitters randomly each frame at a constant speed, and which
 * explodes on contact with a living entity, terrain or a static prefab. The constructor fixes its
 * lifetime, fade-out start and drop time, and stores the starting turn direction. Update steers
 * first and then hands movement to the base class. All three contact overrides run their base
 * handler before calling the shared Detonate.
 */
using System;

using Microsoft.Xna.Framework;

using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class ChaosBolt : Entities.Items.Weapons.Guns.Projectiles.MagicProjectile
    {
        private float _rotationSpeed;
        /// <summary>
        /// Current turn direction. Update flips it at random, so it starts from the constructor
        /// value but does not keep it.
        /// </summary>
        private bool _clockwise;
        private int _dropTime;
        public ChaosBolt(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner, LivingEntity target, int alienEnergyValue, float rotationSpeed, bool clockwise, float damageMod) : base(spell, map, x, y, velocity, owner, target, alienEnergyValue, damageMod)
        {
            HarmsPlayers = true;
            HarmsMobs = true;
            HarmsOwner = true;
            NoticesGravity = false;
            Seeking = false;
            CollidesWithGround = true;

            _rotationSpeed = rotationSpeed;
            _clockwise = clockwise;

            LifeTime = 10000;
            _startFadeOutTime = 8000;
            _dropTime = 2000;
        }

        public override void Update(Map map, Microsoft.Xna.Framework.GameTime gameTime)
        {
            // The speed must be read before Normalize overwrites Velocity with a unit vector. It
            // is restored after the turn so that steering never changes speed.
            float speed = Velocity.Length();
            Velocity.Normalize();

            float velocityAngle = GeomUtils.DirectionVector2AngleRad(Velocity);

            float angleRate = _rotationSpeed;
            if (velocityAngle < Math.PI)
            {
                angleRate = angleRate * 2;
            }

            // The turn per frame is elapsed seconds × a random value in [0,1) × 10 radians. At a
            // 16 ms frame that is up to 0.16 rad, added when clockwise and subtracted otherwise.
            if (_clockwise)
                velocityAngle = velocityAngle + (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * (float)MathUtils.random.NextDouble() * 10f;
            else
                velocityAngle = velocityAngle - (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * (float)MathUtils.random.NextDouble() * 10f;

            Velocity = SignsOfLife.Utils.GeomUtils.AngleRadToVector_Good(velocityAngle) * speed;

            // Each frame has a 10% chance to reverse the turn direction, which gives the erratic
            // path.
            if (MathUtils.random.NextDouble() < 0.1)
                _clockwise = !_clockwise;

            // Steering comes before the base update, so the new velocity is used in this frame's
            // base processing.
            base.Update(map, gameTime);
        }

        protected override void ExplodeFX()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/spell_chaos_volley_impact", this.CurGlobalCenter, ParticleDepth.OVER_LIGHTING, 0, null, null, null);
        }

        protected override void HandleDurationFX()
        {
            // The trail uses Pos and draws under lighting, while the impact uses CurGlobalCenter
            // over lighting.
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spell_chaos_volley", this.Pos, ParticleDepth.UNDER_LIGHTING, 0, null, null, null);
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);

            this.Detonate();
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            this.Detonate();
        }

        protected override void HitStaticPrefab(StaticPrefab staticPrefab, Vector2 collisionPoint)
        {
            base.HitStaticPrefab(staticPrefab, collisionPoint);

            this.Detonate();
        }

        private void Detonate()
        {
            // A single explosion call at the bolt's position, shared by all three contact paths.
            _map.BetterExplosion(Pos, 5, 3, false, false, this);
        }
    }
}
