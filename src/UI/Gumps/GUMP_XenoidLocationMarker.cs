/*
 * Runs a Xenoid marker panel with three buttons: gate, mark and recall. Each button charges its
 * own progress ring while held, and when the button's Pressed event fires with that ring full, it
 * spends alien energy and acts on the attached XenoidLocationMarker. Update reads the buttons'
 * held and hover state, advances or drains the ring fills in _circlePercents, fades each ring's
 * glow and counts down a pending recall teleport. Draw renders the marked screenshot, the buttons
 * and the additive ring sweep from those same values. The press handlers read the fills, so a ring
 * must reach 1 in Update before its press does anything. IsStand removes the energy cost and
 * checks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Network;
using SignsOfLife.UI;
using SignsOfLife.Utils;

namespace SignsOfLife.UI.Gumps
{
    class GUMP_XenoidLocationMarker : UIElement
    {
        /// <summary>
        /// The generic HUD sheet supplies only the minimize button; every other sprite comes from
        /// the compiled gump sheet below, looked up by region name in its map.
        /// </summary>
        private static string _genericHUDSpriteSheetPath = "SpriteSheets/hudSpriteSheet";
        private static string _genericHUDSpriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";

        private static string _compiledGUMPSpriteSheetPath = "SpriteSheets/Gumps/xenoidLocationMarkerCompiled";
        private static string _compiledGUMPSpriteSheetMapPath = "SpriteSheets/Gumps/xenoidLocationMarkerCompiledMap";

        /// <summary>
        /// Alien energy each action needs while charging and deducts when pressed; the hover
        /// preview in Update uses the literals 4, 3 and 2 rather than these fields.
        /// </summary>
        int GATE_COST = 4;
        int MARK_COST = 3;
        int RECALL_COST = 2;

        private Texture2D _compiledGUMPTexture = null;
        /// <summary>
        /// Region of the compiled sheet drawn over the screenshot once a mark exists.
        /// </summary>
        private Rectangle _overlayBounds;

        /// <summary>
        /// The half-disc sprite is used for the ring sweep, and the full ring sprite for the glow
        /// when a ring completes.
        /// </summary>
        private Rectangle _halfAdditiveCircleBounds;
        private Rectangle _additiveCircleBounds;

        public XenoidLocationMarker LocationMarker = null;

        /// <summary>
        /// Ring centers in panel-local pixels, indexed 0 gate, 1 mark, 2 recall; the same index
        /// picks the fill value, the glow alpha in Draw and the hit circle in IsButtonAtPoint.
        /// </summary>
        private List<Vector2> _circleCenters = new List<Vector2>(){new Vector2(23, 155), new Vector2(97, 187), new Vector2(173, 154)};
        /// <summary>
        /// Fill of each ring, kept between 0 and 1 by the clamps in Update.
        /// </summary>
        private List<float> _circlePercents = new List<float>(){0f, 0f, 0f};

        private GraphicalButton _markButton = null;
        private GraphicalButton _recallButton = null;
        private GraphicalButton _gateButton = null;

        /// <summary>
        /// Milliseconds left before a recall teleport fires; 0 means none is pending.
        /// </summary>
        private int _teleportDelay = 0;

        public bool AllowMark = true;
        /// <summary>
        /// Per ring, the flag means the glow is still rising and the alpha is its current strength,
        /// from 0 to 1.
        /// </summary>
        private bool _gateButtonBlowout = false;
        private float _gateButtonBlowoutAlpha = 0;
        private bool _markButtonBlowout = false;
        private float _markButtonBlowoutAlpha = 0;
        private bool _recallButtonBlowout = false;
        private float _recallButtonBlowoutAlpha = 0;

        /// <summary>
        /// When true, charging ignores the player's energy, presses deduct nothing and the HUD
        /// energy preview is set to 0.
        /// </summary>
        public bool IsStand = false;
        /// <summary>
        /// Builds the panel on a 206 by 210 region of the rune gump texture, with a minimize button
        /// carrying a close tooltip and three action buttons from the compiled sheet at panel-local
        /// positions; all three start active.
        /// </summary>
        public GUMP_XenoidLocationMarker(int posX, int posY)
            : base(posX, posY, ContentHandler.GetTexture("Sprites/Gumps/gump_rune"), new Rectangle(0, 0, 206, 210))
        {
            _minimizeButton = new GraphicalButton(new Vector2(174, 95), _genericHUDSpriteSheetPath, _genericHUDSpriteSheetMapPath, "menu_min_xenoid", "menu_min_xenoid_press", "menu_min_xenoid_hover", "menu_min_xenoid", "menu_min_xenoid_press", "menu_min_xenoid_hover");
            _minimizeButton.Pressed += new ButtonPressedHandler(MinimizeButtonPressed);
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

            _compiledGUMPTexture = ContentHandler.GetTexture(_compiledGUMPSpriteSheetPath);

            _markButton = new GraphicalButton(new Vector2(65, 146), _compiledGUMPSpriteSheetPath, _compiledGUMPSpriteSheetMapPath,
                "markButtonUnlit",
                "markButtonUnlit", "markButtonUnlit",
                "markButtonLit",
                "markButtonPress", "markButtonHover");
            _markButton.Pressed += new ButtonPressedHandler(MarkButtonPressed);
            _markButton.Active = true;

            _recallButton = new GraphicalButton(new Vector2(149, 127), _compiledGUMPSpriteSheetPath, _compiledGUMPSpriteSheetMapPath,
                "recallButtonUnlit",
                "recallButtonUnlit", "recallButtonUnlit",
                "recallButtonLit",
                "recallButtonPress", "recallButtonHover");
            _recallButton.Pressed += new ButtonPressedHandler(RecallButtonPressed);
            _recallButton.Active = true;

            _gateButton = new GraphicalButton(new Vector2(0, 127), _compiledGUMPSpriteSheetPath, _compiledGUMPSpriteSheetMapPath,
                "gateButtonUnlit",
                "gateButtonUnlit", "gateButtonUnlit",
                "gateButtonLit",
                "gateButtonPress", "gateButtonHover");
            _gateButton.Pressed += new ButtonPressedHandler(GateButtonPressed);
            _gateButton.Active = true;

            // Sprite regions are read once here so Draw can reuse them every frame.
            _overlayBounds = ContentHandler.GetCompiledRectangle(_compiledGUMPSpriteSheetMapPath, "gump_runeWIP_overlay");

            _halfAdditiveCircleBounds = ContentHandler.GetCompiledRectangle(_compiledGUMPSpriteSheetMapPath, "additiveCircleHalf");
            _additiveCircleBounds = ContentHandler.GetCompiledRectangle(_compiledGUMPSpriteSheetMapPath, "markButtonAdditivePressRingComplete");
        }

        /// <summary>
        /// Runs once per frame. The order matters: the ring fills computed here are what the press
        /// handlers and Draw read, and a full ring sets its glow flag before the fade step further
        /// down.
        /// </summary>
        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);

            // Only a marked position equal to this exact float pair triggers the scan, which walks
            // every chunk and re-marks at a pedestal exit prefab, shifted by (-19, -73).
            if (LocationMarker != null && LocationMarker.MarkedPosition.X == 10986.53f && LocationMarker.MarkedPosition.Y == 7440f)
            {
                //Hard Coded in the Xenoid return room.

                SignsOfLife.Maps.Chunk[,] chunks = SpaceGame._map._chunks;
                // GetUpperBound returns the last index, so the loops use <= to cover every chunk
                // in both dimensions.
                int rows = chunks.GetUpperBound(0);
                int columns = chunks.GetUpperBound(1);
                for (int i = chunks.GetLowerBound(0); i <= rows; i++)
                {
                    for (int j = chunks.GetLowerBound(1); j <= columns; j++)
                    {
                        SignsOfLife.Maps.Chunk chunk = chunks[i, j];
                        foreach (Prefabs.StaticPrefabs.StaticPrefab prefab in chunk.StaticPrefabs)
                        {
                            if (prefab.StaticPrefabType == Prefabs.StaticPrefabs.StaticPrefabType.XENOID_WAYPOINT_ROOM_PEDESTAL_EXIT)
                            {
                                LocationMarker.MarkHack(SpaceGame._map, prefab.GlobalCenter + new Vector2(-19, -73));
                                // The break leaves only this chunk's prefab loop; the scan goes on
                                // through the remaining chunks, so the last match in scan order
                                // sets the mark.
                                break;
                            }
                        }
                    }
                }
            }

            // Mark stays usable while the debug view is open, even when AllowMark is false.
            if (this.AllowMark || GameInput.DebugOpen)
            {
                _markButton.Active = true;
            }
            else
            {
                _markButton.Active = false;
            }

            // Button hit tests work in panel-local coordinates, so the panel position is
            // subtracted from the screen mouse position.
            float localMouseX = GameInput._currentMouseState.X - this.X;
            float localMouseY = GameInput._currentMouseState.Y - this.Y;

            _markButton.Update(gameTime, localMouseX, localMouseY);
            _recallButton.Update(gameTime, localMouseX, localMouseY);
            _gateButton.Update(gameTime, localMouseX, localMouseY);

            // While a button is hovered, the HUD energy preview pulses for 1000 and shows that
            // action's cost. The checks run mark, gate, recall, so if more than one reported
            // hovering, recall's 2 would be the value left.
            if (this.IsStand)
            {
                NewHUD.OverrideAlienEnergyRequiredThisFrame = 0;
            }
            else
            {
                if (_markButton._hovering || _recallButton._hovering || _gateButton._hovering)
                {
                    NewHUD.PulsingEnergyTimeMS = 1000;
                    if (_markButton._hovering)
                    {
                        NewHUD.OverrideAlienEnergyRequiredThisFrame = 3;
                    }
                    if (_gateButton._hovering)
                    {
                        NewHUD.OverrideAlienEnergyRequiredThisFrame = 4;
                    }
                    if (_recallButton._hovering)
                    {
                        NewHUD.OverrideAlienEnergyRequiredThisFrame = 2;
                    }
                }
            }

            // Elapsed seconds this frame; at 60 frames per second it is about 0.0167.
            float percentDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0);
            // Gate charges only while held and active with a mark present; dividing by 5 makes an
            // empty ring take 5 seconds to fill, about 0.0033 per frame at 60 fps.
            if (_gateButton._buttonDepressed && _gateButton.Active && LocationMarker != null && LocationMarker.Marked)
            {
                {
                    if (SpaceGame._playerEntity.AlienEnergy >= GATE_COST || IsStand)
                    {
                        // Channel is called on every frame of charging, not once.
                        SpaceGame._playerEntity.Channel();
                        float val = _circlePercents[0];
                        val += percentDelta / 5f;
                        // Once full, the ring stays at 1 and raises the glow flag again on each
                        // held frame, which keeps the glow at full alpha until the button is let
                        // go.
                        if (val >= 1)
                        {
                            _gateButtonBlowout = true;
                            val = 1;
                        }
                        _circlePercents[0] = val;
                    }
                    else
                    {
                        // Without enough energy, a held ring drains like a released one at 1 per
                        // second, so a full ring empties in 1 second.
                        float val = _circlePercents[0];
                        val = val - percentDelta;
                        if (val < 0)
                        {
                            val = 0;
                        }
                        _circlePercents[0] = val;
                    }
                }
            }
            else
            {
                float val = _circlePercents[0];
                val = val - percentDelta;
                if (val < 0)
                {
                    val = 0;
                }
                _circlePercents[0] = val;
            }

            // Unlike gate and recall, mark needs no existing mark, and its ring fills in 4
            // seconds.
            if (_markButton._buttonDepressed && _markButton.Active)
            {
                if (SpaceGame._playerEntity.AlienEnergy >= MARK_COST || IsStand)
                {
                    SpaceGame._playerEntity.Channel();

                    float val = _circlePercents[1];
                    val += percentDelta / 4f;
                    if (val >= 1)
                    {
                        _markButtonBlowout = true;
                        val = 1;
                    }
                    _circlePercents[1] = val;
                }
                else
                {
                    float val = _circlePercents[1];
                    val = val - percentDelta;
                    if (val < 0)
                    {
                        val = 0;
                    }
                    _circlePercents[1] = val;
                }
            }
            else
            {
                float val = _circlePercents[1];
                val = val - percentDelta;
                if (val < 0)
                {
                    val = 0;
                }
                _circlePercents[1] = val;
            }

            // Recall fills in 3 seconds, the fastest of the three.
            if (_recallButton._buttonDepressed && _recallButton.Active && LocationMarker != null && LocationMarker.Marked)
            {
                {
                    if (SpaceGame._playerEntity.AlienEnergy >= RECALL_COST || IsStand)
                    {
                        SpaceGame._playerEntity.Channel();

                        float val2 = _circlePercents[2];
                        val2 += percentDelta / 3f;
                        if (val2 >= 1)
                        {
                            _recallButtonBlowout = true;
                            val2 = 1;
                        }
                        _circlePercents[2] = val2;
                    }
                    else
                    {
                        float val2 = _circlePercents[2];
                        val2 = val2 - percentDelta;
                        if (val2 < 0)
                        {
                            val2 = 0;
                        }
                        _circlePercents[2] = val2;
                    }
                }
            }
            else
            {
                float val2 = _circlePercents[2];
                val2 = val2 - percentDelta;
                if (val2 < 0)
                {
                    val2 = 0;
                }
                _circlePercents[2] = val2;
            }

            // Counts down the recall delay set by RecallButtonPressed, channelling on each frame.
            // ElapsedGameTime.Milliseconds is the integer millisecond part, so with 16 ms frames a
            // delay of 2000 lasts 125 frames.
            if (_teleportDelay > 0)
            {
                SpaceGame._playerEntity.Channel();
                _teleportDelay -= gameTime.ElapsedGameTime.Milliseconds;
                if (_teleportDelay <= 0)
                {
                    // Fires on the frame the count reaches zero or below; after that
                    // _teleportDelay is no longer above 0, so it does not repeat.
                    AttemptTeleport();
                }
            }

            // Glow alpha rises and falls at 2 per second, so a fade in or out takes 0.5 seconds.
            // Reaching 1 clears the flag, and the alpha then falls unless a held full ring raises
            // the flag again.
            if (_gateButtonBlowout)
            {
                _gateButtonBlowoutAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 2;
                if (_gateButtonBlowoutAlpha >= 1)
                {
                    _gateButtonBlowoutAlpha = 1;
                    _gateButtonBlowout = false;
                }
            }
            else
            {
                _gateButtonBlowoutAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 2;
                if (_gateButtonBlowoutAlpha < 0)
                {
                    _gateButtonBlowoutAlpha = 0;
                }
            }

            if (_markButtonBlowout)
            {
                _markButtonBlowoutAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 2;
                if (_markButtonBlowoutAlpha >= 1)
                {
                    _markButtonBlowoutAlpha = 1;
                    _markButtonBlowout = false;
                }
            }
            else
            {
                _markButtonBlowoutAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 2;
                if (_markButtonBlowoutAlpha < 0)
                {
                    _markButtonBlowoutAlpha = 0;
                }
            }

            if (_recallButtonBlowout)
            {
                _recallButtonBlowoutAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 2;
                if (_recallButtonBlowoutAlpha >= 1)
                {
                    _recallButtonBlowoutAlpha = 1;
                    _recallButtonBlowout = false;
                }
            }
            else
            {
                _recallButtonBlowoutAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 2;
                if (_recallButtonBlowoutAlpha < 0)
                {
                    _recallButtonBlowoutAlpha = 0;
                }
            }
        }

        /// <summary>
        /// The host moves the player on its own map and tells the peers; a client only sends a
        /// teleport request carrying the marked position.
        /// </summary>
        private void AttemptTeleport()
        {
            if (NetworkUtils.IsHost)
            {
                SpaceGame._playerEntity.Map.Teleport(SpaceGame._playerEntity, LocationMarker.MarkedPosition);
                SteamNetworkServer.SendPlayerTeleportToPeers(SpaceGame._playerEntity, LocationMarker.MarkedPosition);
            }
            else
            {
                SteamNetworkClient.SendPlayerRequestTeleport(SpaceGame._playerEntity, LocationMarker.MarkedPosition);
            }
        }

        /// <summary>
        /// Draws in up to three batches: the screenshot and overlay when a mark exists, then the
        /// buttons, then an additive ring pass only when some ring or glow is above 0.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            base.Draw(spriteBatch, item, selected);

            if (LocationMarker != null && LocationMarker.Marked)
            {
                // Point sampling keeps the screenshot's pixels sharp.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);
                // The screenshot is rotated 270 degrees and flipped vertically about its own
                // center, which is placed half its size past panel offset (34, 16).
                spriteBatch.Draw(LocationMarker._screenshotTexture, new Vector2(_x + 34 + LocationMarker._screenshotTexture.Width / 2, _y + 16 + LocationMarker._screenshotTexture.Height / 2), LocationMarker._screenshotTexture.Bounds, Color.White, 270 * (float)Math.PI / 180f, new Vector2(LocationMarker._screenshotTexture.Width / 2, LocationMarker._screenshotTexture.Height / 2), Vector2.One, SpriteEffects.FlipVertically, 0);
                // Drawn second so the overlay sits above the screenshot.
                spriteBatch.Draw(_compiledGUMPTexture, new Vector2(_x, _y), _overlayBounds, Color.White);
                spriteBatch.End();
            }

            spriteBatch.Begin();
            _markButton.Draw(spriteBatch, X, Y);
            _recallButton.Draw(spriteBatch, X, Y);
            _gateButton.Draw(spriteBatch, X, Y);
            // Full-screen rectangle that each ring's scissor box is intersected with, so the
            // scissor never extends past the screen.
            Rectangle screenRect = new Rectangle(0, 0, SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT);
            spriteBatch.End();

            // The additive batch is skipped when no ring has fill and no glow is showing.
            bool drawAdditive = false;
            foreach (float val in _circlePercents)
            {
                if (val > 0)
                {
                    drawAdditive = true;
                    break;
                }
            }
            if (_gateButtonBlowoutAlpha > 0 || _markButtonBlowoutAlpha > 0 || _recallButtonBlowoutAlpha > 0)
            {
                drawAdditive = true;
            }
            if (drawAdditive)
            {
                // Immediate sort mode sends each draw out at once, so the scissor rectangle set
                // just before a draw applies to that draw alone.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, null, null, Graphics._scissorRasterizerState, null, Matrix.Identity);
                int count = _circleCenters.Count;
                for (int i = 0; i < count; i++)
                {
                    Vector2 center = _circleCenters[i];
                    float percent = _circlePercents[i];
                    float blowoutPercent = 0;
                    switch (i)
                    {
                        case 0: blowoutPercent = _gateButtonBlowoutAlpha; break;
                        case 1: blowoutPercent = _markButtonBlowoutAlpha; break;
                        case 2: blowoutPercent = _recallButtonBlowoutAlpha; break;
                    }
                    // Below half, a single half-disc rotates about the ring center and shows only
                    // where it overlaps the box right of center. Its origin is the sprite's left
                    // middle, so angle 0 would put it right of center. At percent 0 the angle is
                    // π, the half-disc lies entirely left and is clipped away; at 0.25 it is 1.5π
                    // and half overlaps the box; at 0.5 it would reach 2π and fill the right side.
                    if (percent < 0.5f)
                    {
                        // Draw any pixels that fit in the scissor rect to the right of the circle center
                        Rectangle useRect = new Rectangle((int)(X + center.X), (int)(Y + center.Y - _halfAdditiveCircleBounds.Height / 2), _halfAdditiveCircleBounds.Width, _halfAdditiveCircleBounds.Height);
                        Rectangle scissorIntersection = Rectangle.Intersect(screenRect, useRect);
                        // Intersect gives an empty rectangle when the box is fully off screen, and
                        // the draw is skipped then.
                        if (scissorIntersection.Width > 0 || scissorIntersection.Height > 0)
                        {
                            // The previous scissor rectangle is restored after the draw, so later
                            // draws are not clipped to this ring.
                            Rectangle lastRectUsed = spriteBatch.GraphicsDevice.ScissorRectangle;
                            spriteBatch.GraphicsDevice.ScissorRectangle = scissorIntersection;
                            //Rotate half circle by Pi plus percent of a full turn
                            float adjustedAngle = 3.141592f + 2 * 3.141592f * percent;
                            spriteBatch.Draw(_compiledGUMPTexture, new Vector2((int)(X + center.X), (int)(Y + center.Y)), _halfAdditiveCircleBounds, Color.White, adjustedAngle, new Vector2(0, _halfAdditiveCircleBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
                            spriteBatch.GraphicsDevice.ScissorRectangle = lastRectUsed;
                        }
                    }
                    else
                    {
                        //0.5~1.0, 
                        // Draw any pixels that fit in the scissor rect to the left of the circle center
                        Rectangle useRect = new Rectangle((int)(X + center.X - _halfAdditiveCircleBounds.Width), (int)(Y + center.Y - _halfAdditiveCircleBounds.Height / 2), _halfAdditiveCircleBounds.Width, _halfAdditiveCircleBounds.Height);
                        Rectangle scissorIntersection = Rectangle.Intersect(screenRect, useRect);
                        if (scissorIntersection.Width > 0 || scissorIntersection.Height > 0)
                        {
                            Rectangle lastRectUsed = spriteBatch.GraphicsDevice.ScissorRectangle;
                            spriteBatch.GraphicsDevice.ScissorRectangle = scissorIntersection;
                            //Set angle to Normalized(percent=0.5f~1f) * Pi * percent
                            float adjustedAngle = ((percent - 0.5f) / 0.5f) * ((float)Math.PI * percent);
                            spriteBatch.Draw(_compiledGUMPTexture, new Vector2((int)(X + center.X), (int)(Y + center.Y)), _halfAdditiveCircleBounds, Color.White, adjustedAngle, new Vector2(0, _halfAdditiveCircleBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
                            spriteBatch.GraphicsDevice.ScissorRectangle = lastRectUsed;
                            // Drawn after the scissor is restored, so the right half shows whole
                            // whenever percent is at least 0.5.
                            spriteBatch.Draw(_compiledGUMPTexture, new Vector2((int)(X + center.X), (int)(Y + center.Y)), _halfAdditiveCircleBounds, Color.White, 0, new Vector2(0, _halfAdditiveCircleBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
                        }
                    }
                    // Full ring sprite centered on the ring and tinted by the glow alpha; under
                    // additive blending, an alpha near 0 adds almost nothing.
                    if (blowoutPercent > 0)
                    {
                        spriteBatch.Draw(_compiledGUMPTexture, new Vector2((int)(X + center.X), (int)(Y + center.Y)), _additiveCircleBounds, Color.White * blowoutPercent, 0, new Vector2(_additiveCircleBounds.Width / 2, _additiveCircleBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
                    }
                }
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Cancels a pending recall teleport and empties all three rings; the glow alphas and flags
        /// are left for Update to fade.
        /// </summary>
        public void ClearData()
        {
            _teleportDelay = 0;
            _circlePercents[0] = 0;
            _circlePercents[1] = 0;
            _circlePercents[2] = 0;
        }

        /// <summary>
        /// Each mouse event is forwarded to all three buttons in panel-local coordinates.
        /// </summary>
        public override void MousePressed(float localMouseX, float localMouseY)
        {
            base.MousePressed(localMouseX, localMouseY);

            _markButton.MouseDown(localMouseX, localMouseY);
            _recallButton.MouseDown(localMouseX, localMouseY);
            _gateButton.MouseDown(localMouseX, localMouseY);
        }

        public override void MouseUp(float localMouseX, float localMouseY)
        {
            base.MouseUp(localMouseX, localMouseY);

            _markButton.MouseUp(localMouseX, localMouseY);
            _recallButton.MouseUp(localMouseX, localMouseY);
            _gateButton.MouseUp(localMouseX, localMouseY);
        }

        public override void MouseMove(float localMouseX, float localMouseY)
        {
            base.MouseMove(localMouseX, localMouseY);

            _markButton.MouseMove(localMouseX, localMouseY);
            _recallButton.MouseMove(localMouseX, localMouseY);
            _gateButton.MouseMove(localMouseX, localMouseY);
        }

        /// <summary>
        /// Acts only once the mark ring is full. Energy was checked only while charging, so the
        /// deduction is clamped at 0 here; then LocationMarker.Mark is given the player entity.
        /// </summary>
        protected void MarkButtonPressed(object sender, EventArgs e)
        {
            if (_circlePercents[1] >= 1)
            {
                if (!IsStand)
                {
                    SpaceGame._playerEntity.AlienEnergy -= MARK_COST;
                    if (SpaceGame._playerEntity.AlienEnergy < 0)
                    {
                        SpaceGame._playerEntity.AlienEnergy = 0;
                    }
                }
                LocationMarker.Mark(SpaceGame._playerEntity);
            }
        }

        /// <summary>
        /// Recall also needs the player on the ground and on the map whose GUID the marker holds.
        /// It starts the 2000 ms countdown that Update turns into the teleport. It places an entry
        /// structure at the marked position plus half the player's size and 32 on Y, and an exit at
        /// the player's center plus 32 on Y. Both get 5000 as their duration argument and are sent
        /// to the network.
        /// </summary>
        protected void RecallButtonPressed(object sender, EventArgs e)
        {
            if (_circlePercents[2] >= 1 && SpaceGame._playerEntity.IsOnGround() && SpaceGame._playerEntity._map.MapGuid == LocationMarker.MapGUID)
            {
                if (!IsStand)
                {
                    SpaceGame._playerEntity.AlienEnergy -= RECALL_COST;
                    if (SpaceGame._playerEntity.AlienEnergy < 0)
                    {
                        SpaceGame._playerEntity.AlienEnergy = 0;
                    }
                }
                _teleportDelay = 2000;
                Entities.MagicStructures.MS_RecallEntry entry = new Entities.MagicStructures.MS_RecallEntry(SpaceGame._playerEntity._map, this.LocationMarker.MarkedPosition + new Vector2(SpaceGame._playerEntity.Width / 2, SpaceGame._playerEntity.Height / 2 + 32), 5000);
                SpaceGame._playerEntity._map.AddMagicStructure(entry);

                Entities.MagicStructures.MS_RecallExit exit = new Entities.MagicStructures.MS_RecallExit(SpaceGame._playerEntity._map, SpaceGame._playerEntity.CurGlobalCenter + new Vector2(0, 32), 5000);
                SpaceGame._playerEntity._map.AddMagicStructure(exit);

                SteamNetworkClient.SendPlayerCreateMagicStructure(SpaceGame._playerEntity, entry);
                SteamNetworkClient.SendPlayerCreateMagicStructure(SpaceGame._playerEntity, exit);
            }
        }

        /// <summary>
        /// Same conditions as recall. It builds two gates, each naming the other's center as its
        /// destination: one at the player, one at the marked position shifted by half the player's
        /// size. Both take 15000 as their duration argument and are sent to the network; no
        /// teleport delay is set here.
        /// </summary>
        protected void GateButtonPressed(object sender, EventArgs e)
        {
            if (_circlePercents[0] >= 1 && SpaceGame._playerEntity.IsOnGround() && SpaceGame._playerEntity._map.MapGuid == LocationMarker.MapGUID)
            {
                if (!IsStand)
                {
                    SpaceGame._playerEntity.AlienEnergy -= GATE_COST;
                    if (SpaceGame._playerEntity.AlienEnergy < 0)
                    {
                        SpaceGame._playerEntity.AlienEnergy = 0;
                    }
                }
                Entities.MagicStructures.MS_Gate gateStart = new Entities.MagicStructures.MS_Gate(SpaceGame._playerEntity._map, SpaceGame._playerEntity.CurGlobalCenter, 15000 , true);
                gateStart.DestinationPositionCenter = LocationMarker.MarkedPosition + new Vector2(SpaceGame._playerEntity.Width / 2, SpaceGame._playerEntity.Height / 2);
                SpaceGame._playerEntity._map.AddMagicStructure(gateStart);

                Entities.MagicStructures.MS_Gate gateEnd = new Entities.MagicStructures.MS_Gate(SpaceGame._playerEntity._map, LocationMarker.MarkedPosition + new Vector2(SpaceGame._playerEntity.Width / 2, SpaceGame._playerEntity.Height / 2), 15000, true);
                gateEnd.DestinationPositionCenter = SpaceGame._playerEntity.CurGlobalCenter;
                SpaceGame._playerEntity._map.AddMagicStructure(gateEnd);

                SteamNetworkClient.SendPlayerCreateMagicStructure(SpaceGame._playerEntity, gateStart);
                SteamNetworkClient.SendPlayerCreateMagicStructure(SpaceGame._playerEntity, gateEnd);
            }
        }

        /// <summary>
        /// A button counts as hit only when its own region contains the point and the point also
        /// passes GeomUtils.isWithin with 20 around that button's ring center: mark uses ring 1,
        /// recall ring 2, gate ring 0.
        /// </summary>
        public override bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            if (base.IsButtonAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            if (_markButton.IsAtPoint(localMouseX, localMouseY) && GeomUtils.isWithin(localMouseX, localMouseY, _circleCenters[1].X, _circleCenters[1].Y, 20))
            {
                return true;
            }
            if (_recallButton.IsAtPoint(localMouseX, localMouseY) && GeomUtils.isWithin(localMouseX, localMouseY, _circleCenters[2].X, _circleCenters[2].Y, 20))
            {
                return true;
            }
            if (_gateButton.IsAtPoint(localMouseX, localMouseY) && GeomUtils.isWithin(localMouseX, localMouseY, _circleCenters[0].X, _circleCenters[0].Y, 20))
            {
                return true;
            }
            return false;
        }
    }
}
