/*
 * Draws the player's HUD each frame in several SpriteBatch passes: the ammo box, buffs,
 * health/energy and any HUD buttons first, then inventory and quick slots under
 * Graphics.ColorShader, then fullness, floating damage text, item popups, screen effects and the
 * crosshair. Between these draws it picks the one thing under the mouse and stores it in
 * _hoveringWrapper, checking a fixed priority order, and that result decides whether the crosshair
 * may show. The crosshair appears only after _curEnableCrosshairTimeRemaining counts down to zero,
 * and a gun's charge ring is drawn in its own scissor-clipped pass. DrawAmmoBox assembles a
 * resizable frame from corner and edge regions of one texture.
 */
using System;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Prefabs;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Maps;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities.HeldItems.Guns;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables.Potions;
using SignsOfLife.Exceptions;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using FontStashSharp;

namespace SignsOfLife.UI
{
	/// <summary>
	/// Handles all clients drawings of HUD.
	/// </summary>
	internal partial class NewHUD
	{
		/// <summary>
		/// Draw the specified hud. Takes in a SpriteBatch
		/// </summary>
		/// <param name="spriteBatch">Sprite batch.</param>
		public static void Draw(SpriteBatch spriteBatch)
		{
			// First pass uses deferred sorting with default states, so sprites are submitted in
			// call order when End is reached.
			spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
			DrawAmmoBox(spriteBatch);
			DrawBuffBox(spriteBatch);
			DrawHealthAndEnergy(spriteBatch);
			// HUD buttons are drawn only when the list holds at least one.
			if (_hudButtons.Count > 0)
			{
				DrawHUDButtons(spriteBatch);
			}
			spriteBatch.End();

			// Immediate sort mode submits each sprite as Draw is called, so any shader state
			// changed between draws applies to the sprites drawn after it.
			spriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null, Graphics.ColorShader);

			DrawSlots(spriteBatch);
			DrawQuickSlots(spriteBatch);

			spriteBatch.End();

			// This third pass stays open through the popups, screen effects and crosshair ticks
			// until the End call after the crosshair logic.
			spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);

			DrawFullness(spriteBatch);

			foreach (FloatingText floatingText in _floatingDamages)
			{
				floatingText.Draw(spriteBatch);
			}


			// Reset every frame and set again only by the popup checks below. For the scroll slot
			// it becomes true whenever the popup flag is set with a menu open, even if _infoSlot
			// is null.
			_displayingItemDetails = false;
			if (SpaceGame._playerEntity.IsMenuOpen && _displayScrollSlotPopup)
			{
				_displayingItemDetails = true;
				if (_infoSlot != null)
				{
					_scrollSlotItemDetailPopup.Item = _infoSlot.SelectedItem;
					_scrollSlotItemDetailPopup.DrawScrollSlot(spriteBatch, _infoSlot, ContentHandler.SpriteFont);
				}
			}
			// The quick slot popup is drawn, and the flag set, only when the clicked slot actually
			// holds an item.
			if (SpaceGame._playerEntity.IsMenuOpen && _clickedQuickSlot != null && _displayQuickSlotPopup)
			{
				if (_clickedQuickSlot.GetItem() != null)
				{
					_displayingItemDetails = true;
					_scrollSlotItemDetailPopup.Item = _clickedQuickSlot.GetItem();
					_scrollSlotItemDetailPopup.DrawQuickSlot(spriteBatch, _clickedQuickSlot, ContentHandler.SpriteFont);
				}
			}

			DrawScreenFX(spriteBatch);

			// The raw mouse coordinates serve the screen-space UI hit tests and the crosshair; the
			// global position is used for hit tests against world entities and tiles.
			Vector2 mousePosition = new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
			Vector2 mousePositionGlob = GameInput.GetGlobalMousePosition();

