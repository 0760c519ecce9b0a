/*
 * Draws the HUD's status panels with one shared sprite sheet (_texture) and the static layout and
 * animation fields of NewHUD. The panels are the buff box with its status-effect timers, the
 * health, energy, stamina and battery bars, the alien-energy pips, the fullness stomach and the
 * button holder. DrawBar is the common routine that lays out a stretched middle piece, an end cap
 * and optional tick marks, and the health, energy, stamina and battery bars all go through it.
 * Several methods end and restart the caller's SpriteBatch to change shader or blend state, and
 * each restarts it with default deferred settings before returning. Most positions are written
 * into shared static scratch fields instead of locals.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Entities.Items.HeldItems.Consumables.Potions;
using SignsOfLife.Entities.Items.HeldItems;

namespace SignsOfLife.UI
{
    partial class NewHUD
    {
        /// <summary>
        /// Draws the buff box frame at its current animated size, then its two resize handles, and,
        /// once the box has reached full size, the player's displayed status-effect icons. Each
        /// icon gets a fill-style countdown and a remaining-time label.
        /// </summary>
        public static void DrawBuffBox(SpriteBatch spriteBatch)
        {
                // When the alien-energy row is visible, the whole buff box is pushed by
                // _alienEnergyOffset so it clears that row. Every draw below adds this offset.
                var drawAlienEnergyOffset = Microsoft.Xna.Framework.Vector2.Zero;
                if (NewHUD.drawAlienEnergy)
                    drawAlienEnergyOffset = NewHUD._alienEnergyOffset;

                // The glow reuses the ammo box's glow region and fades with _curBuffGlowAlpha. It
                // is skipped entirely at zero alpha.
                if (NewHUD._curBuffGlowAlpha > 0)
                    spriteBatch.Draw(NewHUD._texture, NewHUD._buffGlowPosition + drawAlienEnergyOffset, NewHUD._ammoBoxGlowBounds, Color.White * NewHUD._curBuffGlowAlpha);

                // The animated float size is truncated to whole pixels so the frame pieces line up
                // on integer coordinates.
                var width = (int)NewHUD._curBuffBoxWidth;
                var height = (int)NewHUD._curBuffBoxHeight;

                var color = Microsoft.Xna.Framework.Color.White;

                // The frame is only built when the box is larger than its minimum in both
                // dimensions. Below that, only the handles are drawn.
                if (width > NewHUD._minBuffBoxWidth && height > NewHUD._minBuffBoxHeight)
                {
                    // extraWidth and extraHeight are the spans the stretched edges must fill
                    // between the corners. For example, a width of 100 with 8-pixel-wide corners
                    // leaves 84 for each horizontal edge.
                    var extraWidth = width - NewHUD._ammoBoxBottomRightCorner.Width - NewHUD._ammoBoxBottomLeftCorner.Width;
                    var extraHeight = height - NewHUD._ammoBoxBottomRightCorner.Height - NewHUD._ammoBoxTopRightCorner.Height;

                    // Only three corners are placed: bottom-left, bottom-right and top-right. The
                    // top-left is left to the edges and handles.
                    NewHUD.curBuffBoxBottomLeftCornerPosition.X = NewHUD._buffBoxStartPosition.X;
                    NewHUD.curBuffBoxBottomLeftCornerPosition.Y = NewHUD._buffBoxStartPosition.Y + height - NewHUD._ammoBoxBottomLeftCorner.Height;

                    NewHUD.curBuffBoxBottomRightCornerPosition.X = NewHUD._buffBoxStartPosition.X + width - NewHUD._ammoBoxBottomRightCorner.Width;
                    NewHUD.curBuffBoxBottomRightCornerPosition.Y = NewHUD._buffBoxStartPosition.Y + height - NewHUD._ammoBoxBottomRightCorner.Height;

                    NewHUD.curBuffBoxTopRightCornerPosition.X = NewHUD._buffBoxStartPosition.X + width - NewHUD._ammoBoxBottomRightCorner.Width;
                    NewHUD.curBuffBoxTopRightCornerPosition.Y = NewHUD._buffBoxStartPosition.Y;

                    spriteBatch.Draw(NewHUD._texture, NewHUD.curBuffBoxBottomLeftCornerPosition + drawAlienEnergyOffset, NewHUD._ammoBoxBottomLeftCorner, color);

                    spriteBatch.Draw(NewHUD._texture, NewHUD.curBuffBoxBottomRightCornerPosition + drawAlienEnergyOffset, NewHUD._ammoBoxBottomRightCorner, color);

                    spriteBatch.Draw(NewHUD._texture, NewHUD.curBuffBoxTopRightCornerPosition + drawAlienEnergyOffset, NewHUD._ammoBoxTopRightCorner, color);

                    NewHUD.curBuffBoxLeftVertStartPosition.X = NewHUD._buffBoxStartPosition.X;
                    NewHUD.curBuffBoxLeftVertStartPosition.Y = NewHUD._buffBoxStartPosition.Y + NewHUD._ammoBoxTopRightCorner.Height;

                    // The side edges are scaled by extraHeight vertically and by 1 horizontally,
                    // so each source strip is stretched down the gap between the top and bottom
                    // corners.
                    NewHUD.curBuffLeftVertScale.X = 1;
                    NewHUD.curBuffLeftVertScale.Y = extraHeight;

                    spriteBatch.Draw(NewHUD._texture, NewHUD.curBuffBoxLeftVertStartPosition + drawAlienEnergyOffset, NewHUD._ammoBoxLeftVert, color, 0, Vector2.Zero, NewHUD.curBuffLeftVertScale, SpriteEffects.None, 0);

                    NewHUD.curBuffBoxRightVertStartPosition.X = NewHUD._buffBoxStartPosition.X + width - NewHUD._ammoBoxRightVert.Width;
                    NewHUD.curBuffBoxRightVertStartPosition.Y = NewHUD._buffBoxStartPosition.Y + NewHUD._ammoBoxTopRightCorner.Height;

                    NewHUD.curBuffRightVertScale.X = 1;
                    NewHUD.curBuffRightVertScale.Y = extraHeight;

                    spriteBatch.Draw(NewHUD._texture, NewHUD.curBuffBoxRightVertStartPosition + drawAlienEnergyOffset, NewHUD._ammoBoxRightVert, color, 0, Vector2.Zero, NewHUD.curBuffRightVertScale, SpriteEffects.None, 0);

                    // Both horizontal edges start right after the bottom-left corner's width and
                    // are scaled by extraWidth.
                    NewHUD.curBuffBoxTopHorizStartPosition.X = NewHUD._buffBoxStartPosition.X + NewHUD._ammoBoxBottomLeftCorner.Width;
                    NewHUD.curBuffBoxTopHorizStartPosition.Y = NewHUD._buffBoxStartPosition.Y;
                    
                    NewHUD.curBuffTopHorizScale.X = extraWidth;
                    NewHUD.curBuffTopHorizScale.Y = 1;

                    spriteBatch.Draw(NewHUD._texture, NewHUD.curBuffBoxTopHorizStartPosition + drawAlienEnergyOffset, NewHUD._ammoBoxTopHoriz, color, 0, Vector2.Zero, NewHUD.curBuffTopHorizScale, SpriteEffects.None, 0);

                    NewHUD.curBuffBoxBottomHorizStartPosition.X = NewHUD._buffBoxStartPosition.X + NewHUD._ammoBoxBottomLeftCorner.Width;
                    // The bottom edge is anchored so that its bottom lines up with the box's
                    // bottom, at start.Y + height minus the edge's own height.
                    NewHUD.curBuffBoxBottomHorizStartPosition.Y = NewHUD._buffBoxStartPosition.Y + height - NewHUD._ammoBoxBottomHoriz.Height;

                    NewHUD.curBuffBottomHorizScale.X = extraWidth;
                    NewHUD.curBuffBottomHorizScale.Y = 1;

                    spriteBatch.Draw(NewHUD._texture, NewHUD.curBuffBoxBottomHorizStartPosition + drawAlienEnergyOffset, NewHUD._ammoBoxBottomHoriz, color, 0, Vector2.Zero, NewHUD.curBuffBottomHorizScale, SpriteEffects.None, 0);
                }

                //handles
                NewHUD.curBuffBoxBottomHandlePosition.Y = (int)NewHUD._curBuffBoxBottomHandleY;
                // Only one coordinate of each handle is driven by its animated value here. The
                // other coordinate keeps whatever was stored in the field before.
                NewHUD.curBuffBoxRightHandlePosition.X = (int)NewHUD._curBuffBoxRightHandleX;
                spriteBatch.Draw(NewHUD._texture, NewHUD.curBuffBoxBottomHandlePosition + drawAlienEnergyOffset, NewHUD._ammoBoxHandleFacingRight, color);
                spriteBatch.Draw(NewHUD._texture, NewHUD.curBuffBoxRightHandlePosition + drawAlienEnergyOffset, NewHUD._ammoBoxHandleFacingLeft, color);

                // Icons appear only once both current dimensions have reached their maximums, so
                // they never spill out of a box that is still growing or shrinking.
                if (NewHUD._curBuffBoxHeight >= NewHUD._maxBuffBoxHeight && NewHUD._curBuffBoxWidth >= NewHUD._maxBuffBoxWidth)
                {
                    //first draw the status icons in grayscale
                    spriteBatch.End();
                    // Every shader parameter is set to 1 before the batch restarts with
                    // GrayscaleFX, so this first pass paints every icon fully in grayscale.
                    Graphics.GrayscaleFX.Parameters["Grayscale"].SetValue(1f);
                    Graphics.GrayscaleFX.Parameters["R"].SetValue(1f);
                    Graphics.GrayscaleFX.Parameters["G"].SetValue(1f);
                    Graphics.GrayscaleFX.Parameters["B"].SetValue(1f);
                    Graphics.GrayscaleFX.Parameters["HueAmount"].SetValue(1f);
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, Graphics.GrayscaleFX);

                    // The count is read once and used for both passes, so the grey and colour
                    // passes cover the same list indices.
                    var count = SpaceGame._playerEntity.DisplayingStatusEffectTypes.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // Effect types whose sprite lookup returns Rectangle.Empty get no icon,
                        // but their slot index still advances the 28-pixel spacing.
                        var spriteBounds = Graphics.GetStatusEffectSprite(SpaceGame._playerEntity.DisplayingStatusEffectTypes[i]);
                        if (spriteBounds != Rectangle.Empty)
                        {
                            // Icon slots start 10 pixels in and 8 pixels down from the box start
                            // and step 28 pixels to the right per index. Only the vertical part of
                            // the alien-energy offset is added here.
                            spriteBatch.Draw(_texture, new Vector2(_buffBoxStartPosition.X + 10 + 28 * i, _buffBoxStartPosition.Y + 8 + drawAlienEnergyOffset.Y),
                                new Microsoft.Xna.Framework.Rectangle(spriteBounds.X, spriteBounds.Y, spriteBounds.Width, spriteBounds.Height), Color.White);
                        }
                    }
                    // The grayscale pass is closed, and the colour pass restarts the batch with no
                    // effect and the default blend.
                    spriteBatch.End();

                    spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

                    for (int i = 0; i < count; i++)
                    {
                        var spriteBounds = Graphics.GetStatusEffectSprite(SpaceGame._playerEntity.DisplayingStatusEffectTypes[i]);
                        if (spriteBounds != Rectangle.Empty)
                        {
                            StatusEffect effect = null;
                            // The loop does not stop at the first hit, so if several active
                            // effects share the type, the last one in _statusEffects supplies the
                            // timing.
                            foreach (StatusEffect effectItem in SpaceGame._playerEntity._statusEffects) //Looking for the status effect in their list
                            {
                                if (effectItem.EffectType == SpaceGame._playerEntity.DisplayingStatusEffectTypes[i])
                                    effect = effectItem;
                            }

                            // These defaults make an effect with no matching entry draw fully in
                            // colour with no timer, because coveringPixelCount stays 0 and the
                            // durations stay equal.
                            float progressCoefficient = 1;
                            int coveringPixelCount = 0;
                            int durationNumber = 0;
                            int maxDuration = 0;
                            if (effect != null)
                            {
                                durationNumber = (int)effect.Duration;
                                maxDuration = (int)effect.MaxDuration;
                                // The coefficient is the elapsed fraction. For example, Duration
                                // 3000 of MaxDuration 12000 gives 0.75, so a 24-pixel-high icon
                                // has its top 18 pixels left grey.
                                progressCoefficient = 1 - (effect.Duration / effect.MaxDuration);
                                coveringPixelCount = (int)(spriteBounds.Height * progressCoefficient);
                            }

                            // This uses the same slot position as the grayscale pass, so the
                            // colour layer sits exactly over the grey icon.
                            var originalPosition = new Vector2(_buffBoxStartPosition.X + 10 + 28 * i, _buffBoxStartPosition.Y + 8 + drawAlienEnergyOffset.Y);

                            //draw the sprite except for the covering parts
                            spriteBatch.Draw(_texture, new Vector2(originalPosition.X, originalPosition.Y + coveringPixelCount),
                                new Microsoft.Xna.Framework.Rectangle(spriteBounds.X, spriteBounds.Y + coveringPixelCount, spriteBounds.Width, spriteBounds.Height - coveringPixelCount), Color.White);
                            // The colour draw above starts coveringPixelCount rows lower in both
                            // screen and sprite sheet, so only the unexpired bottom part is
                            // recoloured. The timer shows once time has visibly elapsed or the
                            // truncated durations differ. If effect were null, both durations
                            // would be 0 and coveringPixelCount 0, so effect is non-null inside
                            // this block.
                            if (coveringPixelCount > 0 || durationNumber != maxDuration)
                            {
                                var until = "";
                                // Duration is divided by 1000 and truncated, and the thresholds of
                                // 60 and 3600 then choose seconds, minutes or hours.
                                var time = (int)(effect.Duration / 1000);
                                var unit = "";
                                if (time < 60)
                                {
                                    // Seconds are shown plus one, so a remaining 4.5 gives time 4
                                    // and displays "5". The label never reads 0 while the effect
                                    // is running.
                                    until = (time + 1).ToString() ?? "";
                                    unit = "";
                                }
                                else if (time < 3600)
                                {
                                    // Minutes use integer division, so 150 seconds shows "2m".
                                    until = (time / 60).ToString() ?? "";
                                    unit = "m";
                                }
                                else
                                {
                                    // Hours are rounded up, so 5400 seconds gives 1.5, which shows
                                    // "2h".
                                    until = Math.Ceiling(time / 3600f).ToString() ?? "";
                                    unit = "h";
                                }
                                var untilSize = ContentHandler.SpriteFontMedium.MeasureString(until);
                                var unitSize = ContentHandler.SpriteFontMedium.MeasureString(unit);
                                var untilUnitSize = untilSize + unitSize;
                                // The number and its unit are centred as one string across the
                                // icon's width. The vertical centring uses only the number's
                                // height.
                                var untilPosition = new Vector2((int)(originalPosition.X + spriteBounds.Width / 2 - untilUnitSize.X / 2), (int)(originalPosition.Y + spriteBounds.Height / 2 - untilSize.Y / 2));
                                Graphics.DrawString(spriteBatch, until, untilPosition, DrawStringParams.Create(false, Color.White, ContentHandler.SpriteFontMedium, ""));
                                // The unit is drawn right after the number and shifted down by the
                                // height difference, so both share a bottom edge.
                                Graphics.DrawString(spriteBatch, unit, untilPosition + new Vector2((int)untilSize.X, (int)(untilSize.Y - unitSize.Y)), DrawStringParams.Create(false, Color.White, ContentHandler.SpriteFontMedium, ""));
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// Draws the holder frame, the depleted-battery overlay, the health, energy, stamina and
        /// battery bars, the grey bars for recently lost health and energy, the alien-energy pips
        /// with their max bracket, and the required-energy markers. It also clears the per-frame
        /// alien-energy override.
        /// </summary>
        public static void DrawHealthAndEnergy(SpriteBatch spriteBatch)
        {
            // The holder sprite has a separate variant with room for the alien-energy row.
            if (NewHUD.drawAlienEnergy)
                spriteBatch.Draw(NewHUD._texture, NewHUD._healthAndEnergyHolderStart, NewHUD._healthAndEnergyHolder_withAlienEnergyBounds, Color.White);
            else
                spriteBatch.Draw(NewHUD._texture, NewHUD._healthAndEnergyHolderStart, NewHUD._healthAndEnergyHolderBounds, Color.White);

            // The depleted overlay shows with no battery at all, or with a NewBattery whose charge
            // is at or below zero. It fades with _batteryDepletedAlpha.
            if (SpaceGame._playerEntity.Equipment.Battery == null || (SpaceGame._playerEntity.Equipment.Battery is NewBattery && (SpaceGame._playerEntity.Equipment.Battery as NewBattery).BatteryCharge <= 0)) 
                spriteBatch.Draw(NewHUD._texture , NewHUD._healthAndEnergyHolderStart, NewHUD._batteryDepletedOverlayBounds, Color.White * _batteryDepletedAlpha);
            
            //draw health and energy bars
            float healthPercent = NewHUD._activePlayerEntity.Health / NewHUD._activePlayerEntity.MaxHealth;
            float energyPercent = NewHUD._activePlayerEntity.Energy / NewHUD._activePlayerEntity.MaxEnergy;

            float rawBatteryChargePercent = 0;
            float batteryCharge = 0;
            float batteryCapacity = 0;
            // Any equipped battery that is not a NewBattery leaves charge, capacity and percent at
            // 0, so its bar draws empty.
            var battery = _activePlayerEntity.Equipment.Battery as NewBattery;
            if (battery != null)
            {
                batteryCharge = battery.BatteryCharge;
                batteryCapacity = battery.BatteryCapacity;
                rawBatteryChargePercent = battery.BatteryCharge / battery.BatteryCapacity;
            }

            int drawWidth = (int)Math.Ceiling(healthPercent * MAX_HBAR_WIDTH);
            int drawEneryBarWidth = (int)Math.Ceiling(energyPercent * MAX_EBAR_WIDTH);

            // Display health is capped to MaxHealth before it is used. This keeps the percent from
            // exceeding 1 after MaxHealth drops.
            if (_curDisplayHealth > _activePlayerEntity.MaxHealth)
                _curDisplayHealth = _activePlayerEntity.MaxHealth;

            //health bar
            var displayHealthPercent = _curDisplayHealth / _activePlayerEntity.MaxHealth; //this only shows damage taken. 
            if (displayHealthPercent > 1f)
                displayHealthPercent = 1f;

            var displayHealthWidth = (int)Math.Ceiling(displayHealthPercent * MAX_HBAR_WIDTH);


            var healthGradiationInterval = 20;
            // The health bar length follows _curDisplayHealth, but its tick count comes from the
            // real MaxHealth. At an interval of 20, a MaxHealth of 100 gives 5 ticks.
            DrawBar(spriteBatch, _healthBarMiddleBounds, _healthBarEndBounds, _healthStart, displayHealthPercent, displayHealthWidth, MAX_HBAR_WIDTH, Color.White, 
                (int)_activePlayerEntity.Health, (int)_activePlayerEntity.MaxHealth, true, healthGradiationInterval, _healthBarGradientSpecularBounds);

            var displayEnergyPercent = _curDisplayEnergy / _activePlayerEntity.MaxEnergy; 
            if (displayEnergyPercent > 1f)
                displayEnergyPercent = 1f;

            var displayEnergyWidth = (int)Math.Ceiling(displayEnergyPercent * MAX_EBAR_WIDTH);

            var energyGradiationInterval = 20;
            DrawBar(spriteBatch, _energyBarMiddleBounds, _energyBarEndBounds, _energyStart, displayEnergyPercent, displayEnergyWidth, MAX_EBAR_WIDTH, Color.White, 
                (int)_activePlayerEntity.Energy, (int)_activePlayerEntity.MaxEnergy, true, energyGradiationInterval, _energyBarGradientSpecularBounds);
            
            var displayStaminaPercent = _curDisplayStamina / _activePlayerEntity.MaxStamina; 
            if (displayStaminaPercent > 1f)
                displayStaminaPercent = 1f;

            var displayStaminaWidth = (int)Math.Ceiling(displayStaminaPercent * MAX_SBAR_WIDTH);

            var staminaGradiationInterval = 20;
            DrawBar(spriteBatch, _staminaBarMiddleBounds, _staminaBarEndBounds, _staminaStart, displayStaminaPercent, displayStaminaWidth, MAX_SBAR_WIDTH, Color.White, 
                (int)_activePlayerEntity.Stamina, (int)_activePlayerEntity.MaxStamina, true, staminaGradiationInterval, _staminaBarGradientSpecularBounds);

            //draw battery charge
            var posBatteryChargePercent = 0f;
            if (rawBatteryChargePercent > 0)
                posBatteryChargePercent = rawBatteryChargePercent;
            if (posBatteryChargePercent > 1)
                posBatteryChargePercent = 1;

            var batteryChargeWidth = (int)Math.Ceiling(posBatteryChargePercent * MAX_SBAR_WIDTH);

            DrawBar(spriteBatch, _batteryChargeBarMiddleBounds, _batteryChargeBarEndBounds, _batteryChargeStart, posBatteryChargePercent, batteryChargeWidth, MAX_BCHARGE_WIDTH, Color.White,
                (int)batteryCharge, (int)batteryCapacity, true, staminaGradiationInterval, _batteryChargeBarGradientSpecularBounds);

            //draw alien energy
            if (NewHUD.drawAlienEnergy)
            {
                // k is shared between the two loops, so filled pips come first and empty pips
                // continue from the first unfilled index. Both step 10 pixels apart, up to
                // MaxAlienEnergy in total.
                var k = 0;
                for (; k < _activePlayerEntity.AlienEnergy; k++)
                spriteBatch.Draw(_texture, NewHUD._alienEnergyStart + new Vector2(10 * k, 0), NewHUD._alienEnergyPipBounds, Color.White);
                for (; k < _activePlayerEntity.MaxAlienEnergy; k++)
                spriteBatch.Draw(_texture, NewHUD._alienEnergyStart + new Vector2(10 * k, 0), NewHUD._alienEnergyPipEmptyBounds, Color.White);
            }

            // These caps run after drawing, so a display value above its maximum is corrected for
            // the next frame. In this frame its percent was already clamped to 1.
            if (_curDisplayHealth > _activePlayerEntity.MaxHealth)
                _curDisplayHealth = _activePlayerEntity.MaxHealth;

            if (_curDisplayEnergy > _activePlayerEntity.MaxEnergy)
                _curDisplayEnergy = _activePlayerEntity.MaxEnergy;

            if (_curDisplayStamina > _activePlayerEntity.MaxStamina)
                _curDisplayStamina = _activePlayerEntity.MaxStamina;

            // When display health still exceeds actual health, a grey bar covers the lost part.
            // For example, with MaxHealth 100, Health 60, display 80 and a 200-pixel bar, it
            // starts 120 pixels in and is 41 pixels wide.
            if (_curDisplayHealth > _activePlayerEntity.Health)
            { //draw negative health numbers
                var maxDisplayHealth = _curDisplayHealth;
                var dif = (maxDisplayHealth - _activePlayerEntity.Health) / _activePlayerEntity.MaxHealth * MAX_HBAR_WIDTH;
                var negWidth = (int)dif;
                var negStartX = (int)(_healthStart.X + drawWidth);
                // Passing amountPercent 0 and gradiated false makes DrawBar draw only the tinted
                // middle and end, with no tick marks.
                DrawBar(spriteBatch, _healthBarMiddleBounds, _healthBarEndBounds, new Vector2(negStartX, _healthStart.Y), 0, negWidth + 1, MAX_HBAR_WIDTH, Color.Gray, 
                    (int)_activePlayerEntity.Health, (int)_activePlayerEntity.MaxHealth, false, healthGradiationInterval, _healthBarGradientSpecularBounds);
            }

            if (_curDisplayEnergy > _activePlayerEntity.Energy)
            {
                //draw negative energy numbers
                var maxDisplayEnergy = _curDisplayEnergy;
                var dif = (maxDisplayEnergy - _activePlayerEntity.Energy) / _activePlayerEntity.MaxEnergy * MAX_EBAR_WIDTH;
                var negWidth = (int)dif;
                var negStartX = (int)(_energyStart.X + drawEneryBarWidth);
                // The energy loss bar is skipped when the difference truncates to 0 pixels, unlike
                // the health version.
                if (negWidth > 0)
                    DrawBar(spriteBatch, _energyBarMiddleBounds, _energyBarEndBounds, new Vector2(negStartX, _energyStart.Y), 0, negWidth + 1, MAX_EBAR_WIDTH, Color.Gray, 
                        (int)_activePlayerEntity.Energy, (int)_activePlayerEntity.MaxEnergy, false,energyGradiationInterval, _energyBarGradientSpecularBounds);
            }

            // This width is used as the horizontal scale of the middle piece of the bracket under
            // the pips, so the bracket grows with MaxAlienEnergy.
            var maxAlienEnergyAdjust = _alienEnergyPipBounds.Width * _activePlayerEntity.MaxAlienEnergy - _maxBarEndBounds.Width + 4; //this 4 is from the 0 0 0 1 links

            if (drawAlienEnergy)
                spriteBatch.Draw(_texture, _maxAlienEnergyStart, NewHUD._maxBarMiddleBounds, Color.White, 0, Vector2.Zero, new Vector2(maxAlienEnergyAdjust, 1), SpriteEffects.None, 0);
            
            // The bracket's end cap is placed where the stretched middle ends, 8 pixels below the
            // pip row.
            if (drawAlienEnergy)
                spriteBatch.Draw(_texture, new Vector2(_maxAlienEnergyStart.X + maxAlienEnergyAdjust, _alienEnergyStart.Y + 8), NewHUD._maxBarEndBounds, Color.White);

            if (_showEnergyRequiredBar)
            {
                // The required-energy marker is placed at the same fraction of the bar width that
                // _energyRequired is of MaxEnergy, 3 pixels above the bar.
                var xOffset = (int)Math.Ceiling(_energyRequired / _activePlayerEntity.MaxEnergy * MAX_EBAR_WIDTH);
                spriteBatch.Draw(_texture, _energyStart + new Vector2(xOffset, -3), _barCoverBounds, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            }

            // The glow needs additive blending, so the batch is ended and restarted around it and
            // then reopened with default settings.
            if (drawAlienEnergy && (_showAlienEnergyRequiredBar || _energyPulseValue > 0 || OverrideAlienEnergyRequiredThisFrame > 0))
            {
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null);

                // Glowing pips show the held item's requirement. A positive override for this
                // frame takes precedence, even when nothing is held.
                var num = 0;
                if (SpaceGame._playerEntity.HeldItem != null)
                    num = _energyRequired;
                if (OverrideAlienEnergyRequiredThisFrame > 0)
                    num = OverrideAlienEnergyRequiredThisFrame;

                for (int i = 0; i < num; i++)
                {
                    var intensity = 0.75f;
                    // Required pips glow dimmer, at 0.55 instead of 0.75, when the player has no
                    // alien energy at all.
                    if (SpaceGame._playerEntity.AlienEnergy == 0)
                        intensity = 0.55f;
                    spriteBatch.Draw(NewHUD._texture, NewHUD._alienEnergyStart + new Vector2(10 * i, 0), NewHUD._alienEnergyPipGlowBounds, Color.White * intensity);
                }

                // The pulse lights every pip up to MaxAlienEnergy, scaled by _energyPulseValue. It
                // adds to any requirement glow already drawn on the same pip.
                if (_energyPulseValue > 0)
                    for (int i = 0; i < _activePlayerEntity.MaxAlienEnergy; i++)
                    {
                        spriteBatch.Draw(NewHUD._texture, NewHUD._alienEnergyStart + new Vector2(10 * i, 0), NewHUD._alienEnergyPipGlowBounds, Color.White * 0.55f * _energyPulseValue);
                    }

                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);
            }
            // The override lasts for one call only, so callers must set it again every frame
            // before this method runs.
            OverrideAlienEnergyRequiredThisFrame = 0;
        }

        /// <summary>
        /// Draws the stomach icon and fills it from the bottom up by the player's fullness, faded
        /// by _fullnessOpacity and shifted with the buff box when alien energy is shown.
        /// </summary>
        public static void DrawFullness(SpriteBatch spriteBatch)
        {
            var curOffset = Vector2.Zero;
            if (drawAlienEnergy)
            {
                curOffset = _alienEnergyOffset;
            }

            if (_fullnessOpacity > 0)
            {
                spriteBatch.Draw(_texture, _stomachSpriteStart + curOffset, NewHUD._stomachSprite, Color.White * _fullnessOpacity);

                int rawStomachBarHeight = (int)_stomachBarSprite.Height;

                float filledPercent = SpaceGame._playerEntity.FullnessPercent;
                // The fill height is truncated. For example, a 30-pixel bar at 0.5 fullness gives
                // 15 pixels, drawn 15 pixels down from the sprite sheet row 15 pixels below the
                // bar's top.
                var filledPixels = (int)(rawStomachBarHeight * filledPercent);

                spriteBatch.Draw(_texture, _stomachSpriteStart + new Vector2(0, rawStomachBarHeight - filledPixels) + curOffset,
                    new Rectangle(_stomachBarSprite.X, _stomachBarSprite.Y + _stomachBarSprite.Height - filledPixels,
                        _stomachBarSprite.Width, filledPixels), Color.White * _fullnessOpacity);
            }
        }

        /// <summary>
        /// Draws a bar of the given pixel width from a middle piece scaled horizontally and an end
        /// cap, optionally with a tick every gradiationInterval units of rawMaxValue. It writes to
        /// the shared static adjustedEndBounds and tempVector.
        /// </summary>
        public static void DrawBar(SpriteBatch spriteBatch, Rectangle middleBounds, Rectangle endBounds, Vector2 start, float amountPercent, int width, int maxWidth, Color color, int rawValue, int rawMaxValue, bool gradiated, int gradiationInterval, Rectangle gradientBounds)
        {
            // A positive amount that rounds to zero width still shows one pixel.
            if (amountPercent > 0 && width <= 0)
                width = 1;

            var middleWidth = width - endBounds.Width;
            adjustedEndBounds = endBounds;
            // When the bar is shorter than the end cap, the cap is cropped from its left side. For
            // example, a 6-pixel cap at width 4 gives middleWidth -2, so the source starts 2
            // pixels further right and is 4 wide.
            if (middleWidth < 0) //sanitize for width less than the end piece. Make the end piece appear is if its "morphing" into the shape instead.
            {
                var adjustedX = endBounds.X - middleWidth;
                var adjustedWidth = endBounds.Width + middleWidth;
                adjustedEndBounds.X = adjustedX;
                adjustedEndBounds.Y = endBounds.Y;
                adjustedEndBounds.Width = adjustedWidth;
                adjustedEndBounds.Height = endBounds.Height;
                middleWidth = 0;
            }

            tempVector.X = middleWidth;
            tempVector.Y = 1;

            if (middleWidth > 0)
                spriteBatch.Draw(_texture, start, middleBounds, color, 0, Vector2.Zero, tempVector, SpriteEffects.None, 0);

            // The end cap sits right after the stretched middle, so the total drawn width equals
            // width once it is at least the cap's width.
            tempVector.X = start.X + middleWidth;
            tempVector.Y = start.Y;
            spriteBatch.Draw(_texture, tempVector, adjustedEndBounds, color);

            if (gradiated && rawMaxValue > 0)
            {
                // The tick count is rounded up and the spacing uses integer division. For example,
                // rawMaxValue 100 at interval 20 gives 5 ticks, 30 pixels apart on a 150-pixel
                // bar.
                var numGradiations = (int)Math.Ceiling(rawMaxValue / (double)gradiationInterval);
                var drawGradationAmount = maxWidth / numGradiations;
                for (int i = 0; i < numGradiations; i++)
                {
                    var gradAmount = (i + 1) * drawGradationAmount;
                    // Ticks are centred 3 pixels left of each step and drawn only when the step
                    // plus 6 fits inside the current width. On a bar 100 pixels wide with 30-pixel
                    // spacing, that gives ticks at 27, 57 and 87.
                    if (gradAmount + 6 < width)
                        spriteBatch.Draw(_texture, start + new Vector2(gradAmount - 3, 0), gradientBounds, color);
                }
            }
        }

        /// <summary>
        /// Draws the three-part button holder, then each HUD button with its hover and press
        /// highlights.
        /// </summary>
        public static void DrawHUDButtons(SpriteBatch spriteBatch)
        {
            SpriteEffects buttonHolderBarEffects = SpriteEffects.None;
            // Below a horizontal resolution of 1280, all three holder pieces are mirrored.
            if (SignsOfLife.IO.Settings.ResolutionX < 1280)
                buttonHolderBarEffects = SpriteEffects.FlipHorizontally;
            spriteBatch.Draw(_texture, _buttonHolderLeftStart, _buttonHolderLeftBounds, Color.White, 0, Vector2.Zero, 1, buttonHolderBarEffects, 0);
            // The middle piece is stretched horizontally by _buttonHolderMiddleWidth between the
            // fixed left and right pieces.
            spriteBatch.Draw(_texture, _buttonHolderMiddleStart, _buttonHolderMiddleBounds, Color.White, 0, Vector2.Zero, new Vector2(_buttonHolderMiddleWidth, 1), buttonHolderBarEffects, 0);
            spriteBatch.Draw(_texture, _buttonHolderRightStart, _buttonHolderRightBounds, Color.White, 0, Vector2.Zero, 1, buttonHolderBarEffects, 0);

            foreach (var button in _hudButtons)
            {
                spriteBatch.Draw(_texture, button.Position, button.SpriteBounds, Color.White);
                if (button._hoverAlpha > 0)
                {
                    // Hover and press overlays are offset 8 pixels up and to the left of the
                    // button, and each fades with its own alpha. The press overlay draws over the
                    // hover overlay.
                    spriteBatch.Draw(_texture, new Vector2(button.Position.X - 8, button.Position.Y - 8), button._hoverBounds, Color.White * button._hoverAlpha);
                }
                if (button._activeAlpha > 0)
                {
                    spriteBatch.Draw(_texture, new Vector2(button.Position.X - 8, button.Position.Y - 8), button._pressBounds, Color.White * button._activeAlpha);
                }
            }
        }

        /// <summary>
        /// Raises the circle display time to length if length is larger. A shorter request never
        /// cuts an existing one short.
        /// </summary>
        public static void ShowCircle(float length)
        {
            if (length > _showCircleTime)
                _showCircleTime = length;
        }
    }
}
