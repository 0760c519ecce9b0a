/*
 * Fires a xenite-damage bolt at speed 30 that lights its surroundings each frame. Whether it
 * strikes a tile or a living entity, it spawns the same impact particles, leaves a xenite decal
 * and plays a positional impact sound. It is drawn only as stretched motion-trail copies whose
 * length follows its speed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using SignsOfLife.Audio;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class XeniteMWProjectile : Projectile
    {
        private static string _name = "Xenite MW Projectile"; // Name of item (literal).

        private static string _textureName = "xenoid_MW_projectile"; // Name of the item sprite in SpriteSheet.
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet"; // Used for loading up icon, sourced from Content Directory.
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap"; // Used for getting the bounding boxes for the Inventory Item sprites.

        private Texture2D _projectileTexture;
        /// <summary>
        /// Sprite bounds come from the item texture lookup and are kept in this class's own field
        /// rather than in _spriteBounds.
        /// </summary>
        private Rectangle _projectileBounds;

        public XeniteMWProjectile(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            _projectileTexture = ContentHandler.GetTexture(_texturePath);
            _projectileBounds = ContentHandler.GetItemTextureBounds(_textureName);

            _speed = 30;

            Vector2 lookDirection = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            this.Velocity += lookDirection * _speed;

            this.ProjectileType = ProjectileType.XENITE_MW_PROJECTILE;

            MinDamage = 30;
            MaxDamage = 30;

            // Damage is a fixed 30 of xenite type.
            this.DamageType = DamageType.XENITE;

            _motionBlurAmount = 5;
        }

        public override void Update(SignsOfLife.Maps.Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);
            // A dynamic light of radius 3 is placed at the post-move position every frame.
            map.NaiveLightRadiusDynamic(this.Pos, 3f);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            // The impact effects run after the base collision handling and match those in
            // HitLivingEntity.
            ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_multiweapon_rangedImpact", this.Pos, ParticleDepth.OVER_LIGHTING);
            _map.AddDecal("xenite_128", this.Pos, 3000);
            AudioHandler.PlayPositionalSoundFX("xenoid_multigun_projectile_impact", this.CurGlobalCenter);
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);

            ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_multiweapon_rangedImpact", this.Pos, ParticleDepth.OVER_LIGHTING);
            _map.AddDecal("xenite_128", this.Pos, 3000);
            AudioHandler.PlayPositionalSoundFX("xenoid_multigun_projectile_impact", this.CurGlobalCenter);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float xOffset = _map.DetermineEntityLoopOffsetX(this);
            // The default stretch is Speed / Width × 0.75; for example, Speed 30 and Width 10 give
            // 2.25.
            float xScale = Speed / Width * 0.75f;

            // With exactly one trail entry, the stretch instead spans the distance from lastX,
            // lastY to the current position; for example, 30 at Width 10 gives 3.
            if (_previousPositionsRotationsAndAlpha.Count == 1)
            {
                xScale = GeomUtils.distance(lastX, lastY, X, Y) / Width;
            }

            // Only the trail copies are drawn, at 35 percent of their stored alpha, anchored at
            // the right-edge pivot.
            foreach (Vector4 v in _previousPositionsRotationsAndAlpha)
                spriteBatch.Draw(_projectileTexture, new Vector2(xOffset + v.X, v.Y), _projectileBounds, Color.White * v.W * 0.35f, v.Z, new Vector2(Width, Height / 2f), new Vector2(xScale, 1), SpriteEffects.None, 0);
        }
    }
}
