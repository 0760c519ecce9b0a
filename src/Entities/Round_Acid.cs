/*
 * Fires a slow organic acid glob at half gravity that trails a persistent particle effect. On
 * striking a tile or a living entity it bursts into a spray of sticky, damaging spit particles.
 * The constructor aims the glob from a rotation and loads its sprite, and Update keeps the trail
 * effect following it. HitLivingEntity and Collided both route through Explode, which always plays
 * the impact effect but adds the spray only while Dying is still false.
 */
using SignsOfLife.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using SignsOfLife.Audio;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities
{
    class Round_Acid : Projectile

    {
        private static string _name = "Acid Round"; // Name of item (literal).

        private static string _textureName = "spitter_gun_projectile"; // Name of the item sprite in SpriteSheet.
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet"; // Used for loading up icon, sourced from Content Directory.
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap"; // Used for getting the bounding boxes for the Inventory Item sprites.

        private Texture2D _texture;

        /// <summary>
        /// The managed particle ID is taken once at construction, so every Update refreshes the
        /// same persistent trail effect instead of starting a new one.
        /// </summary>
        private int _pID;

        private Color _spitStartColor = new Color(204, 51, 204);
        private Color _spitEndColor = new Color(204, 51, 204);

        private Vector2 _spitStartScale = new Vector2(0.07f, 0.07f);
        private Vector2 _spitEndScale = new Vector2(0.05f, 0.05f);

        public Round_Acid(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            _speed = 12;

            Vector2 lookDirection = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            this.Velocity += lookDirection * _speed;

            this.ProjectileType = ProjectileType.ROUND_ACID;
            this.ProjectileMaterial = ProjectileMaterial.ORGANIC; // Default.

            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);

            NoticesGravity = true;
            GravityMod = 0.5f;

            MinDamage = 0.25f;
            MaxDamage = 0.25f;
            // Damage is a fixed 0.25 and armor piercing is full.
            ArmorPiercingPercent = 1f;

            _pID = ParticleHandler.GetNextParticleID();
            _motionBlurAmount = 10;
        }

        public override void Update(SignsOfLife.Maps.Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);

            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spitter_gun_projectile", this.Pos, ParticleDepth.UNDER_LIGHTING);
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            // Explode runs before the base hit handling, so its Dying check sees the glob's state
            // from before that handling.
            Explode();

            base.HitLivingEntity(lE, collisionPoint);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            // Here Explode runs after the base collision handling, and Dying is set only
            // afterwards, so whether the spray appears depends on the Dying value the base left.
            Explode();

            Dying = true;
        }

        private void Explode()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/spitter_projectile_impact", this.Pos, ParticleDepth.UNDER_LIGHTING);

            if (!this.Dying)
            {
                // Each of the 25 particles gets a uniformly random angle in [0, 2π) and a force
                // magnitude in [5, 8); for example, NextDouble 0.5 gives 6.5.
                int numParticles = 25;
                for (int i = 0; i < numParticles; i++)
                {
                    Vector2 randomForceDirection = GeomUtils.angleRadToVector(MathUtils.random.NextDouble() * Math.PI * 2);
                    randomForceDirection *= (float)(MathUtils.random.NextDouble() * 3.0 + 5.0);

                    // The spawn point is one velocity step behind the glob's current position.
                    SpitterSpitParticle acidSpitParticle = new SpitterSpitParticle(this, this.Pos - this.Velocity, randomForceDirection, 3000);
                    acidSpitParticle.DoLerpScale = true;
                    // Start scale is the base 0.07 times a factor in [0.5, 1), so between 0.035
                    // and 0.07 per axis, lerping toward 0.05.
                    acidSpitParticle.StartScale = this._spitStartScale * (0.5f + (float)MathUtils.random.NextDouble() * 0.5f);
                    acidSpitParticle.EndScale = this._spitEndScale;
                    acidSpitParticle.DoLerpColor = true;
                    acidSpitParticle.StartColor = this._spitStartColor;
                    acidSpitParticle.EndColor = this._spitEndColor;
                    acidSpitParticle.ColorLerpMultiplier = 5f;

                    acidSpitParticle.DoLerpAlpha = true;
                    acidSpitParticle.StartAlpha = 1f;
                    acidSpitParticle.EndAlpha = 0f;

                    // The spit sticks to players and mobs with a damage scale of 0.25, and goes
                    // into the map's below-lighting manual particle list, which SciFiBeamThingy
                    // also scans.
                    acidSpitParticle._sticksToPlayers = true;
                    acidSpitParticle._sticksToMobs = true;
                    acidSpitParticle._damageScale = 0.25f;

                    this._map.BelowLightingManualParticles.Add(acidSpitParticle);
                }
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float xOffset = _map.DetermineEntityLoopOffsetX(this);
            float xScale = 1;

            // Trail copies are drawn at 10 percent of their stored alpha with their stored
            // rotation, pivoted on the sprite's right edge and shifted by the map's loop offset.
            foreach (Vector4 v in _previousPositionsRotationsAndAlpha)
                spriteBatch.Draw(_texture, new Vector2(xOffset + v.X, v.Y), _spriteBounds, Color.White * v.W * 0.1f, v.Z, new Vector2(Width, Height / 2f), new Vector2(xScale, 1), SpriteEffects.None, 0);

            // For the heading angle, Atan2 takes X before Y, and the result is negated and turned
            // a further π/2 back; velocity (1, 0) gives −π/2 − π/2 ≈ −π.
            spriteBatch.Draw(_texture, new Vector2(X, Y), _spriteBounds, Color.White, -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f, new Vector2(Width / 2f, Height / 2f), new Vector2(1, 1), SpriteEffects.None, 0);
        }
    }
}
