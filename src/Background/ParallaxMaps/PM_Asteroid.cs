/*
 * Builds and draws a layered backdrop for an asteroid map: a rotating star field, a sun and two
 * planets, and fifteen randomly placed hill sprites dotted with debris rocks. LoadContent fetches
 * the textures, and Generate relies on them to set the star bounds and rotation origin, create the
 * celestial objects and fill the inherited _parallaxTerrain list through GenerateHills. Each
 * Update derives a vertical offset from the target entity's depth and advances the celestial
 * objects. It also advances the terrain, but only while the camera is at or below row 550. Draw
 * clears the stencil and current render targets, then draws stars, celestial objects and terrain
 * in that order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Background.ParallaxNew;
using SignsOfLife.Entities;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SignsOfLife.Background.ParallaxMaps
{
    class PM_Asteroid : ParallaxMap
    {
        /// <summary>
        /// Path of the debris sprite sheet; the next path is its compiled rectangle map, from which
        /// named source rectangles are looked up.
        /// </summary>
        private static string _parallaxBackgroundDebris = "SpriteSheets/Biomes/ParallaxBackground/asteroidParallaxBackgroundDebris";
        private static string _parallaxBackgroundDebrisMapPath = "SpriteSheets/Biomes/ParallaxBackground/asteroidParallaxBackgroundDebrisMap";
        
        #region Member Variables
        /// <summary>
        /// A white square that DrawBackground stretches over the screen and tints black.
        /// </summary>
        Texture2D _planetBackground;

        Texture2D _fullStarTexture;
        Texture2D _parallaxBackgroundDebrisTexture;
        Texture2D _fadeTexture;
        Texture2D _hullTexture;
        
        List<Texture2D> _parallaxBackgroundHillTextures = new List<Texture2D>();

        Vector2 _hullGlobalStartPosition = new Vector2(17376, 7936);

        bool _drawCoverupThisFrame = true;

        float _highestBottomCenterY = float.MaxValue;

        /// <summary>
        /// Recomputed at the start of every Update; while false, both the terrain update and
        /// DrawParallaxBackground skip all terrain work.
        /// </summary>
        bool _doParallax = true;

        Color color = new Color(35, 26, 22);

        #endregion

        #region Initialization
        public PM_Asteroid(Map map) : base(map)
        {
            
        }

        /// <summary>
        /// Adds a single hill texture, so the random hill pick in GenerateHills has only that one
        /// to choose from after one load.
        /// </summary>
        protected override void LoadContent()
        {
            _fadeTexture = ContentHandler.GetTexture("Sprites/fade");
            _fullStarTexture = ContentHandler.GetTexture("Sprites/Background/stars_new_cropped");
            _parallaxBackgroundDebrisTexture = ContentHandler.GetTexture(_parallaxBackgroundDebris);
            _planetBackground = ContentHandler.GetTexture("Sprites/whiteSquare");
            _parallaxBackgroundHillTextures.Add(ContentHandler.GetTexture("Sprites/BGTest/asteroid_0"));
            _hullTexture = ContentHandler.GetTexture("Sprites/Background/boundingbox");
        }

        public override void Update(GameTime gameTime, Entity targetEntity)
        {
            _doParallax = true;
            // Dividing by 32 turns the camera's pixel Y into a tile row, e.g. Y 17000 gives row
            // 531, which is below 550 and turns parallax off.
            if ((int)(SpaceGame.GetCamera().Pos.Y / 32) < 550)
            {
                _doParallax = false;
            }

            // The offset range runs from row 300 (9600 px) down to the map's last row in pixels.
            float minY = 300 * 32;
            float maxY = _map.GetNumRows() * 32;

            //parallax backgrounds
            if (targetEntity.CurGlobalCenter.Y < minY)
            {
                // Above row 300 the offset takes its largest value, a full screen height.
                _offset.Y = SpaceGame.SCREEN_HEIGHT;
            }
            else if (targetEntity.CurGlobalCenter.Y < maxY)
            {
                float curDist = (maxY - targetEntity.CurGlobalCenter.Y);
                float totalDist = (maxY - minY);
                float percent = curDist / totalDist;
                
                // The offset falls linearly to 0 at the map bottom, e.g. with 600 rows maxY is
                // 19200; an entity at 14400 gives 4800 / 9600 = 0.5, so half the screen height.
                _offset.Y = SpaceGame.SCREEN_HEIGHT * percent;                
            }
            else
            {
                _offset.Y = 0;
            }

            // Celestial objects are updated before the parallax check, so they keep moving even
            // when terrain updates are skipped.
            foreach (CelestialObject c in _celestialObjects)
            {
                c.Update(gameTime, _rotationOrigin, _map);
            }

            if (!_doParallax)
            {
                return;
            }

            // Tracks the smallest bottom-centre Y seen across all terrain objects this frame.
            float maxBottomY = float.MaxValue;
            foreach (ParallaxBackgroundObject o in _parallaxTerrain)
            {
                o.Update(gameTime, _map, _offset.Y, 600, 1f);                
                
                float bottomY = o.GetBottomCenterY();
                if (bottomY < maxBottomY)
                {
                    maxBottomY = bottomY;
                }
            }
        }

        public override void Generate()
        {
            #region star background
            int side;
            // The star square's side is twice the larger screen dimension, e.g. 1920x1080 gives a
            // 3840 px square.
            side = SpaceGame.SCREEN_WIDTH > SpaceGame.SCREEN_HEIGHT ? SpaceGame.SCREEN_WIDTH : SpaceGame.SCREEN_HEIGHT;
            side *= 2;

            #region Full Star Texture
            int _size = (int)side;

            _fullStarBounds = new Rectangle(0, 0, _size, _size);
            #endregion

            // The pivot is the bottom centre of the screen; the star field is drawn rotated about
            // this same point.
            _rotationOrigin = new Vector2(SpaceGame.SCREEN_WIDTH * 0.5f, SpaceGame.SCREEN_HEIGHT);
            #endregion

            #region Generate Celestial Objects
            //sun
            CelestialObject sun = new CelestialObject(ContentHandler.GetTexture("SpriteSheets/CelestialObjects"), ContentHandler.GetCompiledRectangle("SpriteSheets/CelestialObjectsMap", "sun"), ContentHandler.GetCompiledRectangle("SpriteSheets/CelestialObjectsMap", "sun"), new Vector2(_rotationOrigin.X - SpaceGame.SCREEN_WIDTH / 2, _rotationOrigin.Y - SpaceGame.SCREEN_HEIGHT / 2 * 0.75f), new Color(1f, 0.89f, 0.72f));
            // All three bodies start from the same point, e.g. on 1920x1080: X = 960 − 960 = 0 and
            // Y = 1080 − 540 × 0.75 = 675. They differ only in starting angle, rotation speed and
            // scale.
            sun.LightValue = 1;
            // Scale follows screen width against a 1680 px reference, e.g. 1920 wide gives 1.143 ×
            // 0.5 ≈ 0.571.
            sun.Scale = (SpaceGame.SCREEN_WIDTH / 1680.0f) * 0.5f;
            sun.RotationDegPerSecond = 0.14999999f;
            sun.RotationDeg = 385f;
            // Of the three bodies, only the sun is flagged as a light source.
            sun.IsLightSource = true;
            _celestialObjects.Add(sun);

            //planet1
            CelestialObject planet1 = new CelestialObject(ContentHandler.GetTexture("SpriteSheets/CelestialObjects"), ContentHandler.GetCompiledRectangle("SpriteSheets/CelestialObjectsMap", "planet_1"), new Vector2(_rotationOrigin.X - SpaceGame.SCREEN_WIDTH / 2, _rotationOrigin.Y - SpaceGame.SCREEN_HEIGHT / 2 * 0.75f), Color.White);
            planet1.LightValue = 0.2f;
            planet1.Scale = (SpaceGame.SCREEN_WIDTH / 1680.0f) * 0.3f;
            planet1.RotationDegPerSecond = 0.05f;
            planet1.RotationDeg = 80f;
            _celestialObjects.Add(planet1);

            //planet2
            CelestialObject planet2 = new CelestialObject(ContentHandler.GetTexture("SpriteSheets/CelestialObjects"), ContentHandler.GetCompiledRectangle("SpriteSheets/CelestialObjectsMap", "planet_2"), new Vector2(_rotationOrigin.X - SpaceGame.SCREEN_WIDTH / 2, _rotationOrigin.Y - SpaceGame.SCREEN_HEIGHT / 2 * 0.75f), Color.White);
            planet2.LightValue = 0.2f;
            planet2.Scale = (SpaceGame.SCREEN_WIDTH / 1680.0f) * 0.5f;
            planet2.RotationDegPerSecond = 0.083333336f;
            planet2.RotationDeg = 110f;
            _celestialObjects.Add(planet2);
            #endregion

            GenerateHills();
        }
        #endregion

        #region Generate Parallax Terrain and Clouds
        private void GenerateHills()
        {
            // Clearing first makes a repeated Generate replace the terrain rather than append to
            // it.
            _parallaxTerrain.Clear();
            List<Rectangle> _curLayerBGDebris = new List<Rectangle>();
            _curLayerBGDebris.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "asteroid_bg_rock_0"));
            _curLayerBGDebris.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "asteroid_bg_rock_1"));
            _curLayerBGDebris.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "asteroid_bg_rock_2"));

            List<Rectangle> _curLayerBGDebris_base = new List<Rectangle>();
            _curLayerBGDebris_base.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "asteroid_bg_base_0"));

            int terrainCount = 15;

            // The counter advances only at the bottom of the body, so a skipped iteration does not
            // count toward the fifteen hills.
            for (int i = 0; i < terrainCount;)
            {
                // The scale lies in [0.05, 0.25) and drives depth, height, debris size and debris
                // count.
                float scale = (float)(MathUtils.random.NextDouble() * 0.2 + 0.05);
                if (MathUtils.random.NextDouble() * scale > 0.25)
                {
                    continue;
                }

                Texture2D t = _parallaxBackgroundHillTextures[MathUtils.random.Next(_parallaxBackgroundHillTextures.Count)];
                
                // The hill's X is anywhere across the map width in pixels, at 32 px per column.
                int x = (int)(MathUtils.random.NextDouble() * (_map.GetNumCols() * 32));
                float height_screenNormalized = 0.55f;

                float y = SpaceGame.SCREEN_HEIGHT * height_screenNormalized;

                // The result is y = 0.55H × (0.8 + scale / 0.25), e.g. H 1080 and scale 0.15 give
                // 594 × 1.4 = 831.6, so larger hills sit lower.
                y *= (1 + (float)(scale / 0.25) - 0.2f);
                                
                // The debris budget shrinks as scale grows: scale 0.05 gives 100, 0.15 gives 33
                // and 0.25 gives 20.
                int numBGDebris = (int)(20 * (0.25f / scale));
                ParallaxBackgroundObject o = new ParallaxBackgroundObject(t, t.Bounds, new Vector2(x, y), scale, height_screenNormalized);
                // The target count lies in [n/2, n − 1] for even n, e.g. 33 gives 16 + Next(16),
                // so 16 to 31. A rejected spot lowers the target instead of retrying, so the loop
                // runs at most the initial count of iterations.
                for (int numDebris = MathUtils.random.Next(numBGDebris / 2) + numBGDebris / 2, j = 0; j < numDebris; j++)
                {
                    Rectangle sourceDebris = _curLayerBGDebris[MathUtils.random.Next(_curLayerBGDebris.Count)];
                    Rectangle sourceDebrisBase = _curLayerBGDebris_base[MathUtils.random.Next(_curLayerBGDebris_base.Count)];

                    // Converts scale to a 0.2–1 factor used to size debris in the hill texture's
                    // own pixel space.
                    float scale1 = scale / 0.25f;
                    // X keeps the scaled debris within the hill texture's width.
                    float randomX = (float)((MathUtils.random.NextDouble()) * (t.Bounds.Width - (sourceDebris.Width * scale1)));
                    // Y is picked in the texture's upper half, then shifted up by the debris
                    // height so that its bottom edge lands in that upper half.
                    float randomY = (float)((MathUtils.random.NextDouble()) * (t.Bounds.Height / 2)) - (sourceDebris.Height * scale1);

                    int pixel1X = (int)(randomX);
                    int pixel2X = (int)(randomX + (sourceDebris.Width * scale1));
                    int pixelY = (int)(randomY + (sourceDebris.Height * scale1));

                    // A rock is kept only if both of its bottom corners fall inside the hill
                    // texture on non-transparent pixels, so it rests on the hill's surface.
                    if (!TextureUtils.IsPixelWithinTextureBounds(t, pixel1X, pixelY) ||
                        !TextureUtils.IsPixelWithinTextureBounds(t, pixel2X, pixelY) ||
                        TextureUtils.IsPixelOnTextureTransparent(t, pixel1X, pixelY) ||
                        TextureUtils.IsPixelOnTextureTransparent(t, pixel2X, pixelY))
                    {
                        numDebris--;
                    }
                    else
                    {
                        ParallaxBackgroundDebris debris = new ParallaxBackgroundDebris(_parallaxBackgroundDebrisTexture, sourceDebris,
                                                        _parallaxBackgroundDebrisTexture, sourceDebrisBase, new Vector2(randomX, randomY), scale1);

                        o.AddDebris(debris);
                    }
                }

                _parallaxTerrain.Add(o);
                i++;
            }

            // The terrain is sorted ascending by movement scale; DrawParallaxBackground reads the
            // first and last entries as the minimum and maximum and draws in this order.
            _parallaxTerrain = _parallaxTerrain.OrderBy(o => o._movementScale).ToList();
        }
        #endregion

        #region Drawing
        public void DEBUG_DrawBackground(SpriteBatch spriteBatch, float worldRotationDeg, Color color)
        {
            // These factors stretch the star texture to fill _fullStarBounds.
            float starW = (float)_fullStarBounds.Width / _fullStarTexture.Bounds.Width;
            float starH = (float)_fullStarBounds.Height / _fullStarTexture.Bounds.Height;

            float fade_scaleX = (float)SpaceGame.SCREEN_WIDTH / _fadeTexture.Width;
            float fade_scaleY = SpaceGame.SCREEN_HEIGHT / 2f / _fadeTexture.Height;
            
            // The batch is ended before the celestial objects are drawn, so their Draw calls run
            // outside this batch.
            spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend);
            spriteBatch.Draw(_fullStarTexture, new Vector2(SpaceGame.SCREEN_WIDTH * 0.5f, SpaceGame.SCREEN_HEIGHT), _fullStarTexture.Bounds, color, MathHelper.ToRadians(worldRotationDeg), new Vector2(_fullStarTexture.Bounds.Width / 2, _fullStarTexture.Bounds.Height / 2), new Vector2(starW, starH), SpriteEffects.None, 0);

            spriteBatch.End();
            
            foreach (CelestialObject c in _celestialObjects)
            {
                c.Draw(spriteBatch, 0, color);
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Color tintColor, float worldRotationDeg, RenderTarget2D curRenderTarget)
        {
            GraphicsDevice gd = SpaceGame.GetGraphicsDevice();

            // Each Clear acts on the target set just before it, so the stencil target is cleared
            // transparent and then the caller's target is reselected and cleared black.
            gd.SetRenderTarget(Graphics.StencilRenderTarget);
            gd.Clear(Color.Transparent);

            gd.SetRenderTarget(curRenderTarget);
            gd.Clear(Color.Black);

            DEBUG_DrawBackground(spriteBatch, worldRotationDeg, Color.White);

            // A null blend state makes SpriteBatch fall back to alpha blending.
            spriteBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: null);

            DrawParallaxBackground(spriteBatch, tintColor, worldRotationDeg);

            // The gradient is 0 above 6400 px, rises linearly to 1 at 16000 px, is clamped, and is
            // then inverted. For example, a player at 11200 gives 0.5 and stays 0.5 after
            // inversion.
            float gradient = 1;
            float fadeStartY = 6400 * 1;
            float fadeEndY = 20000 * 0.8f;
            if (SpaceGame._playerEntity.CurGlobalCenter.Y < fadeStartY)
            {
                gradient = 0;
            }
            else if (SpaceGame._playerEntity.CurGlobalCenter.Y < fadeEndY)
            {
                gradient = (SpaceGame._playerEntity.CurGlobalCenter.Y - fadeStartY) / (fadeEndY - fadeStartY);
            }

            if (gradient < 0)
            {
                gradient = 0;
            }
            if (gradient > 1)
            {
                gradient = 1;
            }
            gradient = 1 - gradient;
            
            spriteBatch.End();
        }

        public override void DrawParallaxBackground(SpriteBatch spriteBatch, Color tintColor, float worldRotationDeg)
        {
            // This block needs a non-empty terrain list, because it indexes its first and last
            // entries.
            if (_doParallax)
            {
                float minMovementScale = _parallaxTerrain[0]._movementScale;
                // The span is the last scale minus the first, and the thresholds are 2/6 to 5/6 of
                // it; with scales 0.05 to 0.25 the span is 0.2 and grad1 is about 0.067.
                float maxMovementScale = _parallaxTerrain[_parallaxTerrain.Count - 1]._movementScale - minMovementScale;
                float grad1 = maxMovementScale / 6 * 2;
                float grad2 = maxMovementScale / 6 * 3;
                float grad3 = maxMovementScale / 6 * 4;
                float grad4 = maxMovementScale / 6 * 5;

                bool clear1 = false;
                bool clear2 = false;
                bool clear3 = false;
                bool clear4 = false;

                tintColor = Color.Lerp(Color.Black, Color.White, 0.2f);
                foreach (ParallaxBackgroundObject o in _parallaxTerrain)
                {
                    o.Draw(spriteBatch, Color.White);

                    // Each threshold fires once, raising the tint from 0.2 grey through 0.4, 0.6
                    // and 0.8 up to white.
                    if (!clear1 && o._movementScale >= grad1)
                    {
                        clear1 = true;
                        tintColor = Color.Lerp(Color.Black, Color.White, 0.4f);
                    }
                    if (!clear2 && o._movementScale >= grad2)
                    {
                        clear2 = true;
                        tintColor = Color.Lerp(Color.Black, Color.White, 0.6f);
                    }
                    if (!clear3 && o._movementScale >= grad3)
                    {
                        clear3 = true;
                        tintColor = Color.Lerp(Color.Black, Color.White, 0.8f);
                    }
                    if (!clear4 && o._movementScale >= grad4)
                    {
                        clear4 = true;
                        tintColor = Color.White;
                    }
                }
            }
        }

        public override void DrawBackground(SpriteBatch spriteBatch, float alpha)
        {
            // Draws into the caller's open batch with no Begin or End of its own, tinting the
            // stretched square black with its opacity scaled by alpha.
            spriteBatch.Draw(_planetBackground, new Vector2(0, 0), _planetBackground.Bounds, Color.Black * alpha, 0, Vector2.Zero, new Vector2((float)SpaceGame.SCREEN_WIDTH / _planetBackground.Height, (float)SpaceGame.SCREEN_HEIGHT / _planetBackground.Height), SpriteEffects.None, 0);
        }
        #endregion
    }
}
