/*
 * A small firework pellet that falls under gravity and can harm both mobs and players. When it
 * hits a tile, it runs the base collision handling and then fires a one-shot snap particle effect
 * and a positional snap sound at the impact point. It draws its sprite centred on its bounds and
 * rotated to follow its velocity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using System;
using ProjectMercury.Emitters;
using System.ComponentModel.Design;
using SignsOfLife.Audio;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class Bangsnap : Projectile
    {
        private Texture2D _texture;

        private static string _textureName = "firework_bangSnap_prj";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        private static string _name = "Bangsnap";

        public Bangsnap(float x, float y, Vector2 velocity, LivingEntity owner) : base(_name, x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName), owner)
        {
            NoticesGravity = true;
            HarmsMobs = true;
            HarmsPlayers = true;

            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);
            ProjectileType = ProjectileType.BANGSNAP;
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            // Base handling runs first, then the effect and sound play at the exact collision
            // point rather than at the projectile's position.
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            
            ParticleHandler.TriggerManagedOnce("ParticleEffects/firework_bangSnap", collisionPoint);
            AudioHandler.PlayPositionalSoundFX("bangsnap", collisionPoint, 0f);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // The sprite is drawn at its box centre with a centred origin so it rotates in place.
            // Rotation is -atan2(vx, vy) - π/2: velocity (0,1) gives -π/2, and velocity (1,0)
            // gives about -π.
            spriteBatch.Draw(_texture,
                             new Vector2(this.X + this.Width / 2,this.Y + this.Height / 2),
                             _spriteBounds,
                             Color.White,
                             -((float)Math.Atan2(this._vel.X, this._vel.Y)) - 1.5707f,
                             new Vector2(this.Width / 2f, this.Height / 2f),
                             new Vector2(1.0f, 1.0f),
                             SpriteEffects.None,
                             0.0f);
        }
    }
}
