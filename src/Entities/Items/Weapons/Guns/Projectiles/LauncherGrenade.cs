using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// A grenade from the grenade launcher: it bounces along and explodes when its fuse runs out or
    /// when it strikes a creature.
    /// </summary>
    class LauncherGrenade : Projectile
    {
        private const string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private const string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        private Texture2D _texture;
        private bool _exploded;

        public LauncherGrenade(float x, float y, Vector2 velocity, DynamicEntity owner)
            : base("Launcher Grenade", x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, "launcher_grenade"), owner)
        {
            _texture = ContentHandler.GetTexture(_texturePath);
            ProjectileType = ProjectileType.LAUNCHER_GRENADE;
            if (MinDamage <= 0f && MaxDamage <= 0f)
            {
                MinDamage = 10f;
                MaxDamage = 15f;
            }
            NoticesGravity = true;
            Bounces = true;
            _diesOnCollision = false;
            ProjectileMaterial = ProjectileMaterial.METAL;
            MaxLifeTime = LifeTime = 2500;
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
            _map.BetterExplosion(CurGlobalCenter, 50f, 3f, false, false, Owner);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float offsetX = _map != null ? _map.DetermineEntityLoopOffsetX(this) : 0f;
            spriteBatch.Draw(_texture, new Vector2(offsetX + X, Y), _spriteBounds, Color.White, (float)System.Math.Atan2(VelY, VelX),
                new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0f);
        }
    }
}
