/*
 * A static prefab drawn from one rectangle (_currentBounds) of a single texture, which is either
 * loaded by path or passed in. GetPixelColor and IsAtPointPreciseSlow map a global point to a
 * texture pixel. They wrap X once across the world width, check the prefab's X/Y/Width/Height,
 * convert both the point and the prefab origin plus _animationOffset to screen space, take the
 * floored difference, mirror it when Flipped, and add the rectangle's origin. Drawing is skipped
 * when either draw anchor is NONE; otherwise DetermineDrawPosition aligns the rectangle inside the
 * prefab's Width and Height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SpriteStaticPrefab : StaticPrefab
    {
        /// <summary>
        /// Set only in the constructors.
        /// </summary>
        protected Texture2D _texture;

        /// <summary>
        /// Source rectangle on _texture. Subclasses swap it to change the image, and hit tests and
        /// anchoring read it too.
        /// </summary>
        public Rectangle _currentBounds;
        public HorizontalDrawAnchor HorizontalDrawAnchor;
        public VerticalDrawAnchor VerticalDrawAnchor;

        public SpriteStaticPrefab(string prefabName, int[,] tileData, StaticPrefabType staticPrefabType, string spriteSheetLocation) : base(prefabName, tileData, staticPrefabType)
        {
            _texture = ContentHandler.GetTexture(spriteSheetLocation);
        }

        public SpriteStaticPrefab(string prefabName, int[,] tileData, StaticPrefabType staticPrefabType, Texture2D texture) : base(prefabName, tileData, staticPrefabType)
        {
            _texture = texture;
        }

        public override Color GetPixelColor(Vector2 globalPoint)
        {
            // Points outside the simple bounds return Transparent before any wrapping or texture
            // lookup.
            if (!IsWithinSimpleBounds(globalPoint)) { return Color.Transparent; }
            // Wraps X once across the world width. With a width of 8000, X=-20 becomes 7980 and
            // X=8030 becomes 30.
            if (globalPoint.X < 0)
            {
                globalPoint.X = Map.GetWorldBounds().Width + globalPoint.X;
            }
            if (globalPoint.X > Map.GetWorldBounds().Width)
            {
                globalPoint.X = globalPoint.X - Map.GetWorldBounds().Width;
            }

            if (globalPoint.X > X && globalPoint.X < X + Width && globalPoint.Y > Y && globalPoint.Y < Y + Height)
            {
                Vector2 screenPoint = SpaceGame.GetCamera().WorldToScreen(globalPoint);
                Vector2 prefabScreenPos = SpaceGame.GetCamera().WorldToScreen(new Vector2(X + _animationOffset.X, Y + _animationOffset.Y));

                int localCoordinateInPrefabX = (int)Math.Floor(screenPoint.X - prefabScreenPos.X);
                int localCoordinateInPrefabY = (int)Math.Floor(screenPoint.Y - prefabScreenPos.Y);

                // Mirrors the column: with Width 32, local x 5 becomes 27.
                if (Flipped) { localCoordinateInPrefabX = Width - localCoordinateInPrefabX; }

                // With _currentBounds at (64,128) and a local point of (5,10), the pixel read is
                // (69,138).
                int localTextureX = _currentBounds.X + localCoordinateInPrefabX;
                int localTextureY = _currentBounds.Y + localCoordinateInPrefabY;

                return TextureUtils.GetColorAtPoint(_texture, new IntPoint(localTextureX, localTextureY));
            }
            return Color.Transparent;
        }

        public override bool IsAtPointPreciseSlow(Vector2 globalPoint)
        {
            if (!IsWithinSimpleBounds(globalPoint)) { return false; }
            if (globalPoint.X < 0)
            {
                globalPoint.X = Map.GetWorldBounds().Width + globalPoint.X;
            }
            if (globalPoint.X > Map.GetWorldBounds().Width)
            {
                globalPoint.X = globalPoint.X - Map.GetWorldBounds().Width;
            }

            if (globalPoint.X > X && globalPoint.X < X + Width && globalPoint.Y > Y && globalPoint.Y < Y + Height)
            {
                Vector2 screenPoint = SpaceGame.GetCamera().WorldToScreen(globalPoint);
                Vector2 prefabScreenPos = SpaceGame.GetCamera().WorldToScreen(new Vector2(X + _animationOffset.X, Y + _animationOffset.Y));

                int localCoordinateInPrefabX = (int)Math.Floor(screenPoint.X - prefabScreenPos.X);
                int localCoordinateInPrefabY = (int)Math.Floor(screenPoint.Y - prefabScreenPos.Y);

                if (Flipped) { localCoordinateInPrefabX = Width - localCoordinateInPrefabX; }

                // Any exception from the lookup is logged twice and treated as no hit.
                try
                {
                    int localTextureX = _currentBounds.X + localCoordinateInPrefabX;
                    int localTextureY = _currentBounds.Y + localCoordinateInPrefabY;

                    // Only an opaque pixel counts as a hit; a transparent pixel falls through to
                    // false.
                    if (!TextureUtils.IsPixelOnTextureTransparent(_texture, localTextureX, localTextureY)) { return true; }
                }
                catch (Exception ex)
                {
                    Logger.Echo(ex.ToString());
                    Logger.WriteLine(ex.ToString());
                    return false;
                }
            }
            return false;
        }

        public override void DrawInSpriteBatch(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            // With either anchor set to NONE, nothing is drawn.
            if (HorizontalDrawAnchor == HorizontalDrawAnchor.NONE || VerticalDrawAnchor == VerticalDrawAnchor.NONE) { return; }

            Vector2 drawPosition = DetermineDrawPosition();

            if (Flipped)
            {
                // Drawn with no rotation, a zero origin and unit scale; the flip mirrors the
                // texture horizontally.
                spriteBatch.Draw(_texture, drawPosition, _currentBounds, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.FlipHorizontally, 0f);
            }
            else
            {
                spriteBatch.Draw(_texture, drawPosition, _currentBounds, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
            }
        }

        protected Vector2 DetermineDrawPosition()
        {
            Vector2 drawPosition = Vector2.Zero;

            // Returns Vector2.Zero for a NONE anchor; the draw methods have already returned in
            // that case.
            if (HorizontalDrawAnchor == HorizontalDrawAnchor.NONE || VerticalDrawAnchor == VerticalDrawAnchor.NONE) { return drawPosition; }

            drawPosition.X = Position.X;
            drawPosition.Y = Position.Y;

            // Only CENTER_ALIGNED moves X. Any other horizontal anchor keeps X at
            // Position.X.
            if (HorizontalDrawAnchor == HorizontalDrawAnchor.CENTER_ALIGNED)
            {
                // Integer halves: with Width 48 and a rectangle width of 20, X becomes Position.X
                // + 24 - 10, so it is offset by 14.
                drawPosition.X = Position.X + (Width / 2) - (_currentBounds.Width / 2);
            }

            // Any vertical anchor other than the two below keeps Y at Position.Y.
            switch (VerticalDrawAnchor)
            {
                case VerticalDrawAnchor.BOTTOM_ALIGNED:
                    // With Height 64 and a rectangle height of 40, Y is offset by 24, so the
                    // image's bottom meets the prefab's bottom.
                    drawPosition.Y = Position.Y + Height - _currentBounds.Height;
                    break;
                case VerticalDrawAnchor.CENTER_ALIGNED:
                    // Integer halves: with Height 64 and a rectangle height of 41, the offset is
                    // 32 - 20 = 12.
                    drawPosition.Y = Position.Y + (Height / 2) - (_currentBounds.Height / 2);
                    break;
            }

            return drawPosition;
        }

        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            if (HorizontalDrawAnchor == HorizontalDrawAnchor.NONE || VerticalDrawAnchor == VerticalDrawAnchor.NONE) { return; }

            // The result already includes Position, and screenX/screenY are added on top of it.
            Vector2 drawPosition = DetermineDrawPosition();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);
            if (Flipped)
            {
                spriteBatch.Draw(_texture, new Vector2(screenX + drawPosition.X, screenY + drawPosition.Y), _currentBounds, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
            }
            else
            {
                // The short overload gives the same unflipped output as the longer call in the
                // other branch.
                spriteBatch.Draw(_texture, new Vector2(screenX + drawPosition.X, screenY + drawPosition.Y), _currentBounds, Color.White);
            }
            spriteBatch.End();
        }
    }
}
