/*
 * Draws one horizontally scrolling terrain layer and its debris. Update must run before Draw,
 * because it turns the camera centre into the layer's vertical display position and three
 * horizontal offsets: the layer itself and copies one world width to the right and left, so the
 * layer wraps across the world edge. Draw converts these into screen coordinates and skips each
 * copy that falls outside a screen rectangle padded by 500 pixels. It mirrors the main copy below
 * itself when the layer ends above the bottom of the screen, and it draws each debris item
 * relative to every visible copy.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;

namespace SignsOfLife.Background.ParallaxNew
{
    class ParallaxBackgroundObject
    {
        Texture2D _texture;
        Rectangle _spriteBounds;
        public Vector2 _globalPosition;
        Vector2 _displayCenter;
        public float _movementScale;
        /// <summary>
        /// Horizontal offset from the camera, scaled by _movementScale; the two fields below hold
        /// the same value for the copies shifted by plus and minus one world width.
        /// </summary>
        float _xDist = 0;
        float _revXDist = 0;
        float _revXDist2 = 0;
        public float _yScale;
        float _drawScale = 1f;
        List<ParallaxBackgroundDebris> _parallaxBackgroundDebrisItems = new List<ParallaxBackgroundDebris>();

        public ParallaxBackgroundObject(Texture2D texture, Rectangle spriteBounds, Vector2 globalPosition, float movementScale, float yScale)
        {
            _texture = texture;
            _spriteBounds = spriteBounds;
            _globalPosition = globalPosition;
            _movementScale = movementScale;
            // Until Update runs, the display centre uses the global Y and an X of zero.
            _displayCenter = new Vector2(0, _globalPosition.Y);
            _yScale = yScale;
        }

        /// <summary>
        /// offsetY shifts the result on screen; hackyTileOffsetY moves both reference rows, and
        /// shittyModifier scales the layer's global Y.
        /// </summary>
        public void Update(GameTime gameTime, Map map, float offsetY, int hackyTileOffsetY, float shittyModifier = 1f)
        {
            int groundLevelTileY = map.GroundLevelTileY;
            var cameraCenter = SpaceGame._playerEntity.GetCameraCenter();
            float playerCenterY = cameraCenter.Y;

            float groundTopY = ((groundLevelTileY - hackyTileOffsetY - 25) * 32);
            float t = playerCenterY / groundTopY;

            float currentTileYFloatTop = 32 * (SignsOfLife.Generators.Terrain.TG_NewEarth.TileOffset - hackyTileOffsetY);

            // t is 0 when the camera centre is at the top reference row and 1 when it is at the
            // ground reference row, which lies 25 tiles above GroundLevelTileY; each tile is 32
            // pixels.
            t = (playerCenterY - currentTileYFloatTop) / (groundTopY - currentTileYFloatTop);

            // As t goes from 0 to 1 the layer rises by half a screen. For a 720-pixel screen, t =
            // 0 gives globalY + 360 + offsetY and t = 1 gives globalY + offsetY.
            _displayCenter.Y = _globalPosition.Y * shittyModifier - t * SpaceGame.SCREEN_HEIGHT / 2f + SpaceGame.SCREEN_HEIGHT / 2 + offsetY;

            float cameraCenterX = cameraCenter.X;
            // Smaller scales keep the layer closer to the camera. For example, global X 1000,
            // camera X 600 and scale 0.5 give an offset of 200, so Draw places the layer's centre
            // 200 pixels right of mid-screen.
            _xDist = (_globalPosition.X - cameraCenterX) * _movementScale;
            // Copies offset by the world width stand in for the layer on the far side of the
            // world's horizontal wrap.
            _revXDist = (_globalPosition.X + SpaceGame._playerEntity.Map.GetWorldBounds().Width - cameraCenterX) * _movementScale;
            _revXDist2 = (_globalPosition.X - SpaceGame._playerEntity.Map.GetWorldBounds().Width - cameraCenterX) * _movementScale;

            _displayCenter.X = cameraCenterX + _xDist;
            _drawScale = 1f;
        }

        public float GetBottomCenterY()
        {
            return _displayCenter.Y + _spriteBounds.Height;
        }

        public void Draw(SpriteBatch spriteBatch, Color tintColor)
        {
            // Culling rectangle in screen space, extended 500 pixels past every screen edge so
            // partly visible copies are still drawn.
            Rectangle cameraViewRect = new Rectangle(-500, -500, SpaceGame.SCREEN_WIDTH + 1000, SpaceGame.SCREEN_HEIGHT + 1000);
            SpaceGame.GetCamera().GetCameraViewRect();

            var playerCenter = SpaceGame._playerEntity.GetCameraCenter();

            // Subtracting this shift turns world X into screen X, so each copy lands at
            // SCREEN_WIDTH / 2 plus its scaled offset.
            Vector2 screenShiftSimpleRepeat = new Vector2(
                playerCenter.X - (SpaceGame.SCREEN_WIDTH / 2),
                playerCenter.Y - ((SpaceGame.SCREEN_HEIGHT / 2)));

            float cameraCenterX = playerCenter.X;
            // drawTo is the top-left corner used for culling and debris placement, while the
            // sprite itself is positioned by its top-centre origin.
            var drawTo = new Vector2(cameraCenterX + _xDist - _spriteBounds.Width / 2 - screenShiftSimpleRepeat.X, _displayCenter.Y - CameraHandler._screenShakeOffset.Y);

            var intersect = Rectangle.Intersect(cameraViewRect, new Rectangle((int)drawTo.X, (int)drawTo.Y, _spriteBounds.Width, _spriteBounds.Height));

            // Rectangle.Intersect returns an empty rectangle when there is no overlap, so any
            // positive side means the copy is at least partly inside the padded view.
            if (intersect.Width > 0 || intersect.Height > 0)
            {
                spriteBatch.Draw(_texture,
                new Vector2(cameraCenterX + _xDist - screenShiftSimpleRepeat.X, _displayCenter.Y - CameraHandler._screenShakeOffset.Y),
                _spriteBounds,
                tintColor
                , 0, new Vector2(_spriteBounds.Width / 2, 0), _drawScale, SpriteEffects.None, 0);

                // Only the main copy gets the flipped fill below it, and only when its bottom edge
                // is above the screen's bottom edge.
                if (GetBottomCenterY() < SpaceGame.SCREEN_HEIGHT)
                {
                    spriteBatch.Draw(_texture,
                        new Vector2(cameraCenterX + _xDist - screenShiftSimpleRepeat.X, _displayCenter.Y - CameraHandler._screenShakeOffset.Y + _spriteBounds.Height),
                        _spriteBounds,
                        tintColor
                        , 0, new Vector2(_spriteBounds.Width / 2, 0), _drawScale, SpriteEffects.FlipVertically, 0);
                }

                foreach (ParallaxBackgroundDebris debris in _parallaxBackgroundDebrisItems)
                {
                    debris.Draw(spriteBatch, drawTo, tintColor);
                }
            }

            // The wrapped copies repeat the cull and draw steps with the shifted offsets but
            // without the mirrored fill.
            drawTo = new Vector2(cameraCenterX + _revXDist - _spriteBounds.Width / 2 - screenShiftSimpleRepeat.X, _displayCenter.Y - CameraHandler._screenShakeOffset.Y);

            intersect = Rectangle.Intersect(cameraViewRect, new Rectangle((int)drawTo.X, (int)drawTo.Y, _spriteBounds.Width, _spriteBounds.Height));

            if (intersect.Width > 0 || intersect.Height > 0)
            {

                spriteBatch.Draw(_texture,
            new Vector2(cameraCenterX + _revXDist - screenShiftSimpleRepeat.X, _displayCenter.Y - CameraHandler._screenShakeOffset.Y),
            _spriteBounds,
            tintColor
            , 0, new Vector2(_spriteBounds.Width / 2, 0), _drawScale, SpriteEffects.None, 0);

                foreach (ParallaxBackgroundDebris debris in _parallaxBackgroundDebrisItems)
                {
                    debris.Draw(spriteBatch, drawTo, tintColor);
                }

            }

            drawTo = new Vector2(cameraCenterX + _revXDist2 - _spriteBounds.Width / 2 - screenShiftSimpleRepeat.X, _displayCenter.Y - CameraHandler._screenShakeOffset.Y);

            intersect = Rectangle.Intersect(cameraViewRect, new Rectangle((int)drawTo.X, (int)drawTo.Y, _spriteBounds.Width, _spriteBounds.Height));

            if (intersect.Width > 0 || intersect.Height > 0)
            {
                spriteBatch.Draw(_texture,
            new Vector2(cameraCenterX + _revXDist2 - screenShiftSimpleRepeat.X, _displayCenter.Y - CameraHandler._screenShakeOffset.Y),
            _spriteBounds,
            tintColor
            , 0, new Vector2(_spriteBounds.Width / 2, 0), _drawScale, SpriteEffects.None, 0);

                foreach (ParallaxBackgroundDebris debris in _parallaxBackgroundDebrisItems)
                {
                    debris.Draw(spriteBatch, drawTo, tintColor);
                }
            }
        }

        /// <summary>
        /// Debris is appended and drawn in insertion order, once per visible copy, relative to that
        /// copy's top-left corner.
        /// </summary>
        public void AddDebris(ParallaxBackgroundDebris debris)
        {
            _parallaxBackgroundDebrisItems.Add(debris);
        }
    }
}
