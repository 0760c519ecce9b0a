/*
 * Renders the shared parallax backdrop for a map: a stack of terrain layers, a list of celestial
 * objects and an additive comet overlay. The constructor stores the map and immediately runs the
 * virtual LoadContent, which fetches the comet sprite from the celestial sprite sheet. Update
 * fades a master comet alpha in or out depending on the map's Halloween event timer and keeps two
 * flicker alphas under that master value. DrawComet reads these alphas. DrawParallaxBackground
 * draws into Graphics.StencilRenderTarget and, in the layered mode, pauses the terrain pass at
 * four depth thresholds to call DrawBackground with falling alphas. Serialization, Generate, Draw
 * and DrawBackground are empty virtual hooks here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Background.ParallaxNew;
using SignsOfLife.Entities;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using System.Collections.Generic;

namespace SignsOfLife.Background.ParallaxMaps
{
    class ParallaxMap
    {
        protected Map _map;

        /// <summary>
        /// Pivot handed to each celestial object by SkipTimeForward; nothing in this class assigns
        /// it.
        /// </summary>
        protected Vector2 _rotationOrigin;

        protected Rectangle _fullStarBounds;

        public List<CelestialObject> _celestialObjects = new List<CelestialObject>();

        /// <summary>
        /// Screen-space shift added to the single backdrop image in the simple parallax path, which
        /// reads it through the map's ParallaxMap rather than this instance.
        /// </summary>
        public Vector2 _offset = new Vector2(0, 0);

        /// <summary>
        /// Expected in ascending _movementScale order, since DrawParallaxBackground takes its depth
        /// range from the first and last entries and draws in list order.
        /// </summary>
        protected List<ParallaxBackgroundObject> _parallaxTerrain = new List<ParallaxBackgroundObject>();

        private Texture2D _celestialObjectTexture;
        private Rectangle _asteroidBounds;

        /// <summary>
        /// Master comet opacity in [0,1], driven by the Halloween event timer; it also caps both
        /// flicker alphas.
        /// </summary>
        private float _cometAlpha = 0;

        /// <summary>
        /// Flicker alpha for the upright comet copy; it bounces between 0.85 and 1 while direction
        /// is tracked by the flag below.
        /// </summary>
        private float _cometAlphaA = 1f;
        private bool _cometAlphaAIncreasing = true;

        private float _cometAlphaB = 1f;
        private bool _cometAlphaBIncreasing = true;
        

        public ParallaxMap(Map map)
        {
            _map = map;

            // LoadContent is virtual and runs here, so an override executes before a derived
            // class's own constructor body and can only rely on field initializers and _map.
            LoadContent();
        }

        protected virtual void LoadContent()
        {
            _celestialObjectTexture = ContentHandler.GetTexture("SpriteSheets/CelestialObjects");

            _asteroidBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/CelestialObjectsMap", "redComet_static");
        }

        public virtual string SerializeCelestialObjects()
        {
            return "";
        }

        public virtual void DeSerializeCelestialObjects(string celCSV)
        {

        }

        public virtual void Generate()
        {

        }

        public virtual void Update(GameTime gameTime, Entity targetEntity)
        {
            // Fades in while the event timer is positive and out otherwise, at 1/8 per second, so
            // a full fade takes eight seconds; at about 16.7 ms per frame each step is about
            // 0.0021.
            if (targetEntity._map.HalloweenEventTimeRemainingMS > 0)
            {
                if (_cometAlpha < 1)
                {
                    _cometAlpha += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000 / 8f;

                    if (_cometAlpha > 1)
                    {
                        _cometAlpha = 1;
                    }
                }
            }
            else
            {
                if (_cometAlpha > 0)
                {
                    _cometAlpha -= (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000 / 8f;

                    if (_cometAlpha < 0)
                    {
                        _cometAlpha = 0;
                    }
                }
            }

            #region subtle alpha change

            // Each flicker alpha moves by elapsed seconds times a random factor in [0,2), so it
            // changes by less than 2 per second. It reverses at 1 and at 0.85, which gives an
            // irregular shimmer rather than a steady pulse.
            if (_cometAlphaAIncreasing)
            {
                _cometAlphaA += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * ((float)Utils.MathUtils.random.NextDouble()) * 2;
                if (_cometAlphaA > 1)
                {
                    _cometAlphaA = 1;
                    _cometAlphaAIncreasing = false;
                }
            }
            else
            {
                _cometAlphaA -= (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * ((float)Utils.MathUtils.random.NextDouble()) * 2;
                if (_cometAlphaA < 0.85)
                {
                    _cometAlphaA = 0.85f;
                    _cometAlphaAIncreasing = true;
                }
            }

            if (_cometAlphaBIncreasing)
            {
                _cometAlphaB += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * ((float)Utils.MathUtils.random.NextDouble()) * 2;
                if (_cometAlphaB > 1)
                {
                    _cometAlphaB = 1;
                    _cometAlphaBIncreasing = false;
                }
            }
            else
            {
                _cometAlphaB -= (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * ((float)Utils.MathUtils.random.NextDouble()) * 2;
                if (_cometAlphaB < 0.85)
                {
                    _cometAlphaB = 0.85f;
                    _cometAlphaBIncreasing = true;
                }
            }

            #endregion

            // Clamping after the shimmer step keeps both copies no brighter than the master fade.
            // When the master is below 0.85, both copies simply follow it.
            if (_cometAlphaA > _cometAlpha)
            {
                _cometAlphaA = _cometAlpha;
            }

            if (_cometAlphaB > _cometAlpha)
            {
                _cometAlphaB = _cometAlpha;
            }
        }

        public virtual Color GetBackgroundColor()
        {
            return Color.Black;
        }

        /// <summary>
        /// Advances every celestial object by timeMS at once, passing the shared rotation pivot and
        /// map so each object can recompute its own position.
        /// </summary>
        public void SkipTimeForward(float timeMS)
        {
            foreach (CelestialObject object_ in _celestialObjects)
            {
                object_.SkipTimeForward(timeMS, _rotationOrigin, _map);
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch, Color tintColor, float worldRotationDeg, RenderTarget2D curRenderTarget)
        {
            
        }

        /// <summary>
        /// Draws nothing until the master alpha is above zero. The comet sprite is centred
        /// horizontally with its top edge on the screen's top edge, because the origin is the
        /// sprite centre and the Y position is half its height.
        /// </summary>
        protected virtual void DrawComet(SpriteBatch spriteBatch)
        {
            if (_cometAlpha > 0)
            {
                // Additive blending brightens what is already in the target, so the two
                // overlapping copies add their light together.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

                spriteBatch.Draw(_celestialObjectTexture, new Vector2(SpaceGame.SCREEN_WIDTH / 2, _asteroidBounds.Height / 2),
                    _asteroidBounds, Color.White * _cometAlphaA, 0f, new Vector2(_asteroidBounds.Width / 2, _asteroidBounds.Height / 2),
                    Vector2.One, SpriteEffects.None, 0f);

                // A vertically flipped second copy at the same spot, using the independent flicker
                // alpha B, so the halves shimmer out of step.
                spriteBatch.Draw(_celestialObjectTexture, new Vector2(SpaceGame.SCREEN_WIDTH / 2, _asteroidBounds.Height / 2),
                    _asteroidBounds, Color.White * _cometAlphaB, 0f, new Vector2(_asteroidBounds.Width / 2, _asteroidBounds.Height / 2),
                    Vector2.One, SpriteEffects.FlipVertically, 0f);

                spriteBatch.End();
            }
        }

        public virtual void DrawBackground(SpriteBatch spriteBatch, float alpha)
        {
            
        }

        /// <summary>
        /// The width and height arguments are not used; each layer's Y is rebuilt from the current
        /// SCREEN_HEIGHT. For example, height 720, _yScale 0.5 and _movementScale 0.25 give 360 ×
        /// (1 + 1 − 0.2) = 648.
        /// </summary>
        public virtual void ChangeResolution(int width, int height)
        {
            foreach (var parallaxItem in _parallaxTerrain)
            {
                var scale = SpaceGame.SCREEN_HEIGHT * parallaxItem._yScale;
                scale = scale * (1 + (float)(parallaxItem._movementScale / 0.25) - 0.2f);
                parallaxItem._globalPosition.Y = scale;
            }
        }

        public virtual void DrawParallaxBackground(SpriteBatch spriteBatch, Color tintColor, float worldRotationDeg)
        {
            
            
            // Simple mode replaces all terrain layers with one stretched image drawn into the same
            // stencil target. It scales the image to the full screen width and to 0.7314 of the
            // screen height, then enlarges it by 1.1.
            if (Settings.SimpleParallax == 1)
            {
                GraphicsDevice device = SpaceGame.GetGraphicsDevice();
                device.SetRenderTarget(Graphics.StencilRenderTarget);
                device.Clear(ClearOptions.Target | ClearOptions.Stencil, Color.Transparent, 0, 0);

                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, Graphics.StencilAlways, null,
                        Graphics.AlphaTestEffectKeepTransparent);

                spriteBatch.Draw(Graphics._dummyBackgroundImage, new Vector2(SpaceGame.SCREEN_WIDTH / 2, SpaceGame.SCREEN_HEIGHT / 2 + SpaceGame.SCREEN_HEIGHT * 0.26857144f) + _map.ParallaxMap._offset,
                        Graphics._dummyBackgroundImage.Bounds, tintColor, 0, new Vector2(Graphics._dummyBackgroundImage.Width / 2, Graphics._dummyBackgroundImage.Height / 2),
                        new Vector2((float)SpaceGame.SCREEN_WIDTH / Graphics._dummyBackgroundImage.Bounds.Width, (float)(SpaceGame.SCREEN_HEIGHT * 0.731428571) / Graphics._dummyBackgroundImage.Bounds.Height) * 1.1f, SpriteEffects.None, 0);

                spriteBatch.End();
            }
            else
            {
                // This path needs at least one terrain layer; an empty list makes this indexing
                // throw.
                float minDepth = _parallaxTerrain[0]._movementScale;
                float maxDepth = _parallaxTerrain[_parallaxTerrain.Count - 1]._movementScale - minDepth;


                // Thresholds are 2/6 to 5/6 of the spread between the first and last layer's
                // _movementScale, and they are compared with each layer's absolute value. For
                // example, first 0.1 and last 0.7 give a spread of 0.6 and thresholds 0.2, 0.3,
                // 0.4 and 0.5.
                float firstStencilDepth = maxDepth / 6f * 2f;
                float secondStencilDepth = maxDepth / 6f * 3f;
                float thirdStencilDepth = maxDepth / 6f * 4f;
                float fourthStencilDepth = maxDepth / 6f * 5f;

                bool firstStencilTriggered = false;
                bool secondStencilTriggered = false;
                bool thirdStencilTriggered = false;
                bool fourthStencilTriggered = false;

                GraphicsDevice device = SpaceGame.GetGraphicsDevice();
                device.SetRenderTarget(Graphics.StencilRenderTarget);
                device.Clear(ClearOptions.Target | ClearOptions.Stencil, Color.Transparent, 0, 0);

                // Deferred sorting keeps draw order equal to list order, so later layers paint
                // over earlier ones.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, Graphics.StencilAlways, null,
                        Graphics.AlphaTestEffectKeepTransparent);

                foreach (ParallaxBackgroundObject parallaxItem in _parallaxTerrain)
                {
                    // The layer is drawn before the threshold checks, so the layer that crosses a
                    // threshold lies beneath that interleaved background pass.
                    parallaxItem.Draw(spriteBatch, tintColor);

                    if (!firstStencilTriggered && parallaxItem._movementScale >= firstStencilDepth)
                    {
                        // SpriteBatch states can only change between Begin and End, so the batch
                        // is closed and reopened with the StencilKeepIfOne state and no alpha-test
                        // effect.
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, Graphics.StencilKeepIfOne, null);

                        firstStencilTriggered = true;

                        // Interleaved passes use alphas of 0.4, 0.3, 0.2 and 0.1, one per
                        // threshold. Each flag ensures a pass fires at most once, even if several
                        // layers exceed the same threshold.
                        DrawBackground(spriteBatch, 0.4f);

                        spriteBatch.End();
                        // Restores the terrain batch settings so the following layers draw as
                        // before.
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, Graphics.StencilAlways, null,
                        Graphics.AlphaTestEffectKeepTransparent);
                    }

                    if (!secondStencilTriggered && parallaxItem._movementScale >= secondStencilDepth)
                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, Graphics.StencilKeepIfOne, null);

                        secondStencilTriggered = true;

                        DrawBackground(spriteBatch, 0.3f);

                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, Graphics.StencilAlways, null,
                        Graphics.AlphaTestEffectKeepTransparent);
                    }

                    if (!thirdStencilTriggered && parallaxItem._movementScale >= thirdStencilDepth)
                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, Graphics.StencilKeepIfOne, null);

                        thirdStencilTriggered = true;

                        DrawBackground(spriteBatch, 0.2f);

                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, Graphics.StencilAlways, null,
                        Graphics.AlphaTestEffectKeepTransparent);
                    }

                    if (!fourthStencilTriggered && parallaxItem._movementScale >= fourthStencilDepth)
                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, Graphics.StencilKeepIfOne, null);

                        fourthStencilTriggered = true;

                        DrawBackground(spriteBatch, 0.1f);

                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, Graphics.StencilAlways, null,
                        Graphics.AlphaTestEffectKeepTransparent);
                    }
                }

                // Closes the last terrain batch; the render target stays bound to the stencil
                // target for the caller.
                spriteBatch.End();
            }
            
        }
        
    }
}
