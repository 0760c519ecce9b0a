/*
 * Drives a circular dial whose ring of symbols the player spins with the mouse. The dial then
 * settles so that one symbol rests at GoalRotation. Per-symbol data lives in parallel lists that
 * AddXeniteSymbol grows together, so a symbol's index is the order it was added. Update eases lit
 * symbols' alpha, applies mouse acceleration, steers toward the nearest or overridden symbol, and
 * integrates Rotation. Draw renders the dial and the symbol backgrounds. DrawSymbols renders the
 * symbols and records the centers that GetSymbolLocalCenter returns, so those read as zero until
 * it has run. DrawLitSymbols overlays the lit symbols with a pulsing tint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Utils;
		
namespace SignsOfLife.UI.Gumps {
    class ArtifactDial {
        
        /// <summary>
        /// Dial centre relative to the parent element; every drawn position and the mouse hit test
        /// add parentX/parentY to it.
        /// </summary>
        public Vector2 LocalCenterPosition;
        Rectangle _spriteBounds;
        public float Rotation;
        public float DialRotationOffset;
        /// <summary>
        /// Index-aligned with the private lists below; IndexOf on it maps a symbol to its slot,
        /// finding only the first occurrence of a duplicate.
        /// </summary>
        public List<XeniteSymbol> XeniteSymbols = new List<XeniteSymbol>();
        List<Rectangle> _xeniteSymbolBounds = new List<Rectangle>();
        List<bool> _litXeniteSymbols = new List<bool>();
        List<float> _alphaXeniteSymbols = new List<float>();
        List<Vector2> _xeniteSymbolCenter = new List<Vector2>();
        /// <summary>
        /// Milliseconds a lit symbol stays fully dark before its fade-in starts.
        /// </summary>
        List<float> _dimTimeMS = new List<float>();
        /// <summary>
        /// Changed by at most 2 rad/s per second of input or steering, and clamped to the range
        /// -2..2 in Update.
        /// </summary>
        public float RotationSpeedRadiansPerSecond;
        public int SymbolPadding = 1;
        public bool HalfShift;
        /// <summary>
        /// Screen angle in radians where the selected symbol should come to rest.
        /// </summary>
        public float GoalRotation;
        /// <summary>
        /// Starts at 0 and is only refreshed while the dial is steering, so it keeps its last value
        /// while the player spins the dial; it becomes -1 when there are no symbols.
        /// </summary>
        int _closestIndex;
        /// <summary>
        /// While set, mouse input is ignored and Update steers _overrideDestSymbolIndex instead of
        /// the nearest symbol, until the snap completes.
        /// </summary>
        bool _overridingDestSymbol;
        int _overrideDestSymbolIndex;

        public ArtifactDial(Vector2 localCenterPosition, Rectangle spriteBounds) {
            this.LocalCenterPosition = localCenterPosition;
            this._spriteBounds = spriteBounds;
        }



        /// <summary>
        /// Call once per frame before drawing, so that Rotation and the selected index are current.
        /// </summary>
        public void Update(GameTime gameTime, UIElement parent, float parentX, float parentY, bool acceptingInput) {
            float deltaSeconds = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);

            //update symbol alphas
            int numSymbols = _alphaXeniteSymbols.Count;
            for (int i = 0; i < numSymbols; i++) {
                float currAlpha = _alphaXeniteSymbols[i];
                // Unlit symbols keep their alpha unchanged. A lit symbol with a pending dim timer
                // is held at zero alpha, and then gains deltaSeconds per frame. For example,
                // DimSymbol(i, 500) keeps it dark for about 500 ms, after which it fades in over
                // about one second.
                if (_litXeniteSymbols[i]) {
                    float timeToDim = _dimTimeMS[i];
                    if (timeToDim > 0) {
                        currAlpha = 0;
                        _dimTimeMS[i] = timeToDim - gameTime.ElapsedGameTime.Milliseconds;
                    }
                    currAlpha += deltaSeconds;
                    if (currAlpha > 1) {
                        currAlpha = 1;
                    }
                }
                _alphaXeniteSymbols[i] = currAlpha;
            }

            bool stopAtClosestSymbol = true;
            if (!_overridingDestSymbol) {
                if (acceptingInput) { 
                    // The hit test is a circle of radius half the dial sprite's width, and it only
                    // counts when the parent is the topmost HUD element under the cursor. Left
                    // button takes precedence over right.
                    if (Utils.GeomUtils.isWithin(GameInput._currentMouseState.X, GameInput._currentMouseState.Y, LocalCenterPosition.X + parentX, LocalCenterPosition.Y + parentY, _spriteBounds.Width / 2)
                        && SpaceGame._hud.getUIElementAtPoint(GameInput._currentMouseState.X, GameInput._currentMouseState.Y) == parent) {
                        if (GameInput._currentMouseState.LeftButton == ButtonState.Pressed) {
                            RotationSpeedRadiansPerSecond += deltaSeconds * 2;
                            stopAtClosestSymbol = false;
                        }
                        else if (GameInput._currentMouseState.RightButton == ButtonState.Pressed) {
                            stopAtClosestSymbol = false;
                            RotationSpeedRadiansPerSecond -= deltaSeconds * 2;
                        }
                    }
                }
            }

            // Skipped only while a mouse button is held over the dial, so releasing it lets the
            // dial coast and then settle.
            if (stopAtClosestSymbol) {
                float currDiff;
                int closestIndex = -1;

                float currRadAngleForClosestDial = 0;
                float currDiffForClosestDial = 0;
                // Symbol i sits at i * radPerSymbol before rotation; with 6 symbols that is about
                // 1.047 rad apart.
                float radPerSymbol = 2 * (float)Math.PI / (float)numSymbols;
                if (_overridingDestSymbol) {
                    closestIndex = _overrideDestSymbolIndex;
                    // Uses the same wrap into 0..2π as the search below, but for the forced symbol
                    // only.
                    float currRadAngle = radPerSymbol * _overrideDestSymbolIndex;
                    float currReducedRadAngle = currRadAngle + Rotation;
                    while (currReducedRadAngle > (2 * Math.PI)) {
                        currReducedRadAngle -= (float)(2 * Math.PI);
                    }
                    while (currReducedRadAngle < 0) {
                        currReducedRadAngle += (float)(2 * Math.PI);
                    }
                    currDiff = GeomUtils.diffAngleRadSlow(currReducedRadAngle, GoalRotation);
                    currDiffForClosestDial = (float)Math.Abs(currDiff);
                    closestIndex = _overrideDestSymbolIndex;
                    currRadAngleForClosestDial = currRadAngle;
                }
                else {
                    // Picks the symbol whose wrapped screen angle gives the smallest absolute
                    // value from diffAngleRadSlow against GoalRotation; on ties the lower index
                    // wins because the comparison is strict.
                    for (int i = 0; i < numSymbols; i++) {
                        float currRadAngle = radPerSymbol * i;
                        float currReducedRadAngle = currRadAngle + Rotation;
                        while (currReducedRadAngle > (2 * Math.PI)) {
                            currReducedRadAngle -= (float)(2 * Math.PI);
                        }
                        while (currReducedRadAngle < 0) {
                            currReducedRadAngle += (float)(2 * Math.PI);
                        }
                        currDiff = GeomUtils.diffAngleRadSlow(currReducedRadAngle, GoalRotation);
                        if (closestIndex == -1 || Math.Abs(currDiff) < currDiffForClosestDial) {
                            currDiffForClosestDial = Math.Abs(currDiff);
                            closestIndex = i;
                            currRadAngleForClosestDial = currRadAngle;
                        }
                    }
                }

                _closestIndex = closestIndex;

                // Recomputes the chosen symbol's current screen angle so that the sign of the
                // difference picks the steering direction.
                float goalDial = currRadAngleForClosestDial + Rotation;
                while (goalDial > (2 * Math.PI)) {
                    goalDial -= (float)(2 * Math.PI);
                }
                while (goalDial < 0) {
                    goalDial += (float)(2 * Math.PI);
                }
                currDiff = GeomUtils.diffAngleRadSlow(goalDial, GoalRotation);

                // While the gap exceeds this frame's speed step, speed is nudged toward the goal:
                // a positive difference lowers the speed and a negative one raises it. Once the
                // gap is within the step, the dial snaps exactly, stops, and drops any override.
                if (Math.Abs(currDiff) > deltaSeconds * 2) {
                    if (currDiff > 0) {
                        RotationSpeedRadiansPerSecond -= deltaSeconds * 2;
                    }
                    else if (currDiff < 0) {
                        RotationSpeedRadiansPerSecond += deltaSeconds * 2;
                    }
                }
                else {
                    RotationSpeedRadiansPerSecond = 0;
                    // The result can fall outside 0..2π; the wrap loops after the integration step
                    // below bring it back into range.
                    Rotation = GoalRotation - currRadAngleForClosestDial;
                    _overridingDestSymbol = false;
                }
            }
            if (RotationSpeedRadiansPerSecond > 2) {
                RotationSpeedRadiansPerSecond = 2;
            }
            else if (RotationSpeedRadiansPerSecond < -2) {
                RotationSpeedRadiansPerSecond = -2;
            }
            // Integrates speed over elapsed seconds; after a snap the speed is zero, so only the
            // wrap takes effect.
            Rotation += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * RotationSpeedRadiansPerSecond;
            while (Rotation > (2 * Math.PI)) {
                Rotation -= (float)(2 * Math.PI);
            }
            while (Rotation < 0) {
                Rotation += (float)(2 * Math.PI);
            }
        }

        /// <summary>
        /// Makes Update rotate the given symbol to GoalRotation, ignoring the mouse until it
        /// arrives.
        /// </summary>
        public void SetDestSelectedSymbol(XeniteSymbol xeniteSymbol){
            int symbolIndex = XeniteSymbols.IndexOf(xeniteSymbol);
            _overrideDestSymbolIndex = symbolIndex;
            _overridingDestSymbol = true;
        }

        /// <summary>
        /// Only has a visible effect on lit symbols, since Update checks the timer only for those.
        /// </summary>
        public void DimSymbol(int symbolIndex, int dimTimeMS) {
            _dimTimeMS[symbolIndex] = dimTimeMS;
        }

        /// <summary>
        /// Symbols are drawn upright (sprite rotation 0) at points that orbit with the dial.
        /// </summary>
        public void DrawSymbols(SpriteBatch spriteBatch, Texture2D artifactTexture, Rectangle symbolBackgroundBounds, float parentX, float parentY) {
            int numSymbols = _xeniteSymbolBounds.Count;
            float radPerSymbol = (float)(Math.PI * 2) / numSymbols;
            for (int i = 0; i < numSymbols; i++) {
                Rectangle symbolBounds = _xeniteSymbolBounds[i];
                //Draw symbol
                Vector2 rotatedSymbolPosition = GeomUtils.rotatePoint(GeomUtils.angleRadToVector(radPerSymbol * i) * (64 - (symbolBounds.Height / 2) - SymbolPadding), Vector2.Zero, Rotation);
                Vector2 symbolDest = LocalCenterPosition + rotatedSymbolPosition;
                // Stored relative to the parent, not on screen; GetSymbolLocalCenter hands these
                // out.
                _xeniteSymbolCenter[i] = symbolDest;
                spriteBatch.Draw(artifactTexture,
                    new Vector2(parentX + symbolDest.X, parentY + symbolDest.Y),
                    symbolBounds, Color.White, 
                    0, new Vector2(symbolBounds.Width / 2, symbolBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Uses the same placement as DrawSymbols, so the overlay lines up with the symbol beneath
        /// it.
        /// </summary>
        public void DrawLitSymbols(SpriteBatch spriteBatch, Texture2D artifactTexture, Rectangle symbolBackgroundBounds, float parentX, float parentY, float pulseAlpha) {
            int numSymbols = _xeniteSymbolBounds.Count;
            float radPerSymbol = (float)(Math.PI * 2) / numSymbols;
            for (int i = 0; i < numSymbols; i++) {
                if (_litXeniteSymbols[i]) {
                    Rectangle symbolBounds = _xeniteSymbolBounds[i];
                    float alphaForSymbol = _alphaXeniteSymbols[i];
                    //Draw symbol
                    Vector2 rotatedSymbolPosition = GeomUtils.rotatePoint(GeomUtils.angleRadToVector(radPerSymbol * i) * (64 - (symbolBounds.Height / 2) - SymbolPadding), Vector2.Zero, Rotation);
                    Vector2 symbolDest = LocalCenterPosition + rotatedSymbolPosition;
                    spriteBatch.Draw(artifactTexture,
                        new Vector2(parentX + symbolDest.X, parentY + symbolDest.Y),
                        symbolBounds, Color.White * (.5f + (pulseAlpha * .25f)) * alphaForSymbol,
                        0, new Vector2(symbolBounds.Width / 2, symbolBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
                }
            }
        }

        /// <summary>
        /// Draws the dial sprite spun by Rotation around its own centre, then one background per
        /// symbol slot.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Texture2D artifactTexture, Rectangle symbolBackgroundBounds, float parentX, float parentY) {
            spriteBatch.Draw(artifactTexture,
                new Vector2(parentX + LocalCenterPosition.X, parentY + LocalCenterPosition.Y),
                _spriteBounds, Color.White,
                Rotation, new Vector2(_spriteBounds.Width / 2, _spriteBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);

            int numSymbols = _xeniteSymbolBounds.Count;
            float radPerSymbol = (float)(Math.PI * 2) / numSymbols;
            for (int i = 0; i < numSymbols; i++) {
                Rectangle symbolBounds = _xeniteSymbolBounds[i];
                //Draw background
                float currRadAngle = radPerSymbol * i;
                Vector2 rotatedSymbolPosition = GeomUtils.rotatePoint(GeomUtils.angleRadToVector(currRadAngle) * (64 - (symbolBounds.Height / 2) - SymbolPadding), Vector2.Zero, Rotation);
                Vector2 symbolDest = LocalCenterPosition + rotatedSymbolPosition;
                spriteBatch.Draw(artifactTexture,
                    new Vector2(parentX + symbolDest.X, parentY + symbolDest.Y),
                    symbolBackgroundBounds, Color.White,
                    -currRadAngle + Rotation + DialRotationOffset, new Vector2(symbolBounds.Width / 2, symbolBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Out-of-range indices, including -1, return Vector2.Zero instead of throwing.
        /// </summary>
        public Vector2 GetSymbolLocalCenter(int symbolIndex) {
            if (symbolIndex < 0 || symbolIndex >= _xeniteSymbolBounds.Count) {
                return Vector2.Zero;
            }
            return _xeniteSymbolCenter[symbolIndex];
        }

        /// <summary>
        /// Appends to every parallel list together so all of them stay the same length; a new
        /// symbol starts unlit, transparent, with no dim timer.
        /// </summary>
        public void AddXeniteSymbol(XeniteSymbol symbolType, Rectangle symbolBounds) {
            this.XeniteSymbols.Add(symbolType);
            this._xeniteSymbolBounds.Add(symbolBounds);
            this._litXeniteSymbols.Add(false);
            this._alphaXeniteSymbols.Add(0);
            _xeniteSymbolCenter.Add(new Vector2());
            _dimTimeMS.Add(0);
        }

        /// <summary>
        /// Symbols not on this dial are ignored.
        /// </summary>
        public void LightSymbol(XeniteSymbol xenoidSymbol) {
            int indexOfSymbol = this.XeniteSymbols.IndexOf(xenoidSymbol);
            if (indexOfSymbol >= 0) {
                this._litXeniteSymbols[indexOfSymbol] = true;
            }
        }
        public bool IsSymbolLit(XeniteSymbol xeniteSymbol) {
            int indexOfSymbol = this.XeniteSymbols.IndexOf(xeniteSymbol);
            return indexOfSymbol >= 0 && this._litXeniteSymbols[indexOfSymbol];
        }

        /// <summary>
        /// Returns XeniteSymbol.NULL when no symbol has been chosen, e.g. an index of -1 on an
        /// empty dial.
        /// </summary>
        public XeniteSymbol GetSelectedSymbol() {
            if (_closestIndex >= 0 && _closestIndex < XeniteSymbols.Count) {
                return XeniteSymbols[_closestIndex];
            }
            return XeniteSymbol.NULL;
        }

        /// <summary>
        /// Raw index, which may be -1; callers should range-check it before indexing.
        /// </summary>
        public int GetSelectedSymbolIndex() {
            return _closestIndex;
        }
    }
}
