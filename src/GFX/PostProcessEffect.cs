/*
 * Base class for one post-process pass: the shader, the layer it runs on, and a flag that tells
 * the handler to drop it. CompareTo orders effects by layer and then by creation time. The
 * handler's Sort relies on this, and Draw runs the passes in that order.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.GFX
{
    public abstract class PostProcessEffect : IComparable<PostProcessEffect>
    {
        private readonly long _timeStamp;
        public Effect Effect { get; private set; }
        public int Layer { get; private set; }
        public bool Expired { get; protected set; }

        public const int TopLayer = int.MaxValue;
        public const int BottomLayer = int.MinValue;

        protected PostProcessEffect(Effect effect, int layer)
        {
            Effect = effect;
            Layer = layer;
            // The creation time breaks ties between effects on the same layer. Two effects created
            // in the same tick compare equal, and List.Sort is not stable, so their relative order
            // is then not fixed.
            _timeStamp = DateTime.Now.Ticks;
        }

        public abstract void Update(GameTime gameTime);
        public abstract void Draw(SpriteBatch spriteBatch, Texture2D gameComposite);
        public abstract void ChangeResolution(float width, float height);

        public int CompareTo(PostProcessEffect other)
        {
            // A null effect sorts before any real effect.
            if (other == null)
            {
                return 1;
            }

            // Lower layers sort first, so BottomLayer effects run earliest and TopLayer effects
            // run last.
            var layerComparison = Layer.CompareTo(other.Layer);

            if (layerComparison != 0)
            {
                return layerComparison;
            }

            return _timeStamp.CompareTo(other._timeStamp);
        }
    }
}
