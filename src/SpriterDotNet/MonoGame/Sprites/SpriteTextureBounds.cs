/*
 * Pairs a texture with a source rectangle and an origin, holding the three values exactly as
 * passed to the constructor.
 */
using SpriterDotNet.MonoGame.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpriterDotNet.MonoGame.Sprites
{
  public class SpriteTextureBounds
  {
    public Texture2D _texture;
    public Rectangle _bounds;
    public Vector2 _origin;

    public SpriteTextureBounds(Texture2D texture, Rectangle bounds, Vector2 origin)
    {
      _texture = texture;
      _bounds = bounds;
      _origin = origin;
    }
  }
}
