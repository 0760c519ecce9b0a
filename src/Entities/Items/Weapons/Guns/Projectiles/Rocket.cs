using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// A rocket from the rocket launcher: it flies straight without dropping, trailing smoke, and
    /// explodes on whatever it hits.
    /// </summary>
    class Rocket : Projectile
    {
        private const string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private const string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        private Texture2D _texture;
        private int _pIDTrail = ParticleHandler.GetNextParticleID();
        private bool _exploded;

        public Rocket(float x, float y, Vector2 velocity, DynamicEntity owner)
            : base("Rocket", x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, "rocket"), owner)
        {
            _texture = ContentHandler.GetTexture(_texturePath);
            ProjectileType = ProjectileType.ROCKET;
            if (MinDamage <= 0f && MaxDamage <= 0f)
            {
                MinDamage = 20f;
                MaxDamage = 30f;
            }
            NoticesGravity = false;
            ProjectileMaterial = ProjectileMaterial.METAL;
            MaxLifeTime = LifeTime = 6000;
        }

        public override void Update(Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);
            if (!IsDead)
                ParticleHandler.TriggerManagedPersistent(_pIDTrail, "ParticleEffects/rocket_trail", Pos, ParticleDepth.OVER_LIGHTING);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            Explode();
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);
            Explode();
        }

        protected override void LifetimeExpired()
        {
            base.LifetimeExpired();
            Explode();
        }

        private void Explode()
        {
            if (_exploded || _map == null)
                return;
            _exploded = true;
            IsDead = true;
            _map.BetterExplosion(CurGlobalCenter, 60f, 3f, false, false, Owner);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float offsetX = _map != null ? _map.DetermineEntityLoopOffsetX(this) : 0f;
            spriteBatch.Draw(_texture, new Vector2(offsetX + X, Y), _spriteBounds, Color.White, (float)System.Math.Atan2(VelY, VelX),
                new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0f);
        }
    }
}
