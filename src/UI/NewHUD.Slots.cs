/*
 * Draws and lays out the HUD's scroll slot bar, its top button holder and its quick slots, finds
 * which of these controls lies under a screen point, and routes presses to windows, toggles and
 * held items. The layout methods write shared static positions that the draw and hit-test methods
 * read, so layout has to run after buttons or slots are added and before they are drawn or
 * clicked. ScrollSlotState picks whether the automatic or the manual slot list is drawn,
 * hit-tested and selected from. CalculateSlots rebuilds the automatic slots from the inventory and
 * derived weapons. Quick slot press and release share _activeQuickSlotItems and each slot's press
 * time.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.UI.Containers;
using SignsOfLife.Audio;
using SignsOfLife.Network;
using SignsOfLife.Entities.HeldItems;

namespace SignsOfLife.UI
{
    partial class NewHUD
    {
        /// <summary>
        /// Draws the slot holder in three pieces, then the scroll slots of the current
        /// ScrollSlotState, then the light, scan and AGIS toggles when the player has a wrist
        /// laser, and last the info button. Each button draws a base sprite and then its hover and
        /// press sprites tinted by their alpha, so those overlays fade in over the base; an alpha
        /// of zero skips that draw.
        /// </summary>
        public static void DrawSlots(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(_texture, _slotHolderLeftStart, _slotHolderLeftBounds, Color.White);
            // The middle piece is scaled horizontally by _slotHolderMiddleWidth and kept at scale
            // 1 vertically, so it stretches to whatever width CalculateScrollSlotPositions last
            // set.
            spriteBatch.Draw(_texture, _slotHolderMiddleStart, _slotHolderMiddleBounds, Color.White, 0, Vector2.Zero, new Vector2(_slotHolderMiddleWidth, 1), SpriteEffects.None, 0);
            spriteBatch.Draw(_texture, _slotHolderRightStart, _slotHolderRightBounds, Color.White);
            //Draw each scroll slot.
            if (ScrollSlotState == ScrollSlotState.AUTOMATIC)
            {
                // Every slot's Draw is given _selectedSlot, whichever list is being drawn.
                foreach (NewScrollSlot scrollSlot in _newScrollSlots)
                {
                    scrollSlot.Draw(spriteBatch, _texture, _selectedSlot);
                }
            }
            else
            {
                foreach (NewScrollSlot scrollSlot in _manualScrollSlots)
                {
                    scrollSlot.Draw(spriteBatch, _texture, _selectedSlot);
                }
            }

            // The three toggle buttons are drawn only when a wrist laser exists; the info button
            // further down is drawn in every case.
            if (SpaceGame._playerEntity._wristLaser != null)
            {
                // In the on state the sprite comes from _lightToggleButtonOn but is placed from
                // _lightToggleButton's position, shifted 4 pixels up and left; the off base sprite
                // sits at the plain position, while its overlays still use the shifted one.
                if (SpaceGame._playerEntity._lightToggledOn)
                {
                    spriteBatch.Draw(_texture, new Vector2(_lightToggleButton.Position.X - 4, _lightToggleButton.Position.Y - 4), _lightToggleButtonOn.SpriteBounds, Color.White);
                    if (_lightToggleButton._hoverAlpha > 0.0f)
                    {
                        spriteBatch.Draw(_texture, new Vector2(_lightToggleButton.Position.X - 4, _lightToggleButton.Position.Y - 4), _lightToggleButtonOn._hoverBounds, Color.White * _lightToggleButton._hoverAlpha);
                    }

                    if (_lightToggleButton._activeAlpha > 0.0f)
                    {
                        spriteBatch.Draw(_texture, new Vector2(_lightToggleButton.Position.X - 4, _lightToggleButton.Position.Y - 4), _lightToggleButtonOn._pressBounds, Color.White * _lightToggleButton._activeAlpha);
                    }
                }
                else
                {
                    spriteBatch.Draw(_texture, _lightToggleButton.Position, _lightToggleButton.SpriteBounds, Color.White);
                    if (_lightToggleButton._hoverAlpha > 0.0f)
                    {
                        spriteBatch.Draw(_texture, new Vector2(_lightToggleButton.Position.X - 4, _lightToggleButton.Position.Y - 4), _lightToggleButton._hoverBounds, Color.White * _lightToggleButton._hoverAlpha);
                    }

                    if (_lightToggleButton._activeAlpha > 0.0f)
                    {
                        spriteBatch.Draw(_texture, new Vector2(_lightToggleButton.Position.X - 4, _lightToggleButton.Position.Y - 4), _lightToggleButton._pressBounds, Color.White * _lightToggleButton._activeAlpha);
                    }
                }
                // The scan toggle's on state follows whether the HUD minimap is open, not a flag
                // on the player.
                if (SpaceGame._hud.IsMinimapOpen())
                {
                    spriteBatch.Draw(_texture, new Vector2(_scanToggleButton.Position.X - 4, _scanToggleButton.Position.Y - 4), _scanToggleButtonOn.SpriteBounds, Color.White);
                    if (_scanToggleButtonOn._hoverAlpha > 0.0f)
                    {
                        spriteBatch.Draw(_texture, new Vector2(_scanToggleButton.Position.X - 4, _scanToggleButton.Position.Y - 4), _scanToggleButtonOn._hoverBounds, Color.White * _scanToggleButton._hoverAlpha);
                    }

                    if (_scanToggleButtonOn._activeAlpha > 0.0f)
                    {
                        spriteBatch.Draw(_texture, new Vector2(_scanToggleButton.Position.X - 4, _scanToggleButton.Position.Y - 4), _scanToggleButtonOn._pressBounds, Color.White * _scanToggleButtonOn._activeAlpha);
                    }
                }
                else
                {
                    spriteBatch.Draw(_texture, _scanToggleButton.Position, _scanToggleButton.SpriteBounds, Color.White);
                    if (_scanToggleButton._hoverAlpha > 0.0f)
                    {
                        spriteBatch.Draw(_texture, new Vector2(_scanToggleButton.Position.X - 4, _scanToggleButton.Position.Y - 4), _scanToggleButton._hoverBounds, Color.White * _scanToggleButton._hoverAlpha);
                    }

                    if (_scanToggleButton._activeAlpha > 0.0f)
                    {
                        spriteBatch.Draw(_texture, new Vector2(_scanToggleButton.Position.X - 4, _scanToggleButton.Position.Y - 4), _scanToggleButton._pressBounds, Color.White * _scanToggleButton._activeAlpha);
                    }
                }

                // The AGIS toggle's on state follows whether the player's AI entity is active.
                if (SpaceGame._playerEntity.AIEntity.IsActive)
                {
                    spriteBatch.Draw(_texture, new Vector2(_AGISToggleButton.Position.X - 4, _AGISToggleButton.Position.Y - 4), _AGISToggleButtonOn.SpriteBounds, Color.White);
                    if (_AGISToggleButton._hoverAlpha > 0.0f)
                    {
                        spriteBatch.Draw(_texture, new Vector2(_AGISToggleButton.Position.X - 4, _AGISToggleButton.Position.Y - 4), _AGISToggleButtonOn._hoverBounds, Color.White * _AGISToggleButton._hoverAlpha);
                    }

                    if (_AGISToggleButton._activeAlpha > 0.0f)
                    {
                        spriteBatch.Draw(_texture, new Vector2(_AGISToggleButton.Position.X - 4, _AGISToggleButton.Position.Y - 4), _AGISToggleButtonOn._pressBounds, Color.White * _AGISToggleButton._activeAlpha);
                    }
                }
                else
                {
                    spriteBatch.Draw(_texture, _AGISToggleButton.Position, _AGISToggleButton.SpriteBounds, Color.White);
                    if (_AGISToggleButton._hoverAlpha > 0.0f)
                    {
                        spriteBatch.Draw(_texture, new Vector2(_AGISToggleButton.Position.X - 4, _AGISToggleButton.Position.Y - 4), _AGISToggleButton._hoverBounds, Color.White * _AGISToggleButton._hoverAlpha);
                    }

                    if (_AGISToggleButton._activeAlpha > 0.0f)
                    {
                        spriteBatch.Draw(_texture, new Vector2(_AGISToggleButton.Position.X - 4, _AGISToggleButton.Position.Y - 4), _AGISToggleButton._pressBounds, Color.White * _AGISToggleButton._activeAlpha);
                    }

                }
                // The face icon is drawn in both states, 5 pixels in from the button's position,
                // on top of the button sprites drawn above.
                spriteBatch.Draw(_texture, new Vector2(_AGISToggleButton.Position.X + 5, _AGISToggleButton.Y + 5), _agisFaceBounds, Color.White);
            }

            //DrawInfoButton
            spriteBatch.Draw(_texture, new Vector2(_infoButton.Position.X, _infoButton.Position.Y), _infoButton.SpriteBounds, Color.White);
            // Unlike the toggles, the info button's overlays are drawn at its plain position with
            // no 4-pixel shift.
            if (_infoButton._hoverAlpha > 0.0f)
            {
                spriteBatch.Draw(_texture, new Vector2(_infoButton.Position.X, _infoButton.Position.Y), _infoButton._hoverBounds, Color.White * _infoButton._hoverAlpha);
            }

            if (_infoButton._activeAlpha > 0.0f)
            {
                spriteBatch.Draw(_texture, new Vector2(_infoButton.Position.X, _infoButton.Position.Y), _infoButton._pressBounds, Color.White * _infoButton._activeAlpha);
            }
        }

        /// <summary>
        /// The first holder position gets the right end piece, the last gets the left end piece,
        /// and every position in between gets the middle piece. For example, with 5 positions index
        /// 0 is the right end, indexes 1 to 3 are middle pieces and index 4 is the left end. With
        /// one position both ends are drawn at index 0, and with none the index 0 lookup throws.
        /// </summary>
        public static void DrawQuickSlots(SpriteBatch spriteBatch)
        {
            //Draw the quick slot holders.
            spriteBatch.Draw(_texture, _quickSlotHolderPositions[0], _quickSlotHolderRight, Color.White);
            int quickSlotSize = _quickSlotHolderPositions.Count;
            int middleCount = quickSlotSize - 2;
            for (int ind = 0; ind < middleCount; ind++)
            {
                spriteBatch.Draw(_texture, _quickSlotHolderPositions[ind + 1], _quickSlotHolderMiddle, Color.White);
            }
            spriteBatch.Draw(_texture, _quickSlotHolderPositions[quickSlotSize - 1], _quickSlotHolderLeft, Color.White);

            //Draw the quick slots.
            foreach (QuickSlot quickSlot in _quickSlots)
            {
                quickSlot.Draw(spriteBatch, _texture);
            }
        }

        /// <summary>
        /// Adding a button lays out every button again, so positions stay in step with the contents
        /// of _hudButtons.
        /// </summary>
        public static void AddButton(HUDButton hudButton)
        {
            _hudButtons.Add(hudButton);
            CalculateButtonHolderPositions();
        }

        /// <summary>
        /// Centres the button holder horizontally and places buttons left to right with a 3-pixel
        /// gap. The middle width starts at one gap and adds each button's width plus a gap, so
        /// there is a gap before the first button and after each one. For example, two buttons 20
        /// wide give 3 + 23 + 23 = 49, and the holder is 49 plus two side widths. Screens narrower
        /// than 1280 move the holder and buttons to the bottom edge.
        /// </summary>
        public static void CalculateButtonHolderPositions()
        {
            int distanceBetweenButtons = 3;
            int buttonCount = _hudButtons.Count;
            int holderMiddleWidth = 0;
            holderMiddleWidth += distanceBetweenButtons;

            foreach (HUDButton hudButton in _hudButtons)
            {
                int buttonWidth = hudButton.Width + distanceBetweenButtons;
                holderMiddleWidth += buttonWidth;
            }

            //Calculate the holder width.
            int holderWidth = _buttonHolderSideWidth + holderMiddleWidth + _buttonHolderSideWidth;

            //Calculate the PreCannedButton holder left start.
            _buttonHolderLeftStart.X = (SpaceGame.SCREEN_WIDTH / 2) - (holderWidth / 2);
            _buttonHolderLeftStart.Y = 0;

            //Calculate the PreCannedButton holder middle start.
            _buttonHolderMiddleStart.X = _buttonHolderLeftStart.X + _buttonHolderLeftBounds.Width;
            _buttonHolderMiddleStart.Y = 0;
            // The middle width is whatever space is left between the left and right end pieces.
            _buttonHolderMiddleWidth = holderWidth - _buttonHolderLeftBounds.Width - _buttonHolderRightBounds.Width ;

            //Calculate the PreCannedButton holder right start.
            _buttonHolderRightStart.X = _buttonHolderMiddleStart.X + _buttonHolderMiddleWidth;
            _buttonHolderRightStart.Y = 0;

            // On narrow screens each piece is aligned to the screen bottom by its own height.
            if(SpaceGame.SCREEN_WIDTH < 1280)
            {
                _buttonHolderLeftStart.Y = SpaceGame.SCREEN_HEIGHT - _buttonHolderLeftBounds.Height;
                _buttonHolderMiddleStart.Y = SpaceGame.SCREEN_HEIGHT - _buttonHolderMiddleBounds.Height;
                _buttonHolderRightStart.Y = SpaceGame.SCREEN_HEIGHT - _buttonHolderRightBounds.Height;
            }

            //Calculate the PreCannedButton start position.
            int startX = (int)(_buttonHolderLeftStart.X + _buttonHolderSideWidth) + distanceBetweenButtons;
            //Calculate the PreCannedButton start y position.
            int startY = 32;

            // Buttons sit at y 32 on wide screens; on narrow screens they sit 12 pixels below the
            // top of the bottom-aligned middle piece.
            if (SpaceGame.SCREEN_WIDTH < 1280)
            {
                _buttonHolderLeftStart.Y = SpaceGame.SCREEN_HEIGHT - _buttonHolderLeftBounds.Height;
                _buttonHolderMiddleStart.Y = SpaceGame.SCREEN_HEIGHT - _buttonHolderMiddleBounds.Height;
                _buttonHolderRightStart.Y = SpaceGame.SCREEN_HEIGHT - _buttonHolderRightBounds.Height;

                startY = SpaceGame.SCREEN_HEIGHT - _buttonHolderMiddleBounds.Height + 12;
            }

            // Buttons are placed in list order, each one moving startX on by its width plus a gap,
            // the same amount summed into the middle width above, so the last button ends one gap
            // before the right side piece.
            foreach (HUDButton hudButton in _hudButtons)
            {
                hudButton.X = startX;
                hudButton.Y = startY;
                int buttonWidth = hudButton.Width + distanceBetweenButtons;
                startX += buttonWidth;
            }
        }

        /// <summary>
        /// Checks the HUD buttons in list order first, then the light, scan and AGIS toggles; the
        /// first hit wins, and null means nothing is under the point.
        /// </summary>
        public static HUDButton GetHUDButtonAtPoint(float screenX, float screenY)
        {
            foreach (HUDButton hudButton in _hudButtons)
            {
                if (hudButton.IsAtPoint(screenX, screenY))
                {
                    return hudButton;
                }
            }

            if (_lightToggleButton.IsAtPoint(screenX, screenY))
            {
                return _lightToggleButton;
            }

            if (_scanToggleButton.IsAtPoint(screenX, screenY))
            {
                return _scanToggleButton;
            }

            if (_AGISToggleButton.IsAtPoint(screenX, screenY))
            {
                return _AGISToggleButton;
            }

            return null;
        }

        /// <summary>
        /// The flag is flipped only when a wrist light exists, and the new state is sent through
        /// SteamNetworkClient tagged MEGFunction.LIGHT.
        /// </summary>
        public static void ToggleLight()
        {
            if (SpaceGame._playerEntity._wristLight != null)
            {
                SpaceGame._playerEntity._lightToggledOn = !SpaceGame._playerEntity._lightToggledOn;
                SteamNetworkClient.SendPlayerMEGStateChange(SpaceGame._playerEntity, MEGFunction.LIGHT, SpaceGame._playerEntity._lightToggledOn);
            }
        }

        /// <summary>
        /// Reads the flag directly, with no check that a wrist light exists.
        /// </summary>
        public static bool IsLightOn()
        {
            return SpaceGame._playerEntity._lightToggledOn;
        }

        /// <summary>
        /// Switching state changes which list DrawSlots, GetScrollSlotAtPoint and SelectSlot(int)
        /// use; _selectedSlot is left as it was.
        /// </summary>
        public static void ToggleSwap()
        {
            if (ScrollSlotState == ScrollSlotState.AUTOMATIC)
            {
                ScrollSlotState = ScrollSlotState.MANUAL;
            }
            else
            {
                ScrollSlotState = ScrollSlotState.AUTOMATIC;
            }
        }

        /// <summary>
        /// Window labels play a click and pick uiToShow; toggle labels act at once and leave
        /// uiToShow null; an unmatched label does nothing. After the dispatch, a chosen window is
        /// shown if it is hidden or if menuWasClosed is true, and hidden otherwise. For the
        /// backpack, its open sub-containers are then given the same visibility.
        /// </summary>
        public static void TouchedHUDButtonHelper(string buttonLabel, bool menuWasClosed)
        {
            UIElement uiToShow = null;
            if (buttonLabel == "Backpack")
            {
                // The item detail popup's Clicked flag is cleared before the backpack is toggled.
                SpaceGame._hud.ItemDetailPopup.Clicked = false;
                AudioHandler.PlaySoundFX("ui_click");
                uiToShow = SpaceGame._playerEntity.GetInventory();
            }

            if (buttonLabel == "Creative")
            {
                AudioHandler.PlaySoundFX("ui_click");
                uiToShow = SpaceGame._creativeContainer;
            }

            if (buttonLabel == "Crafting")
            {
                AudioHandler.PlaySoundFX("ui_click");
                uiToShow = SpaceGame._hud._craftingWindow;
            }

            if (buttonLabel == "Bestiary")
            {
                AudioHandler.PlaySoundFX("ui_click");
                uiToShow = SpaceGame._hud._bestiary;
            }

            if (buttonLabel == "HelpMenu")
            {
                AudioHandler.PlaySoundFX("ui_click");
                uiToShow = SpaceGame._hud._helpMenu;
            }

            if (buttonLabel == "Equip")
            {
                AudioHandler.PlaySoundFX("ui_click");
                uiToShow = SpaceGame._hud._equipWindow;
            }

            if (buttonLabel == "Cybernetics")
            {
                AudioHandler.PlaySoundFX("ui_click");
                uiToShow = SpaceGame._hud._cyberneticsWindow;
            }

            if (buttonLabel == "Artifact")
            {
                AudioHandler.PlaySoundFX("ui_click");
                // The artifact's own container UI is opened or closed directly instead of through
                // uiToShow; it counts as open when it is in _tempUIElements. It opens at the
                // container's centre: a container at X 100 with width 200 opens at X 200.
                AlienMnemonic mnemonic = SpaceGame._playerEntity.GetKeyItemIfExists(InventoryItemType.ALIEN_MNEMONIC) as AlienMnemonic;
                if (mnemonic != null)
                {
                    SpaceGame._playerEntity.IsMenuOpen = true;
                    if (SpaceGame._hud._tempUIElements.Contains(mnemonic.GetContainerUI()))
                    {
                        mnemonic.GetContainerUI().Close(SpaceGame._hud, true);
                    }
                    else
                    {
                        mnemonic.Open(new Vector2(mnemonic.GetContainerUI().X + (mnemonic.GetContainerUI().Width / 2), mnemonic.GetContainerUI().Y + (mnemonic.GetContainerUI().Height / 2)));
                    }
                }
                else
                {
                    uiToShow = null;
                }
            }

            if (buttonLabel == "WristTool")
            {
                AudioHandler.PlaySoundFX("ui_click");
                uiToShow = SpaceGame._hud._gumpMEG;
            }

            // The light sound and toggle happen only when the player has a wrist light.
            if (buttonLabel == "HUD_LIGHT_TOGGLE")
            {
                if (SpaceGame._playerEntity._wristLight != null)
                {
                    AudioHandler.PlaySoundFX("ArrowButton");
                    ToggleLight();
                }
            }

            if (buttonLabel == "HUD_SWAP_TOGGLE")
            {
                AudioHandler.PlaySoundFX("ArrowButton");
                ToggleSwap();
            }

            if (buttonLabel == "HUD_SCAN_TOGGLE")
            {
                if(SpaceGame._playerEntity._wristScanner != null)
                {
                    AudioHandler.PlaySoundFX("ArrowButton");
                    // With MinimapType 0 the player's map flag is flipped and HoldingMap set; with
                    // any other type the HUD minimap is toggled and the player's map flag is
                    // cleared.
                    if (Settings.MinimapType == 0)
                    {
                        SpaceGame._playerEntity.HoldingMap = true;
                        SpaceGame._playerEntity._mapToggledOn = !SpaceGame._playerEntity._mapToggledOn;
                    }
                    else
                    {
                        SpaceGame._hud.ToggleMinimap();
                        SpaceGame._playerEntity._mapToggledOn = false;
                    }
                }
            }

            if (buttonLabel == "HUD_AGIS_TOGGLE")
            {
                // AGIS responds outside the intro flags, or during them once the HASAIACTIVATOR
                // flag is set; responding also stops the button blinking.
                if (!SpaceGame._playerEntity.DoingIntroFlags || SpaceGame._playerEntity.GetFlagValue("HASAIACTIVATOR"))
                {
                    AgisButtonBlinking = false;
                    AudioHandler.PlaySoundFX("ArrowButton");
                    SpaceGame._playerEntity.AIEntity.SayAssist();
                }
            }

            if (uiToShow != null)
            {
                // menuWasClosed forces the show branch even when the window is already visible.
                if (uiToShow.Hidden || menuWasClosed)
                {
                    uiToShow.Hidden = false;
                    SpaceGame._playerEntity.IsMenuOpen = true;

                    // Opening Equip while the cybernetics window is open removes and hides that
                    // window and puts Equip at its position.
                    if ((buttonLabel == "Equip") && (!SpaceGame._hud._cyberneticsWindow.Hidden))
                    {
                        SpaceGame._hud.RemoveUIElement(SpaceGame._hud._cyberneticsWindow);
                        SpaceGame._hud._cyberneticsWindow.Hidden = true;
                        uiToShow.X = SpaceGame._hud._cyberneticsWindow.X;
                        uiToShow.Y = SpaceGame._hud._cyberneticsWindow.Y;
                    }

                    // Remove then Add moves the window to the end of _UIElements without a
                    // duplicate entry; List.Remove on an element that is not there just returns
                    // false. The backpack is left where it is.
                    if (buttonLabel != "Backpack")
                    {
                        SpaceGame._hud._UIElements.Remove(uiToShow);
                        SpaceGame._hud._UIElements.Add(uiToShow);
                    }
                }
                else
                {
                    // Hiding the backpack also calls GameInput.toggleMenu for the player.
                    uiToShow.Hidden = true;
                    if (buttonLabel == "Backpack")
                    {
                        GameInput.toggleMenu(SpaceGame._playerEntity);
                    }
                }
            }

            //Check if the backpack is opened.  If it is, all open sub containers also need to be opened.
            if (buttonLabel == "Backpack")
            {
                // Each temp container whose root is the inventory, apart from the inventory
                // itself, copies the inventory's Hidden value, so nested open containers appear
                // and vanish with the backpack.
                foreach (UIElement element in SpaceGame._hud._tempUIElements)
                {
                    Container container = element as Container;
                    if ((container != null) && (container != SpaceGame._playerEntity.GetInventory()) && (container.GetRootContainer() == SpaceGame._playerEntity.GetInventory()))
                    {
                        container.Hidden = SpaceGame._playerEntity.GetInventory().Hidden;
                    }
                }
            }
        }

        public static void TouchedHUDButton(HUDButton hudButton, bool menuWasClosed)
        {
            // Only the button's label is used, so any button with the same label behaves the same.
            TouchedHUDButtonHelper(hudButton.Label, menuWasClosed); //menuWasClosed to handle if menu was opened while holding Tab key.
        }

        public static void AddScrollSlotButton(NewScrollSlot scrollSlot)
        {
            // Only the automatic list is laid out again here; manual slot positions are not
            // recalculated by this call.
            _newScrollSlots.Add(scrollSlot);
            CalculateScrollSlotPositions(_newScrollSlots);
        }

        /// <summary>
        /// Places slots right to left from the screen's right edge, then sizes the holder around
        /// them and stacks the three toggles down its left end. Slot ii sits at SCREEN_WIDTH +
        /// _LOWRESOFFSET - (_firstSlotDistanceFromRight + ii * (slot width + gap)). The total width
        /// is n slot widths plus n - 1 gaps: three slots 40 wide with 4-pixel gaps give 128, so the
        /// middle width is 128 - 38 = 90. Holder and toggle positions are shared statics, so the
        /// list passed last decides them.
        /// </summary>
        public static void CalculateScrollSlotPositions(List<NewScrollSlot> scrollSlots)
        {
            _slotHolderRightStart.X = SpaceGame.SCREEN_WIDTH - _slotHolderRightBounds.Width + _LOWRESOFFSET;
            _slotHolderRightStart.Y = 0;

            int scrollSize = scrollSlots.Count;
            int totalWidth = 0;
            for (int ii = 0; ii < scrollSize; ii++)
            {
                totalWidth += _slotHolderBounds.Width;
                scrollSlots[ii].X = _LOWRESOFFSET + SpaceGame.SCREEN_WIDTH - (_firstSlotDistanceFromRight + (ii * (_slotHolderBounds.Width + _distanceBetweenSlots)));
                scrollSlots[ii].Y = _slotStartY;

                // The gap is added only between slots, never after the last one.
                if (ii < scrollSize - 1)
                {
                    totalWidth += _distanceBetweenSlots;
                }
            }

            _slotHolderMiddleWidth = totalWidth - 38;
            _slotHolderMiddleStart.X = _slotHolderRightStart.X - _slotHolderMiddleWidth;
            _slotHolderMiddleStart.Y = 0;

            _slotHolderLeftStart.X = _slotHolderMiddleStart.X - _slotHolderLeftBounds.Width;
            _slotHolderLeftStart.Y = 0;

            // The toggles sit 7 pixels in from the left piece, 23 pixels apart from y 24 down:
            // AGIS, then light, then scan.
            _AGISToggleButton.X = _slotHolderLeftStart.X + 7;
            _AGISToggleButton.Y = _slotHolderLeftStart.Y + 24;

            _lightToggleButton.X = _slotHolderLeftStart.X + 7;
            _lightToggleButton.Y = _slotHolderLeftStart.Y + 24 + 23;

            _scanToggleButton.X = _slotHolderLeftStart.X + 7;
            _scanToggleButton.Y = _slotHolderLeftStart.Y + 24 + 46;
        }

        public static NewScrollSlot GetScrollSlotAtPoint(float screenX, float screenY)
        {
            // Only the list in current use is hit-tested, the same one DrawSlots shows.
            if (ScrollSlotState == SignsOfLife.UI.ScrollSlotState.AUTOMATIC)
            {
                foreach (NewScrollSlot scrollSlot in _newScrollSlots)
                {
                    if (scrollSlot.IsAtPoint(screenX, screenY))
                    {
                        return scrollSlot;
                    }
                }
            }
            else
            {
                foreach (NewScrollSlot scrollSlot in _manualScrollSlots)
                {
                    if (scrollSlot.IsAtPoint(screenX, screenY))
                    {
                        return scrollSlot;
                    }
                }
            }
            return null;
        }

        public static QuickSlot GetQuickSlotAtPoint(float screenX, float screenY)
        {
            foreach (QuickSlot quickSlot in _quickSlots)
            {
                if (quickSlot.IsAtPoint(screenX, screenY))
                {
                    return quickSlot;
                }
            }
            return null;
        }

        public static void TouchedScrollSlot(float screenX, float screenY)
        {
            // This method and TouchedQuickSlot each set their own popup flag and clear the other,
            // so the two popups are not flagged at once; the point arguments are not read.
            _displayScrollSlotPopup = true;
            _displayQuickSlotPopup = false;
        }

        public static void TouchedQuickSlot(QuickSlot clickedQuickSlot)
        {
            _displayQuickSlotPopup = true;
            _displayScrollSlotPopup = false;
            // The clicked slot is kept so the quick slot popup knows which slot it refers to.
            _clickedQuickSlot = clickedQuickSlot;
        }

        public static void TouchedItemDetails(float screenX, float screenY, PlayerEntity playerEntity, Hud hud, Map map)
        {
            ItemDetailPopup.Touch(screenX, screenY, playerEntity, hud, map);
        }

        public static void PressedQuickSlot(GameTime gameTime, int slotIndex)
        {
            // The index must be valid for _quickSlots or the lookup throws; the state-update flag
            // is set after the press is handled.
            PressedQuickSlot(gameTime, _quickSlots[slotIndex]);
            SpaceGame._playerEntity.SendStateUpdate = true;
        }

        /// <summary>
        /// Ability items toggle between holstering and equipping and skip all the quick-use logic.
        /// Other items must pass CanQuickUse. An overriding item is refused while a different
        /// overriding item is active, and otherwise resets the held item first. The item joins
        /// _activeQuickSlotItems once. Toggling items toggle and record the press time for
        /// ReleasedQuickSlot; the rest start QuickUse unless one is already running.
        /// </summary>
        public static void PressedQuickSlot(GameTime gameTime, QuickSlot quickSlot)
        {
            HeldItem quickSlotItem = quickSlot.GetItem();

            // Handle the ability slots differently
            if (SpaceGame._hud._cyberneticsWindow.IsAbilityItem(quickSlotItem))
            {
                if (SpaceGame._playerEntity.HeldItem == quickSlotItem)
                {
                    SpaceGame._playerEntity.holster();
                }
                else
                {
                    SpaceGame._playerEntity.EquipHeldItem(quickSlotItem, true);
                }
                return;     // Done with ability quickslots.
            }

            if (quickSlotItem != null)
            {
                quickSlotItem.CurPlayerEntity = SpaceGame._playerEntity;
                if (!quickSlotItem.CanQuickUse())
                {
                    return;
                }
                // For example, if slot A is Active with an overriding item, pressing slot B with
                // another overriding item returns here, while pressing A again goes on.
                if (quickSlotItem.QuickSlotOverrides && DetermineIfQuickSlotIsOverriding() && GetOverridingQuickSlotItem() != quickSlotItem)
                {
                    return;
                }
                else if (quickSlotItem.QuickSlotOverrides)
                {
                    SpaceGame._playerEntity.ResetHeldItem();
                }

                quickSlotItem.CurPlayerEntity = SpaceGame._playerEntity;

                if (!_activeQuickSlotItems.Contains(quickSlotItem))
                {
                    _activeQuickSlotItems.Add(quickSlotItem);
                }

                quickSlot.Active = true;
                if (quickSlotItem.QuickSlotToggles)
                {
                    quickSlotItem.QuickToggle();
                    quickSlot.PressedDateTime = DateTime.Now;
                }
                else
                {
                    if (!quickSlotItem.QuickUsing)
                    {
                        quickSlotItem.QuickUse(gameTime);
                    }
                }
            }
        }

        public static void ReleasedQuickSlot(GameTime gameTime, int slotIndex)
        {
            // The index must be valid for _quickSlots; the state-update flag is set after the
            // release is handled.
            ReleasedQuickSlot(gameTime, _quickSlots[slotIndex]);
            SpaceGame._playerEntity.SendStateUpdate = true;
        }

        /// <summary>
        /// A release is ignored for items that were never added by PressedQuickSlot. A toggling
        /// item that reports not toggled is toggled again if it was held longer than
        /// TOGGLE_THRESHHOLD milliseconds since the press time; a shorter tap leaves it alone.
        /// QuickUseReleased runs for every tracked item, and the item stays in
        /// _activeQuickSlotItems afterwards.
        /// </summary>
        public static void ReleasedQuickSlot(GameTime gameTime, QuickSlot quickSlot)
        {
            HeldItem item = quickSlot.GetItem();

            if (item != null)
            {
                if (!_activeQuickSlotItems.Contains(item))
                {
                    return;
                }

                if (!item.QuickSlotToggled && item.QuickSlotToggles)
                {
                    DateTime press = quickSlot.PressedDateTime;
                    double delta = (DateTime.Now - quickSlot.PressedDateTime).TotalMilliseconds;
                    if (delta > TOGGLE_THRESHHOLD)
                    {
                        item.QuickToggle();
                    }
                }

                item.QuickUseReleased();
            }
        }

        /// <summary>
        /// Uses the same test as GetOverridingQuickSlotItem, so this returns true exactly when that
        /// method returns a non-null item.
        /// </summary>
        public static bool DetermineIfQuickSlotIsOverriding()
        {
            foreach (QuickSlot quickSlot in _quickSlots)
            {
                if (quickSlot.Active && quickSlot.GetItem() != null && quickSlot.GetItem().QuickSlotOverrides)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the item in the first active slot, in quick slot order, whose item overrides;
        /// null when none is found.
        /// </summary>
        public static HeldItem GetOverridingQuickSlotItem()
        {
            foreach (QuickSlot quickSlot in _quickSlots)
            {
                if (quickSlot.Active && quickSlot.GetItem() != null && quickSlot.GetItem().QuickSlotOverrides)
                {
                    return quickSlot.GetItem();
                }
            }

            return null;
        }

        public static void SelectSlot(int slotIndex)
        {
            // If they are doing the pills, disallow them from switching items for now.
            if (SpaceGame._playerEntity != null && SpaceGame._playerEntity.HeldItem != null)
            {
                // Switching is refused while the held item's current or transition animation is
                // "bandageSelf".
                if (SpaceGame._playerEntity.HeldItem._holdAnimationPlayer.CurrentAnimation == "bandageSelf"
                    || SpaceGame._playerEntity.HeldItem._holdAnimationPlayer.TransitionAnimation == "bandageSelf")
                {
                    return;
                }
            }

                // Pressing the index of the slot already selected holsters; any other index
                // selects that slot in the list in current use, and the index must be valid for
                // that list.
                if (ScrollSlotState == ScrollSlotState.AUTOMATIC)
                {
                    if (_selectedSlot == _newScrollSlots[slotIndex])
                    {
                        SpaceGame._playerEntity.holster();
                    }
                    else
                    {
                        SelectSlot(_newScrollSlots[slotIndex]);
                    }
                }
                else
                {
                    if (_selectedSlot == _manualScrollSlots[slotIndex])
                    {
                        SpaceGame._playerEntity.holster();
                    }
                    else
                    {
                        SelectSlot(_manualScrollSlots[slotIndex]);
                    }
                }
        }

        /// <summary>
        /// Choosing the selected slot again holsters but leaves _selectedSlot set; any other slot
        /// becomes selected and activates its item on the player.
        /// </summary>
        public static void SelectSlot(NewScrollSlot scrollSlot)
        {
            if (_selectedSlot == scrollSlot)
            {
                SpaceGame._playerEntity.holster();
            }
            else
            {
                _selectedSlot = scrollSlot;
                _selectedSlot.ActivateSelectedItem(SpaceGame._playerEntity);
            }
        }

        /// <summary>
        /// Rebuilds only the automatic slots: it clears their contents, adds matching inventory
        /// items recursively, then adds derived weapons whose category matches and that allow auto
        /// indexing, and finally lets each slot determine its selection. Nothing changes when there
        /// is no player. Manual slots are handled by VerifyManualSlots instead.
        /// </summary>
        public static void CalculateSlots()
        {
            if (SpaceGame._playerEntity == null)
            {
                return;
            }

            foreach (NewScrollSlot scrollSlot in _newScrollSlots)
            {
                scrollSlot.Contents.Clear();
            }

            CalculateSlotsForContainer(SpaceGame._playerEntity.GetInventory());
            List<HeldItem> derivedWeapons = SpaceGame._playerEntity.getDerivedWeapons();
            foreach (NewScrollSlot scrollSlot in _newScrollSlots)
            {
                foreach (HeldItem heldItem in derivedWeapons)
                {
                    if ((heldItem.Category == scrollSlot.Category) && (heldItem.AllowAutoSlotIndexing))
                    {
                        scrollSlot.AddItem(heldItem);
                    }
                }
            }

            foreach (NewScrollSlot scrollSlot in _newScrollSlots)
            {
                scrollSlot.DetermineSelected(SpaceGame._playerEntity);
            }

        }

        /// <summary>
        /// A manual slot keeps its selection only if the item is an ability item or is still found
        /// in the inventory by FindMatchingItem; otherwise its contents and selection are cleared.
        /// A slot with no selection always has its contents cleared.
        /// </summary>
        public static void VerifyManualSlots()
        {
            foreach (NewScrollSlot scrollSlot in _manualScrollSlots)
            {
                if (scrollSlot.SelectedItem != null)
                {
                    if (!SpaceGame._hud._cyberneticsWindow.IsAbilityItem(scrollSlot.SelectedItem) &&
                        SpaceGame._playerEntity.GetInventory().FindMatchingItem(scrollSlot.SelectedItem, true) == null)
                    {
                        scrollSlot.Contents.Clear();
                        scrollSlot.SelectedItem = null;
                    }
                }
                else
                {
                    scrollSlot.Contents.Clear();
                }
            }
        }

        /// <summary>
        /// Walks the container depth first. Trash satchels are skipped together with their
        /// contents. Containers that can't be opened are skipped whole, themselves included,
        /// because the continue comes before the slot loop. Openable containers are searched first
        /// and are then offered to the slots like any other item. An item is added to every
        /// automatic slot whose category matches and that allows auto indexing.
        /// </summary>
        private static void CalculateSlotsForContainer(Container container)
        {
            foreach (InventoryItem inventoryItem in container.Contents)
            {
                if (inventoryItem is TrashSatchel)
                {
                    continue;
                }

                ContainerItem containerItem = inventoryItem as ContainerItem;
                if (containerItem != null)
                {
                    /// Ignore stuff in containers the player can't open, like headsets.  They need to be activated manually.
                    if (!containerItem.CanOpen)
                    {
                        continue;
                    }

                    CalculateSlotsForContainer(containerItem.GetContainerUI());
                }

                foreach (NewScrollSlot scrollSlot in _newScrollSlots)
                {
                    if ((inventoryItem.Category == scrollSlot.Category) && (inventoryItem.AllowAutoSlotIndexing))
                    {
                        scrollSlot.AddItem(inventoryItem);
                    }
                }
            }
        }
    }
}
