/*
 * Shared base for projectiles drawn from the inventory sprite sheet. Subclasses pass a sprite
 * name, a type, a material, default damage bounds and an optional explosion radius. Striking a
 * living entity or reaching the end of the lifetime calls Explode. Explode does nothing unless a
 * positive radius was given; otherwise it marks the projectile dead and triggers one map explosion
 * at its center, credited to the owner.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// A projectile drawn from the inventory sprite sheet, turned along its flight. Given an
    /// explosion radius, it explodes once when it strikes a creature or its life runs out.
    /// </summary>
    class SheetProjectile : Projectile
    {
        private const string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private const string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        private Texture2D _texture;
        private float _explosionRadius;
        private bool _exploded;

        public SheetProjectile(string name, string spriteName, float x, float y, Vector2 velocity, DynamicEntity owner,
            ProjectileType projectileType, ProjectileMaterial material, float minDamage, float maxDamage, float explosionRadius = 0f)
            : base(name, x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, spriteName), owner)
        {
            _texture = ContentHandler.GetTexture(_texturePath);
            ProjectileType = projectileType;
            // The given bounds are only defaults, used when the base constructor set no positive
            // damage.
            if (MinDamage <= 0f && MaxDamage <= 0f)
            {
                MinDamage = minDamage;
                MaxDamage = maxDamage;
            }
            ProjectileMaterial = material;
            _explosionRadius = explosionRadius;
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

        protected void Explode()
        {
            // Without a map the method returns before setting _exploded, so a later call can still
            // explode.
            if (_explosionRadius <= 0f || _exploded || _map == null)
                return;
            _exploded = true;
            // Marks the projectile dead when it explodes, so a projectile that explodes on a hit
            // does not fly on.
            IsDead = true;
            _map.BetterExplosion(CurGlobalCenter, _explosionRadius, 3f, false, false, Owner);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float offsetX = _map != null ? _map.DetermineEntityLoopOffsetX(this) : 0f;
            // The sprite is rotated about its center to Atan2(VelY, VelX), so it points along its
            // flight.
            spriteBatch.Draw(_texture, new Vector2(offsetX + X, Y), _spriteBounds, Color.White, (float)System.Math.Atan2(VelY, VelX),
                new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0f);
        }
    }
}
