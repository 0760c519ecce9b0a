/*
 * Campfire gump built on the refining gump. It lays out the material, firestarter, fuel and result
 * slots, and swaps a light button and a put-out button at one spot depending on whether fuel is
 * burning. Pressing light checks for a firestarter and fuel, runs the inherited button actions,
 * notifies the remote server when connected, and sets the linked SP_Campfire to lit. Putting the
 * fire out sets the prefab to unlit, and exhaustion sets it to expired. Update cycles a six-frame
 * flame while burning. Draw adds a log gauge over the base gump, with the unburnt log clipped to
 * the fuel left and a flame or put-out mark that sinks as fuel runs down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Network;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.States;
using SignsOfLife.UI.Menus;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;

namespace SignsOfLife.UI.Gumps
{
    class GUMP_Campfire : GUMP_Refining
    {
        private static string _campfireSpriteSheetPath = "SpriteSheets/Gumps/gump_campfireCompiled";
        private static string _campfireSpriteSheetMapPath = "SpriteSheets/Gumps/gump_campfireDict";

        private SubContainer _additiveSC;

        private Rectangle _woodBounds;
        private Rectangle _burnedWoodBounds;
        private Rectangle _fireAnimBounds;
        private Rectangle _dividingLineBounds;

        protected GraphicalButton _dowseButton;

        private Color _textColor = new Color(255, 102, 0);

        /// <summary>
        /// Milliseconds per flame frame; six frames make a loop of about 450 ms.
        /// </summary>
        private double _maxTimeToNextBurnFrame = 75;
        private double _curTimeToNextBurnFrame;
        private int _curBurnFrame;

        /// <summary>
        /// Flame center at full fuel (start) and at empty fuel (end), relative to the gump; Draw
        /// moves between the two as fuel is used.
        /// </summary>
        private Vector2 _fireStartPositionCenterOffset = new Vector2(42, 118);
        private Vector2 _fireEndPositionCenterOffset = new Vector2(54, 180);

        /// <summary>
        /// Prefab whose state this gump sets when the fire is lit, put out or exhausted.
        /// </summary>
        public StaticPrefab _staticPrefab;

        public GUMP_Campfire(StaticPrefab staticPrefab)
           : base("Sprites/Gumps/gump_campfire")
        {
            _staticPrefab = staticPrefab;

            _curTimeToNextBurnFrame = _maxTimeToNextBurnFrame;

            _primaryMaterialSC = new SubContainer(new Rectangle(82, 25, 54, 45));
            _firestarterSC = new SubContainer(new Rectangle(225, 51, 54, 45));
            // Holds one item, and only the FIRESTARTER type; RefineButtonPressed checks the first
            // item's type again.
            _firestarterSC.SingleItem = true;
            _firestarterSC.CurRestrictionType = SubContainer.RestrictionType.ITEMTYPES;
            _firestarterSC.ValidItemTypes = new List<InventoryItemType>() { InventoryItemType.FIRESTARTER };

            _fuelSC = new SubContainer(new Rectangle(226, 117, 54, 45));
            _fuelSC.CurRestrictionType = SubContainer.RestrictionType.FUEL;
            _resultSC = new SubContainer(new Rectangle(118, 217, 79, 41));

            _itemSubContainers.Add(_primaryMaterialSC);
            _itemSubContainers.Add(_firestarterSC);
            _itemSubContainers.Add(_fuelSC);
            _itemSubContainers.Add(_resultSC);

            _tooltipRegions.Add(new TooltipRegion(_primaryMaterialSC.Bounds, TooltipRegionType.INPUT_ITEMS));
            _tooltipRegions.Add(new TooltipRegion(_fuelSC.Bounds, TooltipRegionType.INPUT_FUEL));
            _tooltipRegions.Add(new TooltipRegion(_resultSC.Bounds, TooltipRegionType.OUTPUT_ITEMS));
            _tooltipRegions.Add(new TooltipRegion(_firestarterSC.Bounds, TooltipRegionType.INPUT_FIRESTARTER));

            _hasAdditiveSlot = false;

            _spritesTexture = ContentHandler.GetTexture(_campfireSpriteSheetPath);

            // Light and put-out buttons share position 121,116. UpdateGUMPButtons and
            // DrawGUMPButtons pick one by _burningFuel, so only one is active at a time.
            _refineButton = new GraphicalButton(new Vector2(121, 116), _campfireSpriteSheetPath, _campfireSpriteSheetMapPath, "light_up_inactive", "light_down_inactive", "light_up", "light_down");
            _refineButton.Pressed += RefineButtonPressed;

            _dowseButton = new GraphicalButton(new Vector2(121, 116), _campfireSpriteSheetPath, _campfireSpriteSheetMapPath, "putOut_up", "putOut_down", "putOut_up", "putOut_down");
            _dowseButton.Pressed += DowseButtonPressed;

            // Regions in the compiled sheet: the whole log, the burnt log, the six-frame flame
            // strip and the put-out overlay.
            _woodBounds = ContentHandler.GetCompiledRectangle(_campfireSpriteSheetMapPath, "gump_campfire_fuelLogBase");
            _burnedWoodBounds = ContentHandler.GetCompiledRectangle(_campfireSpriteSheetMapPath, "gump_campfire_fuelLogBurnt");
            _fireAnimBounds = ContentHandler.GetCompiledRectangle(_campfireSpriteSheetMapPath, "gump_campfire_fuelBurnAnim");
            _dividingLineBounds = ContentHandler.GetCompiledRectangle(_campfireSpriteSheetMapPath, "gump_campfire_putOutLogOverlay");

            _minimizeButton = new GraphicalButton(new Vector2(259, 1), _campfireSpriteSheetPath, _campfireSpriteSheetMapPath, "button_min_simple_orange", "button_min_simple_orange_press", "button_min_simple_orange_hover", "button_min_simple_orange", "button_min_simple_orange_press", "button_min_simple_orange_hover", UIELEMENT_SCALE_VECTOR);
            _minimizeButton.Pressed += MinimizeButtonPressed;

            // Close tooltip covers the minimize button's own bounds.
            _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));
        }

        protected override void Exausted()
        {
            // The base handling runs first. The prefab changes only when it is an SP_Campfire not
            // already expired; the light and put-out handlers likewise call SetState only on a
            // real change.
            base.Exausted();

            SP_Campfire campfirePrefab = _staticPrefab as SP_Campfire;
            if (campfirePrefab != null)
            {
                if (campfirePrefab.State != "expired")
                {
                    campfirePrefab.SetState("expired", true);
                }
            }
        }

        protected override void RefineButtonPressed(object sender, EventArgs e) //LIGHT UP THE FIRE
        {
            // The Count test guards the index into Contents.
            if (_firestarterSC.Contents.Count > 0 && _firestarterSC.Contents[0].NewInventoryItemType == InventoryItemType.FIRESTARTER) //if a firestarter is in the utilties slot
            {
                // Lighting works while fuel from an earlier load remains, or when the fuel slot
                // holds valid fuel.
                if (_fuelRemaining > 0 || IsFuelValid())
                {
                    TakeButtonActions(true);

                    // The press is sent to the server only when connected to a remote one; the
                    // local state changes either way.
                    if (NetworkUtils.IsConnectedToRemoteServer)
                    {
                        SteamNetworkClient.SendPlayerPressedGUMPButton(SpaceGame._playerEntity, this, true);
                    }

                    SP_Campfire campfirePrefab = _staticPrefab as SP_Campfire;
                    if (campfirePrefab.State != "lit")
                    {
                        campfirePrefab.SetState("lit", true);
                    }
                }
                else
                {
                    GameState gameState = (SpaceGame.GetState() as GameState);
                    gameState.AddPromptMenu(new PromptMenu("You will need some kind of fuel to use this."));
                }
            }
            else
            {
                GameState gameState = (SpaceGame.GetState() as GameState);
                gameState.AddPromptMenu(new PromptMenu("You will need to put a firestarter in the utility slot in order to use this."));
            }
        }

        protected override void DowseButtonPressed(object sender, EventArgs e)
        {
            // The inherited put-out handling runs before the prefab is set to unlit.
            base.DowseButtonPressed(sender, e);

            SP_Campfire campfirePrefab = _staticPrefab as SP_Campfire;
            if (campfirePrefab.State != "unlit")
            {
                campfirePrefab.SetState("unlit", true);
            }
        }

        protected override void UpdateGUMPButtons(GameTime gameTime)
        {
            // Buttons react only while this gump is in the HUD's temporary UI elements.
            if (SpaceGame._hud._tempUIElements.Contains(this))
            {
                if (_burningFuel == false)
                {
                    _refineButton.UpdateNew(gameTime, X, Y);
                }
                else
                {
                    _dowseButton.UpdateNew(gameTime, X, Y);
                }
            }
        }

        protected override void DrawGUMPButtons(SpriteBatch spriteBatch)
        {
            if (_burningFuel == false)
            {
                _refineButton.Draw(spriteBatch, X, Y);
            }
            else
            {
                _dowseButton.Draw(spriteBatch, X, Y);
            }
        }

        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);

            // While burning, the put-out button also gets an update here that doesn't depend on
            // the _tempUIElements check in UpdateGUMPButtons.
            if (_burningFuel)
            {
                _dowseButton.UpdateNew(gameTime, X, Y);
            }

            SP_Campfire campfirePrefab = _staticPrefab as SP_Campfire;
            if (_burningFuel)
            {
                // When the countdown reaches zero it resets to the full 75 ms instead of carrying
                // the remainder. At 16.7 ms per update the frame therefore advances every 5
                // updates, about 83 ms.
                _curTimeToNextBurnFrame -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_curTimeToNextBurnFrame <= 0)
                {
                    _curTimeToNextBurnFrame = _maxTimeToNextBurnFrame;

                    _curBurnFrame++;
                    // Wraps the frame index to 0 to 5, matching the six frames in the strip.
                    if (_curBurnFrame >= 6)
                    {
                        _curBurnFrame = 0;
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            base.Draw(spriteBatch, item, selected);

            // Immediate mode sends each Draw to the device at once. That way the ScissorRectangle
            // swap around the unburnt log clips only that draw.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState, null, Matrix.Identity);

            // The burnt log is drawn whole as the background, and the unburnt log is drawn over
            // it, clipped.
            spriteBatch.Draw(_spritesTexture, new Vector2(X, Y), _burnedWoodBounds, Color.White);

            int fullHeight = 73;
            // Fraction of fuel left; at 1 the whole 73 px column shows unburnt wood.
            float percent = _fuelRemaining / _curFuelMax;
            int filledHeight = (int)(fullHeight * percent);
            int emptyHeight = fullHeight - filledHeight;

            // Clips to the bottom filledHeight rows of the column starting at 111. At 0.5, filled
            // is 36 and empty is 37, so the clip starts at Y+148 and runs 36 px, and the wood
            // burns down from the top.
            Rectangle scissorRect = new Rectangle((int)X + 31, (int)Y + 111 + emptyHeight, 34, filledHeight);
            Rectangle screenRect = new Rectangle(0, 0, SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT);
            // Keeps the clip rectangle inside the screen when the gump is partly off it.
            scissorRect = Rectangle.Intersect(scissorRect, screenRect);

            Rectangle oldScissorRect = SpaceGame.GetGraphicsDevice().ScissorRectangle;
            SpaceGame.GetGraphicsDevice().ScissorRectangle = scissorRect;
            spriteBatch.Draw(_spritesTexture, new Vector2(X, Y), _woodBounds, Color.White);
            // Restores the earlier rectangle so the flame and the minimize button draw unclipped.
            SpaceGame.GetGraphicsDevice().ScissorRectangle = oldScissorRect;

            if (_burningFuel)
            {
                // Frame n sits 32n px along a horizontal strip of 32 by 32 frames.
                Rectangle _fireAnimFrameBounds = new Rectangle(_fireAnimBounds.X + _curBurnFrame * 32, _fireAnimBounds.Y, 32, 32);
                // Lerp by 1 - percent moves the flame from the start offset at full fuel toward
                // the end offset; at 0.5 it sits at (48, 149). The origin is the frame center, so
                // that point is the flame's center.
                spriteBatch.Draw(_spritesTexture, new Vector2(X, Y) + Vector2.Lerp(_fireStartPositionCenterOffset, _fireEndPositionCenterOffset, 1.0f - percent), _fireAnimFrameBounds, Color.White, 0, new Vector2(_fireAnimFrameBounds.Width / 2, _fireAnimFrameBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
            }
            else
            {
                // The put-out overlay takes the same centered position the flame would have.
                spriteBatch.Draw(_spritesTexture, new Vector2(X, Y) + Vector2.Lerp(_fireStartPositionCenterOffset, _fireEndPositionCenterOffset, 1.0f - percent), _dividingLineBounds, Color.White, 0, new Vector2(_dividingLineBounds.Width / 2, _dividingLineBounds.Height / 2), Vector2.One, SpriteEffects.None, 0);
            }

            if (_minimizeButton != null)
            {
                _minimizeButton.Draw(spriteBatch, X, Y);
            }

            spriteBatch.End();
        }
    }
}
