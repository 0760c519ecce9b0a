// Completes the game's SpriterDotNet fork.
using Microsoft.Xna.Framework.Content;

namespace SpriterDotNet.MonoGame.Content
{
    /// <summary>
    /// Content holds the .scml text as one string. Reader also parses raw text loaded at run time.
    /// </summary>
    public class SpriterTypeReader : ContentTypeReader<Spriter>
    {
        public static readonly SpriterReader Reader = SpriterReader.Default;

        protected override Spriter Read(ContentReader input, Spriter existingInstance)
        {
            return Reader.Read(input.ReadString());
        }
    }
}