            // Hover resolution runs as a chain in which the first match wins: UI element, then HUD
            // button, then quick slot, then scroll slot, then item detail popup. Clearing first
            // ensures no target from last frame survives.
            _hoveringWrapper.Clear();
            UIElement uie = SpaceGame._hud.getUIElementAtPoint(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
			if (uie != null)
			{
				_hoveringWrapper.SetHovering(uie);
			}
			else
			{
				HUDButton button = GetHUDButtonAtPoint(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
				if (button != null)
				{
					_hoveringWrapper.SetHovering(button);
				}
				else
				{
					QuickSlot clickedSlot = GetQuickSlotAtPoint(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
					if (clickedSlot != null)
					{
						_hoveringWrapper.SetHovering(clickedSlot);
					}
					else
					{
						NewScrollSlot state = GetScrollSlotAtPoint(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
						if (state != null)
						{
							_hoveringWrapper.SetHovering(state);
						}
						else
						{
							ItemDetailPopup clickedPopup = SpaceGame._hud.GetItemDetailAtPoint(GameInput._currentMouseState.X, GameInput._currentMouseState.Y, SpaceGame._hud, SpaceGame._playerEntity._map);
							if (clickedPopup != null)
							{
								_hoveringWrapper.SetHovering(clickedPopup);
							}
						}
					}
				}
			}

			// World targets are tried only when no UI target claimed the mouse, and only when the
			// player has a current chunk: mobs first, then dropped items, then static prefabs.
			// Each loop stops at its first hit.
			if (SpaceGame._playerEntity.CurChunk != null)
			{
				if (!_hoveringWrapper.IsHovering())
				{
					foreach (LivingEntity xe in SpaceGame._playerEntity.CurChunk.NearbyMobs)
					{
						if (xe.IsAtPointSemiOptimized(mousePositionGlob))
						{
							_hoveringWrapper.SetHovering(xe);
							break;
						}
					}
				}
				if (!_hoveringWrapper.IsHovering())
				{
					foreach (InventoryItem xe in SpaceGame._playerEntity.CurChunk.NearbyItems)
					{
						if (xe.IsAtPointInWorld(xe._map, mousePositionGlob))
						{
							_hoveringWrapper.SetHovering(xe);
							break;
						}
					}
				}
				if (!_hoveringWrapper.IsHovering())
				{
					foreach (StaticPrefab xe in SpaceGame._playerEntity.CurChunk.NearbyStaticPrefabs)
					{
						if (xe.IsAtPointPreciseSlow(mousePositionGlob))
						{
							_hoveringWrapper.SetHovering(xe);
							break;
						}
					}
				}
			}
			// The tile under the mouse is the last resort and counts only when it is not air.
			if (!_hoveringWrapper.IsHovering())
			{
				IntPoint tile = Map.GetTileLocAtPoint(mousePositionGlob);
				if (!SpaceGame._playerEntity._map.GetTileSafe(tile.X, tile.Y).IsAir())
				{
					_hoveringWrapper.SetHovering(tile);
				}
			}

			// UsingCrosshairs is cleared every frame and set to true only on a frame where the
			// crosshair is actually drawn.
			UsingCrosshairs = false;
			if (SpaceGame._playerEntity != null && SpaceGame._playerEntity.HeldItem != null)
			{
				Gun gun = SpaceGame._playerEntity.HeldItem as Gun;
				if (gun != null)
				{
					// The delay counts down in real milliseconds only while nothing hovered blocks
					// the crosshair and the in-game menu is closed. For example, with a 200 ms
					// maximum and 16 ms frames, the remaining time reaches -8 on the 13th such
					// frame, and the crosshair shows from then on.
					if (!_hoveringWrapper.IsCrosshairBlocked() && !SpaceGame._inGameMenuOpen)
					{
						_curEnableCrosshairTimeRemaining -= SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds;
						if (_curEnableCrosshairTimeRemaining <= 0)
						{
							UsingCrosshairs = true;

							Vector2 startSpace = new Vector2(2, 8);
							Vector2 sideSpace = new Vector2(8, 2);

							// The gap between the ticks widens as handling drops: HandlingPercent
							// 1 gives dist 0, and 0 gives 16 pixels.
							float dist = 16 * (1 - gun.HandlingPercent);

							// The 1x1 source pixel is stretched by each draw's scale vector, so
							// the scale equals the tick's size in pixels. An origin of 0.5 centres
							// that pixel on one axis. Each tick is drawn twice: black at size plus
							// 2 and shifted one pixel out, then cyan on top, which leaves a
							// one-pixel outline.
							Rectangle rect = new Rectangle(1, 1, 1, 1);

							// Gun spread pushes all four ticks further from the cursor. For
							// example, Spread 0.3 gives 4 + 3 = 7, so with dist 0 the bottom tick
							// starts 7 pixels below the cursor and the top tick ends 7 pixels
							// above it.
							float spread = 4 + (float)gun.Spread * 10;

							// Black Outline
							spriteBatch.Draw(
								Graphics._whiteSquare,
								mousePosition + new Vector2(0, -dist - startSpace.Y - spread - 1 - 1),
								rect,
								Color.Black,
								0f,
								new Vector2(0.5f, 0f),
								startSpace + new Vector2(2, 2),
								SpriteEffects.None,
								0f
							);
							// Cyan Inside
							spriteBatch.Draw(
								Graphics._whiteSquare,
								mousePosition + new Vector2(0, -dist - startSpace.Y - spread - 1),
								rect,
								Color.Cyan,
								0f,
								new Vector2(0.5f, 0f),
								startSpace,
								SpriteEffects.None,
								0f
							);


							// Black Outline
							spriteBatch.Draw(
								Graphics._whiteSquare,
								mousePosition + new Vector2(0, dist + spread - 1),
								rect,
								Color.Black,
								0f,
								new Vector2(0.5f, 0f),
								startSpace + new Vector2(2, 2),
								SpriteEffects.None,
								0f
							);
							// Cyan Inside
							spriteBatch.Draw(
								Graphics._whiteSquare,
								mousePosition + new Vector2(0, dist + spread),
								rect,
								Color.Cyan,
								0f,
								new Vector2(0.5f, 0f),
								startSpace,
								SpriteEffects.None,
								0f
							);



							// Black Outline
							spriteBatch.Draw(
								Graphics._whiteSquare,
								mousePosition + new Vector2(-dist - sideSpace.X - spread - 1 - 1, 0),
								rect,
								Color.Black,
								0f,
								new Vector2(0f, 0.5f),
								sideSpace + new Vector2(2, 2),
								SpriteEffects.None,
								0f
							);
							// Cyan Inside
							spriteBatch.Draw(
								Graphics._whiteSquare,
								mousePosition + new Vector2(-dist - sideSpace.X - spread - 1, 0),
								rect,
								Color.Cyan,
								0f,
								new Vector2(0f, 0.5f),
								sideSpace,
								SpriteEffects.None,
								0f
							);


							// Black Outline
							spriteBatch.Draw(
								Graphics._whiteSquare,
								mousePosition + new Vector2(dist + spread - 1, 0),
								rect,
								Color.Black,
								0f,
								new Vector2(0f, 0.5f),
								sideSpace + new Vector2(2, 2),
								SpriteEffects.None,
								0f
							);
							// Cyan Inside
							spriteBatch.Draw(
								Graphics._whiteSquare,
								mousePosition + new Vector2(dist + spread, 0),
								rect,
								Color.Cyan,
								0f,
								new Vector2(0f, 0.5f),
								sideSpace,
								SpriteEffects.None,
								0f
							);



							// Black Outline
							spriteBatch.Draw(
								Graphics._whiteSquare,
								mousePosition,
								rect,
								Color.Black,
								0f,
								new Vector2(0.5f, 0.5f),
								new Vector2(4, 4),
								SpriteEffects.None,
								0f
							);
							// Cyan Inside
							spriteBatch.Draw(
								Graphics._whiteSquare,
								mousePosition,
								rect,
								Color.Cyan,
								0f,
								new Vector2(0.5f, 0.5f),
								new Vector2(2, 2),
								SpriteEffects.None,
								0f
							);
						}
					}
					else
					{
						// Whenever the crosshair is blocked or the menu is open, the timer goes
						// back to its full value, so the whole delay must pass again after
						// unblocking.
						_curEnableCrosshairTimeRemaining = _maxEnableCrosshairTimeMS;
					}
				}
				else
				{
					// Items that are not guns but derive from LoadedHeldItem use the same tick
					// geometry only if UsesCrosshair is set. Their spread is a fixed 4, with no
					// gun Spread term.
					LoadedHeldItem loadedItem = SpaceGame._playerEntity.HeldItem as LoadedHeldItem;
					if (loadedItem != null)
					{
						if (loadedItem.UsesCrosshair)
						{
							if (!_hoveringWrapper.IsCrosshairBlocked() && !SpaceGame._inGameMenuOpen)
							{
								_curEnableCrosshairTimeRemaining -= SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds;
								if (_curEnableCrosshairTimeRemaining <= 0)
								{
									UsingCrosshairs = true;

									Vector2 startSpace = new Vector2(2, 8);
									Vector2 sideSpace = new Vector2(8, 2);

									float dist = 16 * (1 - loadedItem.HandlingPercent);

									// When not aiming, dist is clamped at 0, so a HandlingPercent
									// above 1 cannot pull the ticks inward. While aiming, the
									// unclamped value computed above is kept.
									if (!loadedItem.IsAiming())
									{
										dist = 16 * (1 - loadedItem.HandlingPercent);
										if (dist < 0)
											dist = 0;
									}

									Rectangle rect = new Rectangle(1, 1, 1, 1);

									float spread = 4;

									// Black Outline
									spriteBatch.Draw(
										Graphics._whiteSquare,
										mousePosition + new Vector2(0, -dist - startSpace.Y - spread - 1 - 1),
										rect,
										Color.Black,
										0f,
										new Vector2(0.5f, 0f),
										startSpace + new Vector2(2, 2),
										SpriteEffects.None,
										0f
									);
									// Cyan Inside
									spriteBatch.Draw(
										Graphics._whiteSquare,
										mousePosition + new Vector2(0, -dist - startSpace.Y - spread - 1),
										rect,
										Color.Cyan,
										0f,
										new Vector2(0.5f, 0f),
										startSpace,
										SpriteEffects.None,
										0f
									);


									// Black Outline
									spriteBatch.Draw(
										Graphics._whiteSquare,
										mousePosition + new Vector2(0, dist + spread - 1),
										rect,
										Color.Black,
										0f,
										new Vector2(0.5f, 0f),
										startSpace + new Vector2(2, 2),
										SpriteEffects.None,
										0f
									);
									// Cyan Inside
									spriteBatch.Draw(
										Graphics._whiteSquare,
										mousePosition + new Vector2(0, dist + spread),
										rect,
										Color.Cyan,
										0f,
										new Vector2(0.5f, 0f),
										startSpace,
										SpriteEffects.None,
										0f
									);



									// Black Outline
									spriteBatch.Draw(
										Graphics._whiteSquare,
										mousePosition + new Vector2(-dist - sideSpace.X - spread - 1 - 1, 0),
										rect,
										Color.Black,
										0f,
										new Vector2(0f, 0.5f),
										sideSpace + new Vector2(2, 2),
										SpriteEffects.None,
										0f
									);
									// Cyan Inside
									spriteBatch.Draw(
										Graphics._whiteSquare,
										mousePosition + new Vector2(-dist - sideSpace.X - spread - 1, 0),
										rect,
										Color.Cyan,
										0f,
										new Vector2(0f, 0.5f),
										sideSpace,
										SpriteEffects.None,
										0f
									);


									// Black Outline
									spriteBatch.Draw(
										Graphics._whiteSquare,
										mousePosition + new Vector2(dist + spread - 1, 0),
										rect,
										Color.Black,
										0f,
										new Vector2(0f, 0.5f),
										sideSpace + new Vector2(2, 2),
										SpriteEffects.None,
										0f
									);
									// Cyan Inside
									spriteBatch.Draw(
										Graphics._whiteSquare,
										mousePosition + new Vector2(dist + spread, 0),
										rect,
										Color.Cyan,
										0f,
										new Vector2(0f, 0.5f),
										sideSpace,
										SpriteEffects.None,
										0f
									);



									// Black Outline
									spriteBatch.Draw(
										Graphics._whiteSquare,
										mousePosition,
										rect,
										Color.Black,
										0f,
										new Vector2(0.5f, 0.5f),
										new Vector2(4, 4),
										SpriteEffects.None,
										0f
									);
									// Cyan Inside
									spriteBatch.Draw(
										Graphics._whiteSquare,
										mousePosition,
										rect,
										Color.Cyan,
										0f,
										new Vector2(0.5f, 0.5f),
										new Vector2(2, 2),
										SpriteEffects.None,
										0f
									);
								}
							}
							else
							{
								// Blocked or menu open: restart the delay, as in the gun branch.
								_curEnableCrosshairTimeRemaining = _maxEnableCrosshairTimeMS;
							}
						}
						else
						{
							// The item does not use a crosshair, so the delay is kept full and the
							// crosshair will need the whole countdown once a crosshair item is
							// held again.
							_curEnableCrosshairTimeRemaining = _maxEnableCrosshairTimeMS;
						}
					}
					else
					{
						// The held item is neither a Gun nor a LoadedHeldItem, so the delay is
						// restarted.
						_curEnableCrosshairTimeRemaining = _maxEnableCrosshairTimeMS;
					}
				}
			}

			// Closes the third pass, which also flushes the deferred crosshair ticks.
			spriteBatch.End();



			// The charge ring gets its own immediate pass with the scissor rasterizer state.
			// Immediate mode is what lets each ScissorRectangle change below clip only the draw
			// that follows it.
			if (_crosshairCircleAlpha > 0)
			{
				spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState, null, Matrix.Identity);

				Vector2 cursorPosition = new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
				// All three ring draws share this origin at half the outer region and the same
				// cursor position, so every rotation pivots around the cursor.
				Vector2 center = new Vector2(_crosshairCircleOuter.Width / 2, _crosshairCircleOuter.Height / 2);
				Vector2 scale = new Vector2(0.65f, 0.65f);


				if (SpaceGame._playerEntity != null && SpaceGame._playerEntity.HeldItem != null && SpaceGame._playerEntity.HeldItem is Gun gun)
				{
					float curChargePercent = gun.GetCurChargePercent();

					// The progress ring is built from one half-circle sprite. From 50% charge on,
					// the first half is drawn unclipped and fixed, and a second copy is rotated by
					// (p - 0.5) * 2π and clipped to the left half of the ring's box. For example,
					// p = 0.75 gives a rotation of π/2.
					if (curChargePercent >= 0.5)
					{
						spriteBatch.Draw(_texture, cursorPosition, _crosshairCircleInnerHalf, Color.White * _crosshairCircleAlpha, 0, center, scale, SpriteEffects.None, 0f);

						var originalRect = spriteBatch.GraphicsDevice.ScissorRectangle;
						var scissorRectangle = new Rectangle((int)(cursorPosition.X - _crosshairCircleOuter.Width / 2), (int)(cursorPosition.Y - _crosshairCircleOuter.Height / 2), _crosshairCircleOuter.Width / 2, _crosshairCircleOuter.Height);
						spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle;

						var rot = (float)((curChargePercent - 0.5f) * (Math.PI * 2));

						spriteBatch.Draw(_texture, cursorPosition, _crosshairCircleInnerHalf, Color.White * _crosshairCircleAlpha, rot, center, scale, SpriteEffects.None, 0f);

						// The scissor is restored so later draws are not clipped to the half-box.
						spriteBatch.GraphicsDevice.ScissorRectangle = originalRect;
					}
					else
					{
						// Below 50% charge only the right half-box, from the cursor X to half the
						// ring width beyond it, is visible. A horizontally flipped half is rotated
						// by p * 2π; for example, p = 0.25 gives π/2.
						var originalRect = spriteBatch.GraphicsDevice.ScissorRectangle;
						var scissorRectangle = new Rectangle((int)(cursorPosition.X), (int)(cursorPosition.Y - _crosshairCircleOuter.Height / 2), _crosshairCircleOuter.Width / 2, _crosshairCircleOuter.Height);
						spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle;

						var rot = (float)(((float)(curChargePercent)) * (Math.PI * 2));

						spriteBatch.Draw(_texture, cursorPosition, _crosshairCircleInnerHalf, Color.White * _crosshairCircleAlpha, rot, center, scale, SpriteEffects.FlipHorizontally, 0f);

						spriteBatch.GraphicsDevice.ScissorRectangle = originalRect;
					}
				}

				// The outer ring is drawn whenever _crosshairCircleAlpha is positive, even when
				// the held item is not a gun.
				spriteBatch.Draw(_texture, cursorPosition, _crosshairCircleOuter, Color.White * _crosshairCircleAlpha, 0, center, scale, SpriteEffects.None, 0f);

				spriteBatch.End();
			}
		}

		/// <summary>
		/// Draws the ammo box.
		/// </summary>
		/// <param name="spriteBatch">Sprite batch.</param>
		public static void DrawAmmoBox(SpriteBatch spriteBatch)
		{
			// When the alien energy display is on, every piece of the ammo box is shifted by
			// _alienEnergyOffset, including the glow and the handles.
			var drawOffset = Vector2.Zero;
			if (drawAlienEnergy)
				drawOffset = _alienEnergyOffset;


			if (_curGlowAlpha > 0f)
			{
				spriteBatch.Draw(_texture, _glowPosition + drawOffset, _ammoBoxGlowBounds, Color.White * _curGlowAlpha);
			}

			// The animated size is truncated to whole pixels before the frame is laid out.
			int width = (int)_curAmmoBoxWidth;

			int height = (int)_curAmmoBoxHeight;

			// The frame is drawn only when it exceeds the minimum size on both axes; the handles
			// below are drawn regardless.
			if (width > _minAmmoBoxWidth && height > _minAmmoBoxHeight)
			{
				// The middle lengths are what remains for the stretched edges. For example, a
				// width of 100 with two 6-pixel corners leaves widthMiddle 88.
				int widthMiddle = width - _ammoBoxBottomRightCorner.Width - _ammoBoxBottomLeftCorner.Width;
				int heightMiddle = height - _ammoBoxBottomRightCorner.Height - _ammoBoxTopRightCorner.Height;


				// Corners are placed from the box's start position plus the current width and
				// height, so they follow the animated size each frame.
				curAmmoBoxBottomLeftCornerPosition.X = _ammoBoxStartPosition.X;
				curAmmoBoxBottomLeftCornerPosition.Y = _ammoBoxStartPosition.Y + height - _ammoBoxBottomLeftCorner.Height;

				curAmmoBoxBottomRightCornerPosition.X = _ammoBoxStartPosition.X + width - _ammoBoxBottomRightCorner.Width;
				curAmmoBoxBottomRightCornerPosition.Y = _ammoBoxStartPosition.Y + height - _ammoBoxBottomRightCorner.Height;

				curAmmoBoxTopRightCornerPosition.X = _ammoBoxStartPosition.X + width - _ammoBoxBottomRightCorner.Width;
				curAmmoBoxTopRightCornerPosition.Y = _ammoBoxStartPosition.Y;

				spriteBatch.Draw(_texture, curAmmoBoxBottomLeftCornerPosition + drawOffset, _ammoBoxBottomLeftCorner, Color.White);
				spriteBatch.Draw(_texture, curAmmoBoxBottomRightCornerPosition + drawOffset, _ammoBoxBottomRightCorner, Color.White);
				spriteBatch.Draw(_texture, curAmmoBoxTopRightCornerPosition + drawOffset, _ammoBoxTopRightCorner, Color.White);


				curAmmoBoxLeftVertStartPosition.X = _ammoBoxStartPosition.X;
				curAmmoBoxLeftVertStartPosition.Y = _ammoBoxStartPosition.Y + _ammoBoxTopRightCorner.Height;
				// The edges are stretched by scale rather than tiled: a Y scale of heightMiddle on
				// a one-pixel-high source region spans exactly the gap between the corners.
				curLeftVertScale.X = 1;
				curLeftVertScale.Y = heightMiddle;

				spriteBatch.Draw(_texture, curAmmoBoxLeftVertStartPosition + drawOffset, _ammoBoxLeftVert, Color.White, 0f, Vector2.Zero, curLeftVertScale, SpriteEffects.None, 0f);

				// The right edge is aligned by its own width so its outer side matches the box's
				// right boundary.
				curAmmoBoxRightVertStartPosition.X = _ammoBoxStartPosition.X + width - _ammoBoxRightVert.Width;
				curAmmoBoxRightVertStartPosition.Y = _ammoBoxStartPosition.Y + _ammoBoxTopRightCorner.Height;

				curRightVertScale.X = 1;
				curRightVertScale.Y = heightMiddle;

				spriteBatch.Draw(_texture, curAmmoBoxRightVertStartPosition + drawOffset, _ammoBoxRightVert, Color.White, 0f, Vector2.Zero, curRightVertScale, SpriteEffects.None, 0f);


				curAmmoBoxTopHorizStartPosition.X = _ammoBoxStartPosition.X + _ammoBoxBottomLeftCorner.Width;
				curAmmoBoxTopHorizStartPosition.Y = _ammoBoxStartPosition.Y;

				curTopHorizScale.X = widthMiddle;
				curTopHorizScale.Y = 1;

				spriteBatch.Draw(_texture, curAmmoBoxTopHorizStartPosition + drawOffset, _ammoBoxTopHoriz, Color.White, 0f, Vector2.Zero, curTopHorizScale, SpriteEffects.None, 0f);

				curAmmoBoxBottomHorizStartPosition.X = _ammoBoxStartPosition.X + _ammoBoxBottomLeftCorner.Width;
				// The bottom edge sits its own height above the bottom boundary.
				curAmmoBoxBottomHorizStartPosition.Y = _ammoBoxStartPosition.Y + height - _ammoBoxBottomHoriz.Height;

				curBottomHorizScale.X = widthMiddle;
				curBottomHorizScale.Y = 1;

				spriteBatch.Draw(_texture, curAmmoBoxBottomHorizStartPosition + drawOffset, _ammoBoxBottomHoriz, Color.White, 0f, Vector2.Zero, curBottomHorizScale, SpriteEffects.None, 0f);
			}
			// Only the bottom handle's Y and the right handle's X follow the animated values here;
			// their other coordinate keeps whatever the field already holds. Both values are
			// truncated to whole pixels.
			curAmmoBoxBottomHandlePosition.Y = (int)_curAmmoBoxBottomHandleY;
			curAmmoBoxRightHandlePosition.X = (int)_curAmmoBoxRightHandleX;

			spriteBatch.Draw(_texture, curAmmoBoxBottomHandlePosition + drawOffset, _ammoBoxHandleFacingRight, Color.White);

			spriteBatch.Draw(_texture, curAmmoBoxRightHandlePosition + drawOffset, _ammoBoxHandleFacingLeft, Color.White);

			if (SpaceGame._playerEntity.HeldItem != null && SpaceGame._playerEntity.HeldItem.DisplayHUDAmmo)
			{
				HeldItem drawItem = SpaceGame._playerEntity.HeldItem;
				int consumableQuant = 0;
				// A ChugPotion shows the total quantity of the selected slot. Every other item
				// receives 0.
				if (_selectedSlot != null && drawItem is ChugPotion)
					consumableQuant = _selectedSlot.GetTotalQuantity();

				// Only the vertical part of drawOffset is applied to the ammo display position; X
				// stays at the box's start.
				drawItem.DrawAmmoDisplay(spriteBatch, new Vector2(_ammoBoxStartPosition.X, _ammoBoxStartPosition.Y + drawOffset.Y), consumableQuant);
			}
		}
	}
}
