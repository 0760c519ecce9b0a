// Replaces the Demina skeletal animation runtime: texture atlases (TextureDictionary) and the
// texture regions bones draw (TextureBounds, TextureEntry), filled by the game's own readers.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Demina
{
    /// <summary>A region of an atlas and the point in it that sits on the bone.</summary>
    public class TextureBounds
    {
        public TextureBounds(Rectangle location, Vector2 origin)
        {
            Location = location;
            Origin = origin;
        }

        public Rectangle Location { get; private set; }
        public Vector2 Origin { get; private set; }

        public bool Equals(TextureBounds other)
        {
            return !ReferenceEquals(other, null) && Location == other.Location && Origin == other.Origin;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TextureBounds);
        }

        public override int GetHashCode()
        {
            return Location.GetHashCode() * 31 + Origin.GetHashCode();
        }
    }

    public class TextureDictionary
    {
        public string Version { get; set; }
        public Texture2D Texture { get; set; }
        public Dictionary<string, TextureBounds> TextureCollection { get; set; } = new Dictionary<string, TextureBounds>();
    }

    public class TextureEntry
    {
        public Texture2D Texture { get; set; }
        public TextureBounds TextureBounds { get; set; }
        public bool UseDictionary { get; set; }
    }
}
