/*
 * Keeps the static state of the HUD: layout positions, slot lists, the animated ammo and buff
 * boxes, pulse and fade values, and the running screen effect. DrawScreenFX calls UpdateAnimations
 * first, so all the timers, pulses and box sizes here advance only on frames when that draw runs.
 * Pulses follow the wall clock through sine waves, while countdowns use the frame's elapsed
 * milliseconds. CalculateQuickSlotPositions fills the holder positions that
 * CalculateTooltipRegions reads for the quick-slot area, so it must run first for that region to
 * exist.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items;
using SignsOfLife.IO;
using SignsOfLife.Utils;

namespace SignsOfLife.UI
{
    /// <summary>
    /// NewHUD state: layout, slot lists, the growing ammo and buff boxes, pulses and the screen
    /// effect.
    /// </summary>
    partial class NewHUD
    {
        public static string HUDTexturePath = "SpriteSheets/hudSpriteSheet";
        public static string HUDTextureMapMath = "SpriteSheets/hudSpriteSheetMap";

        /// <summary>
        /// Full lengths of the bars in pixels; the health and energy tooltip regions use these
        /// widths.
        /// </summary>
        private const int MAX_HBAR_WIDTH = 120, MAX_EBAR_WIDTH = 120, MAX_SBAR_WIDTH = 120, MAX_BCHARGE_WIDTH = 120;
        // A toggling quick slot held longer than this (ms) toggles back on release.
        private const double TOGGLE_THRESHHOLD = 300;
        /// <summary>
        /// Added to the quick-slot holder's X; at 0 it does not move the holder.
        /// </summary>
        private const int _LOWRESOFFSET = 0;
        /// <summary>
        /// Boxes grow or shrink 0.6 px per ms, so a 16 ms frame moves 9.6 px and the 140 px ammo
        /// box opens from nothing in about 233 ms. Glows lose 0.002 of alpha per ms, so a full glow
        /// fades in 500 ms.
        /// </summary>
        private const float BOX_GROW_PER_MS = 0.6f, GLOW_FADE_PER_MS = 0.002f;

        private static List<HUDButton> _hudButtons = new List<HUDButton>();
        public static List<NewScrollSlot> _newScrollSlots = new List<NewScrollSlot>();
        public static List<NewScrollSlot> _manualScrollSlots = new List<NewScrollSlot>();
        public static List<QuickSlot> _quickSlots = new List<QuickSlot>();
        private static List<Vector2> _quickSlotHolderPositions = new List<Vector2>();
        private static List<HeldItem> _activeQuickSlotItems = new List<HeldItem>();
        /// <summary>
        /// Updated and pruned each frame in UpdateAnimations.
        /// </summary>
        private static List<FloatingText> _floatingDamages = new List<FloatingText>();
        public static List<TooltipRegion> TooltipRegions = new List<TooltipRegion>();
        private static HoveringWrapper _hoveringWrapper = new HoveringWrapper();

        /// <summary>
        /// Cleared whenever the player has nothing held and nothing coming to the hand.
        /// </summary>
        public static NewScrollSlot _selectedSlot;
        private static NewScrollSlot _infoSlot, _currentlyHoveringScrollSlot;
        private static InventoryItem _currentlyHoveringScrollItem;
        private static bool _displayScrollSlotPopup, _displayQuickSlotPopup, _displayingItemDetails, _creative;
        private static bool _showEnergyRequiredBar, _showAlienEnergyRequiredBar;
        private static int _energyRequired;

        public static ScrollSlotState ScrollSlotState = ScrollSlotState.AUTOMATIC;
        public static bool UsingCrosshairs, AgisButtonBlinking;
        /// <summary>
        /// Reset to 0 at the end of every UpdateAnimations that has an active player, so a value
        /// set here lasts for one frame only.
        /// </summary>
        public static int OverrideAlienEnergyRequiredThisFrame;
        /// <summary>
        /// Countdown in milliseconds; while it is above 0 the energy pulse runs.
        /// </summary>
        public static float PulsingEnergyTimeMS;
        public static float _blinkAlpha;
        /// <summary>
        /// Remaining time of the current screen effect; the effect draws only while this is above
        /// 0.
        /// </summary>
        public static float _curScreenEffectDurationMS;

        // Layout, in screen pixels.
        private static Vector2 _healthAndEnergyHolderStart = new Vector2(0, 0);
        private static Vector2 _healthStart = new Vector2(58, 10), _energyStart = new Vector2(58, 26),
            _staminaStart = new Vector2(58, 42), _batteryChargeStart = new Vector2(58, 50),
            _alienEnergyStart = new Vector2(58, 62), _maxAlienEnergyStart = new Vector2(58, 62),
            _stomachSpriteStart = new Vector2(10, 72);
        /// <summary>
        /// When the player has the alien device, the ammo, buff and fullness tooltip regions shift
        /// down by 16 px.
        /// </summary>
        private static Vector2 _alienEnergyOffset = new Vector2(0, 16);
        private static Vector2 _buttonHolderLeftStart, _buttonHolderMiddleStart, _buttonHolderRightStart;
        private static Vector2 _slotHolderLeftStart, _slotHolderMiddleStart, _slotHolderRightStart;
        private static int _distanceBetweenSlots = 4, _firstSlotDistanceFromRight = 60, _slotStartY = 8;
        private static Rectangle _staminaBarGradientSpecularBounds, _batteryChargeBarGradientSpecularBounds;

        private static int _buttonHolderSideWidth
        {
            // Taken from the left button holder's bounds.
            get { return _buttonHolderLeftBounds.Width; }
        }

        private static bool drawAlienEnergy
        {
            get { return _activePlayerEntity != null && _activePlayerEntity.HasAlienDevice(); }
        }

        public static NewScrollSlot SelectedSlot
        {
            get { return _selectedSlot; }
        }

        // Ammo box (shown while the held item displays ammo) and buff box (status effects).
        private static Vector2 _ammoBoxStartPosition = new Vector2(8, 100), _glowPosition = new Vector2(0, 92);
        private static Vector2 _buffBoxStartPosition = new Vector2(8, 160), _buffGlowPosition = new Vector2(0, 152);
        private static int _minAmmoBoxWidth = 12, _minAmmoBoxHeight = 12, _maxAmmoBoxWidth = 140, _maxAmmoBoxHeight = 48;
        /// <summary>
        /// Has no fixed value: each frame it is set to 20 + 28 px per shown status effect, so three
        /// effects give 104.
        /// </summary>
        private static int _minBuffBoxWidth = 12, _minBuffBoxHeight = 12, _maxBuffBoxWidth, _maxBuffBoxHeight = 44;
        private static float _curAmmoBoxWidth, _curAmmoBoxHeight, _curAmmoBoxBottomHandleY, _curAmmoBoxRightHandleX, _curGlowAlpha;
        private static float _curBuffBoxWidth, _curBuffBoxHeight, _curBuffBoxBottomHandleY, _curBuffBoxRightHandleX, _curBuffGlowAlpha;
        private static Vector2 curAmmoBoxBottomLeftCornerPosition, curAmmoBoxBottomRightCornerPosition, curAmmoBoxTopRightCornerPosition,
            curAmmoBoxLeftVertStartPosition, curAmmoBoxRightVertStartPosition, curAmmoBoxTopHorizStartPosition, curAmmoBoxBottomHorizStartPosition,
            curAmmoBoxBottomHandlePosition, curAmmoBoxRightHandlePosition,
            curLeftVertScale, curRightVertScale, curTopHorizScale, curBottomHorizScale;
        private static Vector2 curBuffBoxBottomLeftCornerPosition, curBuffBoxBottomRightCornerPosition, curBuffBoxTopRightCornerPosition,
            curBuffBoxLeftVertStartPosition, curBuffBoxRightVertStartPosition, curBuffBoxTopHorizStartPosition, curBuffBoxBottomHorizStartPosition,
            curBuffBoxBottomHandlePosition, curBuffBoxRightHandlePosition,
            curBuffLeftVertScale, curBuffRightVertScale, curBuffTopHorizScale, curBuffBottomHorizScale;
        private static Vector2 tempVector;
        private static Rectangle adjustedEndBounds;

        // Pulses and fades.
        private static double _curEnableCrosshairTimeRemaining, _maxEnableCrosshairTimeMS = 250;
        /// <summary>
        /// The circle stays fully opaque while _showCircleTime counts down, then fades at the glow
        /// rate.
        /// </summary>
        private static float _crosshairCircleAlpha, _showCircleTime;
        private static float _energyPulseValue, _batteryDepletedAlpha, _fullnessOpacity;
        private static float _floatingTextStackTimeVariation = 250f, _floatingTextStackDist = 32f;
        /// <summary>
        /// The delay runs down before the duration starts to count.
        /// </summary>
        private static float _screenEffectMaxDurationMS, _screenEffectDelayMS, _screenEffectIntensity;
        private static ScreenEffectType _curScreenEffectType;

        public static bool IsHovering(Prefabs.StaticPrefabs.StaticPrefab staticPrefab)
        {
            // All three hover checks are answered by the shared hovering wrapper.
            return _hoveringWrapper.IsHovering(staticPrefab);
        }

        public static bool IsHovering(IntPoint tileLoc)
        {
            return _hoveringWrapper.IsHovering(tileLoc);
        }

        public static bool IsHovering(UIElement uiElement)
        {
            return _hoveringWrapper.IsHovering(uiElement);
        }

        /// <summary>
        /// Shows the picked-up amount above the player.
        /// </summary>
        public static void AddPickupDisplay(InventoryItem item, int amount)
        {
            // Nothing is shown without an active player or for an amount of zero or less.
            if (_activePlayerEntity == null || amount <= 0)
                return;
            // Placed 16 px above the top of the player: the centre, minus half the height, minus
            // 16.
            AddFloatingText(_activePlayerEntity._map, _activePlayerEntity.CurGlobalCenter - new Vector2(0, _activePlayerEntity.Height / 2 + 16), amount, Color.LightGreen);
        }

        public static void TriggerScreenEffect(ScreenEffectType screenEffectType, float durationSeconds, float delaySeconds, float intensity)
        {
            // A new call replaces any running effect and restarts both its duration and its delay.
            _curScreenEffectType = screenEffectType;
            // Seconds become milliseconds; 0.5 s becomes 500 ms.
            _screenEffectMaxDurationMS = durationSeconds * 1000f;
            _curScreenEffectDurationMS = _screenEffectMaxDurationMS;
            _screenEffectDelayMS = delaySeconds * 1000f;
            _screenEffectIntensity = MathHelper.Clamp(intensity, 0f, 1f);
        }

        /// <summary>
        /// Advances the HUD's animations by one frame, then draws the running screen effect over
        /// the whole screen, fading out over its duration.
        /// </summary>
        private static void DrawScreenFX(SpriteBatch spriteBatch)
        {
            // Falls back to 16 ms when no game time is available yet.
            float elapsedMS = SpaceGame._curGameTime == null ? 16f : (float)SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds;
            UpdateAnimations(elapsedMS);

            if (_curScreenEffectDurationMS <= 0f)
                return;
            // While the delay is still running, the duration is left untouched and nothing is
            // drawn.
            if (_screenEffectDelayMS > 0f)
            {
                _screenEffectDelayMS -= elapsedMS;
                return;
            }
            _curScreenEffectDurationMS -= elapsedMS;
            // Only DAMAGE is drawn here; other effect types count down without drawing anything in
            // this method. The check on the maximum duration avoids dividing by zero for a
            // zero-length effect.
            if (_curScreenEffectType == ScreenEffectType.DAMAGE && _screenFXDamageTexture != null && _screenEffectMaxDurationMS > 0f)
            {
                // Alpha falls linearly with the time left. At intensity 0.8 with 250 of 500 ms
                // left it is 0.8 × 250 / 500 = 0.4. Math.Max keeps the last frame from going below
                // zero.
                float alpha = _screenEffectIntensity * Math.Max(0f, _curScreenEffectDurationMS) / _screenEffectMaxDurationMS;
                spriteBatch.Draw(_screenFXDamageTexture, new Rectangle(0, 0, SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT), Color.White * alpha);
            }
        }

        private static void UpdateAnimations(float elapsedMS)
        {
            // Uses the time of day rather than game time, so pulses keep moving when game time
            // does not and all of them share one phase.
            float seconds = (float)(DateTime.Now.TimeOfDay.TotalMilliseconds / 1000.0);
            // 6 rad/s gives a blink of about 1.05 s, swinging alpha between 0 and 1. Without
            // blinking the alpha stays at 1.
            _blinkAlpha = AgisButtonBlinking ? 0.5f + 0.5f * (float)Math.Sin(seconds * 6f) : 1f;

            if (PulsingEnergyTimeMS > 0f)
            {
                PulsingEnergyTimeMS -= elapsedMS;
                // A faster 8 rad/s pulse, running only while the countdown lasts.
                _energyPulseValue = 0.5f + 0.5f * (float)Math.Sin(seconds * 8f);
            }
            else
            {
                _energyPulseValue = 0f;
            }

            if (_showCircleTime > 0f)
            {
                _showCircleTime -= elapsedMS;
                _crosshairCircleAlpha = 1f;
            }
            else
            {
                _crosshairCircleAlpha = Math.Max(0f, _crosshairCircleAlpha - GLOW_FADE_PER_MS * elapsedMS);
            }

            // Damage numbers rise and fade over their life, then go.
            if (SpaceGame._curGameTime != null)
                foreach (FloatingText floatingText in _floatingDamages)
                    floatingText.Update(SpaceGame._curGameTime);
            _floatingDamages.RemoveAll(floatingText => floatingText._isDead);

            // The player-driven updates below, including the reset of the alien energy override,
            // are skipped when there is no active player.
            if (_activePlayerEntity == null)
                return;

            // With nothing in or coming to the hand no slot is selected, so the slot's key holds
            // its item again.
            if (_activePlayerEntity.HeldItem == null && _activePlayerEntity.NextHeldItem == null)
                _selectedSlot = null;

            // Pulses at 4 rad/s while energy is at or below 0, and is 0 otherwise.
            _batteryDepletedAlpha = _activePlayerEntity.Energy <= 0f ? 0.5f + 0.5f * (float)Math.Sin(seconds * 4f) : 0f;
            float fullnessTarget = _activePlayerEntity.IsMenuOpen ? 1f : 0f;
            // Moves toward 1 while a menu is open and toward 0 otherwise, at 0.004 per ms, a full
            // fade in 250 ms. Math.Sign gives no step once the target is reached, and the clamp
            // stops overshoot past either end.
            _fullnessOpacity = MathHelper.Clamp(_fullnessOpacity + Math.Sign(fullnessTarget - _fullnessOpacity) * GLOW_FADE_PER_MS * 2f * elapsedMS, 0f, 1f);

            bool showAmmo = _activePlayerEntity.HeldItem != null && _activePlayerEntity.HeldItem.DisplayHUDAmmo;
            GrowBox(ref _curAmmoBoxWidth, ref _curAmmoBoxHeight, ref _curGlowAlpha, showAmmo ? _maxAmmoBoxWidth : 0, showAmmo ? _maxAmmoBoxHeight : 0, elapsedMS);
            // Subtracting half the handle's size centres the bottom handle on the box's current
            // bottom edge and the right handle on its current right edge.
            _curAmmoBoxBottomHandleY = _ammoBoxStartPosition.Y + _curAmmoBoxHeight - _ammoBoxHandleFacingRight.Height / 2f;
            _curAmmoBoxRightHandleX = _ammoBoxStartPosition.X + _curAmmoBoxWidth - _ammoBoxHandleFacingLeft.Width / 2f;
            curAmmoBoxBottomHandlePosition.X = _ammoBoxStartPosition.X;
            curAmmoBoxRightHandlePosition.Y = _ammoBoxStartPosition.Y;

            int effectCount = _activePlayerEntity.DisplayingStatusEffectTypes.Count;
            _maxBuffBoxWidth = 20 + 28 * effectCount;
            // With no status effects the target is 0 and the box closes. When an effect is added
            // or removed, the box grows or shrinks 28 px toward the new width.
            GrowBox(ref _curBuffBoxWidth, ref _curBuffBoxHeight, ref _curBuffGlowAlpha, effectCount > 0 ? _maxBuffBoxWidth : 0, effectCount > 0 ? _maxBuffBoxHeight : 0, elapsedMS);
            // The buff box uses the same handle textures as the ammo box.
            _curBuffBoxBottomHandleY = _buffBoxStartPosition.Y + _curBuffBoxHeight - _ammoBoxHandleFacingRight.Height / 2f;
            _curBuffBoxRightHandleX = _buffBoxStartPosition.X + _curBuffBoxWidth - _ammoBoxHandleFacingLeft.Width / 2f;
            curBuffBoxBottomHandlePosition.X = _buffBoxStartPosition.X;
            curBuffBoxRightHandlePosition.Y = _buffBoxStartPosition.Y;

            OverrideAlienEnergyRequiredThisFrame = 0;
        }

        /// <summary>
        /// Moves a box's size toward its target; the glow flashes when it finishes opening.
        /// </summary>
        private static void GrowBox(ref float width, ref float height, ref float glowAlpha, int targetWidth, int targetHeight, float elapsedMS)
        {
            // Checked before stepping, so the glow fires only on the frame the box first reaches
            // full size, not on every frame it stays open. A zero target never counts as open.
            bool wasOpen = width >= targetWidth && height >= targetHeight && targetWidth > 0;
            float step = BOX_GROW_PER_MS * elapsedMS;
            // Width and height each move by the same step toward their targets without passing
            // them. For a target of 140 and width 135 with a 9.6 px step, the width becomes 140.
            width = width < targetWidth ? Math.Min(targetWidth, width + step) : Math.Max(targetWidth, width - step);
            height = height < targetHeight ? Math.Min(targetHeight, height + step) : Math.Max(targetHeight, height - step);
            // Continuing that example: wasOpen was false and the box is now full, so the glow
            // jumps to 1. From the next frame it fades.
            if (!wasOpen && targetWidth > 0 && width >= targetWidth && height >= targetHeight)
                glowAlpha = 1f;
            else
                glowAlpha = Math.Max(0f, glowAlpha - GLOW_FADE_PER_MS * elapsedMS);
        }

        /// <summary>
        /// One quick slot per quick-slot key, in a holder under the scroll slots at the right.
        /// </summary>
        public static void CalculateQuickSlotPositions()
        {
            // Three keys give three slots, and the slot index i matches the key's position in this
            // array.
            BindableAction[] keys = { BindableAction.QUICK_SLOT_1, BindableAction.QUICK_SLOT_2, BindableAction.QUICK_SLOT_3 };
            // Each slot places its label and item from the position it is made with, so the slots
            // are made anew at their places; a slot made before hands on its item and state.
            List<QuickSlot> oldSlots = new List<QuickSlot>(_quickSlots);
            // Slots are rebuilt, so the key labels come from the bindings in force at the time of
            // this call.
            _quickSlots.Clear();

            // The holder hangs from the bottom of the scroll-slot holder and is built from right
            // to left.
            float y = _slotHolderRightBounds.Height;
            float x = SpaceGame.SCREEN_WIDTH - _quickSlotHolderRight.Width + _LOWRESOFFSET;
            _quickSlotHolderPositions.Clear();
            // The first position is the right cap, flush with the screen's right edge.
            _quickSlotHolderPositions.Add(new Vector2(x, y));
            for (int i = 0; i < keys.Length; i++)
            {
                x -= _quickSlotHolderMiddle.Width;
                _quickSlotHolderPositions.Add(new Vector2(x, y));
                // Each slot box is centred in its middle holder piece.
                QuickSlot quickSlot = new QuickSlot(ContentHandler.SpriteFont, _slotBoxUnSelectedBounds, _slotBoxSelectedBounds,
                    new Vector2(x + (_quickSlotHolderMiddle.Width - _slotBoxUnSelectedBounds.Width) / 2, y + (_quickSlotHolderMiddle.Height - _slotBoxUnSelectedBounds.Height) / 2),
                    KeyBindingsHandler.GetBoundString(keys[i]), i);
                if (i < oldSlots.Count)
                {
                    quickSlot.SetItem(oldSlots[i].GetItem());
                    quickSlot.Active = oldSlots[i].Active;
                    quickSlot.PressedDateTime = oldSlots[i].PressedDateTime;
                    // The clicked slot is pointed at its new instance so that it does not keep a
                    // slot that was dropped.
                    if (_clickedQuickSlot == oldSlots[i])
                        _clickedQuickSlot = quickSlot;
                }
                _quickSlots.Add(quickSlot);
            }
            // The left cap comes last, so the final entry is always the holder's leftmost
            // position, which CalculateTooltipRegions reads. With three keys the list holds 5
            // positions.
            _quickSlotHolderPositions.Add(new Vector2(x - _quickSlotHolderLeft.Width, y));
        }

        /// <summary>
        /// Tooltip areas of the HUD's parts, for the hover help.
        /// </summary>
        public static void CalculateTooltipRegions()
        {
            // The list is cleared and rebuilt on each call.
            TooltipRegions.Clear();
            Vector2 offset = drawAlienEnergy ? _alienEnergyOffset : Vector2.Zero;
            TooltipRegions.Add(new TooltipRegion(new Rectangle((int)_healthStart.X, (int)_healthStart.Y, MAX_HBAR_WIDTH, _healthBarMiddleBounds.Height), TooltipRegionType.HEALTH));
            TooltipRegions.Add(new TooltipRegion(new Rectangle((int)_energyStart.X, (int)_energyStart.Y, MAX_EBAR_WIDTH, _energyBarMiddleBounds.Height), TooltipRegionType.ENERGY));
            // The ammo region covers the box at full size, whatever size the box is animated to
            // now.
            TooltipRegions.Add(new TooltipRegion(new Rectangle((int)(_ammoBoxStartPosition.X + offset.X), (int)(_ammoBoxStartPosition.Y + offset.Y), _maxAmmoBoxWidth, _maxAmmoBoxHeight), TooltipRegionType.AMMO_DISPLAY));
            // Before any buff width has been set, Math.Max falls back to the 12 px minimum.
            TooltipRegions.Add(new TooltipRegion(new Rectangle((int)(_buffBoxStartPosition.X + offset.X), (int)(_buffBoxStartPosition.Y + offset.Y), Math.Max(_maxBuffBoxWidth, _minBuffBoxWidth), _maxBuffBoxHeight), TooltipRegionType.BUFF_DISPLAY));
            TooltipRegions.Add(new TooltipRegion(new Rectangle((int)(_stomachSpriteStart.X + offset.X), (int)(_stomachSpriteStart.Y + offset.Y), _stomachSprite.Width, _stomachSprite.Height), TooltipRegionType.FULLNESS_DISPLAY));
            // The scroll-slot region runs from the left holder's start to the right edge of the
            // screen, starting from the top.
            TooltipRegions.Add(new TooltipRegion(new Rectangle((int)_slotHolderLeftStart.X, 0, (int)(SpaceGame.SCREEN_WIDTH - _slotHolderLeftStart.X), _slotHolderRightBounds.Height), TooltipRegionType.SCROLL_SLOTS));
            // The quick-slot region is added only once CalculateQuickSlotPositions has filled the
            // holder positions.
            if (_quickSlotHolderPositions.Count > 0)
            {
                Vector2 left = _quickSlotHolderPositions[_quickSlotHolderPositions.Count - 1];
                TooltipRegions.Add(new TooltipRegion(new Rectangle((int)left.X, (int)left.Y, (int)(SpaceGame.SCREEN_WIDTH - left.X), _quickSlotHolderMiddle.Height), TooltipRegionType.QUICK_SLOTS));
            }
        }
    }
}
