// Completes the game's SpriterDotNet fork.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace SpriterDotNet.MonoGame
{
    /// <summary>
    /// Draws the current frame with a SpriteBatch. Position, Rotation (radians) and Scale place
    /// the whole animation on screen; a negative Scale.X mirrors it.
    /// </summary>
    public class MonoGameAnimator : Animator<ISprite, SoundEffect>
    {
        /// <summary>
        /// Added after the rotation, so this is the screen point where the animation's origin
        /// lands.
        /// </summary>
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 Scale { get; set; }
        public Color Color { get; set; }
        public float Depth { get; set; }

        public MonoGameAnimator(SpriterEntity entity, IAssetProvider<ISprite> spriteProvider = null, IFrameDataProvider dataProvider = null)
            : base(entity, spriteProvider, dataProvider)
        {
            // Without these, a default Vector2 would scale every sprite to nothing and a default
            // Color would be transparent black; with them, a new animator draws at Spriter size,
            // untinted.
            Scale = Vector2.One;
            Color = Color.White;
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            FrameData frameData = FrameData;
            // Before any frame has been computed, Draw draws nothing.
            if (frameData == null)
            {
                return;
            }

            foreach (SpriterObject info in frameData.SpriteData)
            {
                ISprite sprite = SpriteProvider.Get(info.FolderId, info.FileId);
                // A folder and file pair the provider returns no sprite for is left out of the
                // frame.
                if (sprite == null)
                {
                    continue;
                }

                SpriteDrawInfo drawInfo = GetDrawInfo(info, sprite);
                if (drawInfo != null)
                {
                    drawInfo.Drawable.Draw(spriteBatch, drawInfo.Pivot, drawInfo.Position, drawInfo.Scale, drawInfo.Rotation, drawInfo.Color, drawInfo.Depth);
                }
            }
        }

        /// <summary>
        /// Where and how one sprite of the frame is drawn; null leaves it out.
        /// </summary>
        protected virtual SpriteDrawInfo GetDrawInfo(SpriterObject info, ISprite sprite)
        {
            float posX;
            float posY;
            float rotation;
            GetPositionAndRotation(info, out posX, out posY, out rotation);

            SpriteDrawInfo drawInfo = new SpriteDrawInfo();
            drawInfo.Drawable = sprite;
            drawInfo.BoneName = info.BoneName;
            // Spriter counts pivot Y from the bottom of the image and the sprite counts it from
            // the top, so the value is flipped: a pivot_y of 0.8 becomes 0.2.
            drawInfo.Pivot = new Vector2(info.PivotX, 1f - info.PivotY);
            drawInfo.Position = new Vector2(posX, posY);
            drawInfo.Scale = new Vector2(info.ScaleX * Scale.X, info.ScaleY * Scale.Y);
            drawInfo.Rotation = rotation;
            // Alpha is clamped to 0..1 before it tints Color, so 1.3 gives the full Color and -0.2
            // gives fully transparent.
            drawInfo.Color = Color * Math.Max(0f, Math.Min(1f, info.Alpha));
            drawInfo.Depth = Depth;
            return drawInfo;
        }

        /// <summary>
        /// Screen position and rotation (radians, clockwise) of an object of the current frame.
        /// </summary>
        public void GetPositionAndRotation(SpriterObject info, out float posX, out float posY, out float rotation)
        {
            // Spriter's Y points up and the screen's points down, so Y is negated. For the same
            // reason a counter-clockwise angle in degrees becomes clockwise radians: 90 becomes
            // -π/2.
            float x = info.X * Scale.X;
            float y = -info.Y * Scale.Y;
            rotation = -MathHelper.ToRadians(info.Angle);
            // When exactly one scale axis is negative, the mirror reverses the turning direction,
            // so the rotation changes sign; with both negative, the two mirrors cancel.
            if (Scale.X * Scale.Y < 0f)
            {
                rotation = -rotation;
            }

            // The scaled point is turned about the origin by Rotation and then moved by Position.
            // With x 10, y 0 and Rotation π/2, posX is Position.X and posY is Position.Y + 10.
            float sin = (float)Math.Sin(Rotation);
            float cos = (float)Math.Cos(Rotation);
            posX = x * cos - y * sin + Position.X;
            posY = x * sin + y * cos + Position.Y;
            rotation += Rotation;
        }

        public Vector2 GetPosition(SpriterObject info)
        {
            float posX;
            float posY;
            float rotation;
            GetPositionAndRotation(info, out posX, out posY, out rotation);
            return new Vector2(posX, posY);
        }
    }
}
