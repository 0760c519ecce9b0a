using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// A seed pellet burst out of a popper; it arcs down under gravity.
    /// </summary>
    class PopperPellet : Projectile
    {
        private const string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private const string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        private Texture2D _texture;

        public PopperPellet(float x, float y, Vector2 velocity, DynamicEntity owner)
            : base("Popper Pellet", x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, "popper_pellet"), owner)
        {
            _texture = ContentHandler.GetTexture(_texturePath);
            ProjectileType = ProjectileType.POPPER_PELLET;
            if (MinDamage <= 0f && MaxDamage <= 0f)
            {
                MinDamage = 6f;
                MaxDamage = 10f;
            }
            NoticesGravity = true;
            ProjectileMaterial = ProjectileMaterial.ORGANIC;
            HarmsOwner = false;
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float offsetX = _map != null ? _map.DetermineEntityLoopOffsetX(this) : 0f;
            spriteBatch.Draw(_texture, new Vector2(offsetX + X, Y), _spriteBounds, Color.White, (float)System.Math.Atan2(VelY, VelX),
                new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0f);
        }
    }
}
