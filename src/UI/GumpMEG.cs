using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables.Potions;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Entities.Items.Materials.Minerals.Gems;
using SignsOfLife.UI.Containers;
using SignsOfLife.Network;
using SignsOfLife.Audio;

namespace SignsOfLife.UI
{
	/// <summary>
	/// A HUD panel for the MEG tool that maps each equipment slot of SpaceGame._playerEntity to a
	/// fixed rectangle on its texture. Equip fills a slot, takeEquippedItemAt empties one,
	/// GetHoveringItem reads one, and Draw paints whatever the slots hold. After each change to a
	/// slot, Equip and takeEquippedItemAt send the equipment through SteamNetworkClient.
	/// </summary>
	class GumpMEG : UIElement
	{
		/// <summary>
		/// Sprite sheet and map that the minimize and zoom buttons take their frames from.
		/// </summary>
		static string _spriteSheetPath = "SpriteSheets/hudSpriteSheet";
		static string _spriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";

		/// <summary>
		/// Backing field for the Core property.
		/// </summary>
		private InventoryItem _equippedCore;
		/// <summary>
		/// Backing field for the Mount property.
		/// </summary>
		private InventoryItem _equippedMount;
		private GraphicalButton _mapZoomInButton;
		private GraphicalButton _mapZoomOutButton;
		/// <summary>
		/// Only the field initializer sets this, so it is already false when the constructor checks
		/// it, and the zoom buttons stay null. IsButtonAtPoint, Update and Draw test the same flag
		/// before touching those buttons. Setting it true after construction would make them
		/// dereference null buttons.
		/// </summary>
		bool _enableMapZoom = false;
		/// <summary>
		/// Changed by one per zoom button press, with no limit in either direction.
		/// GetZoomMultiplier turns it into a scale factor.
		/// </summary>
		int ZoomLevel = 0;

		/// <summary>
		/// Slot rectangles are in the gump's local space, with (0,0) at the panel's top-left. Draw
		/// adds X and Y to them. isPointWithinBounds subtracts X and Y from the mouse before
		/// comparing.
		/// </summary>
		public Rectangle _grappleGemBounds = new Rectangle(136, 99, 34, 34);
		public Rectangle _extractGemBounds = new Rectangle(85, 148, 34, 34);
		public Rectangle _illuminateGemBounds = new Rectangle(136, 198, 34, 34);
		public Rectangle _manipulateGemBounds = new Rectangle(187, 148, 34, 34);
		public Rectangle _scanGemBounds = new Rectangle(136, 148, 34, 34);
		public Rectangle _lensBounds = new Rectangle(131, 250, 44, 44);
		public Rectangle _batteryBounds = new Rectangle(220, 198, 36, 36);
		public Rectangle _capacitorBounds = new Rectangle(220, 254, 36, 36);
		public Rectangle _keycardBounds = new Rectangle(220, 250, 36, 36);

		/// <summary>
		/// Item types that IsValidScanTarget accepts without a block ID.
		/// </summary>
		List<InventoryItemType> _validScanTypes = new List<InventoryItemType>()
									      {
										      InventoryItemType.COPPER_ORE,
											      InventoryItemType.COPPER_INGOT,
											      InventoryItemType.IRON_ORE,
											      InventoryItemType.IRON_INGOT,
											      InventoryItemType.TIN_ORE,
											      InventoryItemType.TIN_INGOT,
											      InventoryItemType.SILVER_ORE,
											      InventoryItemType.SILVER_INGOT,
											      InventoryItemType.ANTHRACITE_ORE,
											      InventoryItemType.COAL,
											      InventoryItemType.CHARCOAL,
											      InventoryItemType.LEAD_ORE,
											      InventoryItemType.LEAD_INGOT,
											      InventoryItemType.BORNITE_ORE,
											      InventoryItemType.BORNITE_INGOT,
											      InventoryItemType.PLATINUM_ORE,
											      InventoryItemType.PLATINUM_INGOT,
											      InventoryItemType.BAUXITE,
											      InventoryItemType.ALUMINUM_INGOT,
											      InventoryItemType.XENITE_ORE,
											      InventoryItemType.REFINED_XENITE,
											      InventoryItemType.BIOFUEL
									      };
		/// <summary>
		/// Tile IDs that IsValidScanTarget accepts, but only when the item type is BLOCK_ITEM.
		/// </summary>
		List<int> _validBlockIDs = new List<int>() { 13, 22, 3, 14, 20, 17 };
		/// <summary>
		/// Source rectangle of the heading icon, passed to DrawHeading in Draw.
		/// </summary>
		Rectangle _iconDisplayBounds;

		/// <summary>
		/// The base call sets the panel texture and a 306 by 320 source rectangle. The tooltip
		/// regions below are in local coordinates and are a few pixels larger than the matching
		/// slot rectangles.
		/// </summary>
		public GumpMEG(int posX, int posY) : base(posX, posY, ContentHandler.GetTexture("Sprites/Gumps/gump_meg_tool_tweaked_test"), new Rectangle(0, 0, 306, 320))
		{
			_iconDisplayBounds = ContentHandler.GetCompiledRectangle(UIElement._simpleSpriteSheetMapPath, "meg_tool_HUD_red");
			_tooltipRegions.Add(new TooltipRegion(new Rectangle(73, 140, 50, 44), TooltipRegionType.GUMP_MEG_EXTRACT));
			_tooltipRegions.Add(new TooltipRegion(new Rectangle(130, 146, 46, 45), TooltipRegionType.GUMP_MEG_ANALYZE));
			_tooltipRegions.Add(new TooltipRegion(new Rectangle(184, 140, 41, 43), TooltipRegionType.GUMP_MEG_MANIPULATE));
			_tooltipRegions.Add(new TooltipRegion(new Rectangle(127, 196, 53, 43), TooltipRegionType.GUMP_MEG_ILLUMINATE));
			_tooltipRegions.Add(new TooltipRegion(new Rectangle(132, 92, 42, 42), TooltipRegionType.GUMP_MEG_GRAPPLE));
			_tooltipRegions.Add(new TooltipRegion(new Rectangle(128, 240, 50, 54), TooltipRegionType.GUMP_MEG_LENS));
			_tooltipRegions.Add(new TooltipRegion(new Rectangle(216, 191, 45, 45), TooltipRegionType.GUMP_MEG_BATTERY));

			// The button sits at local (255, 3). The tooltip region added after it copies the
			// button's own position and size, so moving the button moves its tooltip too.
			_minimizeButton = new GraphicalButton(new Vector2(255, 3), _spriteSheetPath, _spriteSheetMapPath, "button_min_simple", "button_min_simple_press", "button_min_simple_hover", "button_min_simple", "button_min_simple_press", "button_min_simple_hover", UIElement.UIELEMENT_SCALE_VECTOR);
			_minimizeButton.Pressed += new ButtonPressedHandler(MinimizeButtonPressed);
			_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

			if (_enableMapZoom)
			{
				_mapZoomInButton = new GraphicalButton(new Vector2(163, 152), _spriteSheetPath, _spriteSheetMapPath, "mapZoomIn", "mapZoomIn", "mapZoomIn", "mapZoomIn", "mapZoomIn", "mapZoomIn");
				_mapZoomInButton.Pressed += new ButtonPressedHandler(MapZoomInButtonPressed);

				_mapZoomOutButton = new GraphicalButton(new Vector2(163, 170), _spriteSheetPath, _spriteSheetMapPath, "mapZoomOut", "mapZoomOut", "mapZoomOut", "mapZoomOut", "mapZoomOut", "mapZoomOut");
				_mapZoomOutButton.Pressed += new ButtonPressedHandler(MapZoomOutButtonPressed);
			}

			// The header tooltip covers the top 50 pixels but stops 50 pixels short of the right
			// edge, which is the strip where the minimize button sits.
			_tooltipRegions.Add(new TooltipRegion(new Rectangle(0, 0, Width - 50, 50), TooltipRegionType.MEG_DESCRIPTION));
		}

		/// <summary>
		/// Takes local coordinates and reports whether a button, rather than a slot, is under the
		/// point. It checks the minimize button first, then the zoom buttons if they exist.
		/// </summary>
		public override bool IsButtonAtPoint(float localMouseX, float localMouseY)
		{
			if (_minimizeButton.IsAtPoint(localMouseX, localMouseY))
				return true;
			if (_enableMapZoom)
			{
				if (_mapZoomInButton.IsAtPoint(localMouseX, localMouseY))
					return true;
				if (_mapZoomOutButton.IsAtPoint(localMouseX, localMouseY))
					return true;
			}
			return false;
		}

		public override void Update(GameTime gameTime, Hud hud)
		{
			// Base update runs first. The zoom buttons then get the panel origin so they can
			// resolve their local positions.
			base.Update(gameTime, hud);
			if (_enableMapZoom)
			{
				_mapZoomInButton.UpdateNew(gameTime, X, Y);
				_mapZoomOutButton.UpdateNew(gameTime, X, Y);
			}
		}

		protected void MapZoomInButtonPressed(object sender, EventArgs e)
		{
			ZoomLevel++;
		}

		protected void MapZoomOutButtonPressed(object sender, EventArgs e)
		{
			ZoomLevel--;
		}

		/// <summary>
		/// Returns ZoomLevel + 1 for levels above zero, and 1 minus 0.2 per level below zero. For
		/// example, 2 gives 3, and -2 gives 1 - 0.4 = 0.6. At -5 the result reaches 0, and lower
		/// levels give negative values.
		/// </summary>
		public float GetZoomMultiplier()
		{
			if (ZoomLevel == 0)
				return 1;
			else if (ZoomLevel > 0)
			{
				return (ZoomLevel + 1);
			}
			else
			{
				float multiplier = Math.Abs(ZoomLevel);
				return 1 - (multiplier * 0.2f);
			}
		}

		/// <summary>
		/// Does the swap when an item goes into an occupied slot. equippedItem is the incoming item
		/// and existingItem is the current occupant. The occupant takes over the incoming item's
		/// LocalX and LocalY, which is why callers must run this before assigning the slot. The
		/// incoming item is then centred in bounds.
		/// </summary>
		private void EquipHelper(PlayerEntity playerEntity, InventoryItem equippedItem, InventoryItem existingItem, Rectangle bounds, bool dropped)
		{
			if (existingItem != null)
			{
				existingItem.LocalX = equippedItem.LocalX;
				existingItem.LocalY = equippedItem.LocalY;

				// Both container branches below make the same call. So the occupant returns to the
				// incoming item's container whenever that item came from a container and was not
				// dropped; otherwise it goes into the player's inventory at a random spot.
				Container rootContainer = equippedItem.GetRootContainer();
				if (equippedItem.getContainer() != null && !dropped && rootContainer != null && rootContainer.GetPhysicalItem() != null && rootContainer.GetPhysicalItem().IsInWorld)
				{
					equippedItem.getContainer().AddItem(existingItem, -1);
				}
				else if (equippedItem.getContainer() != null && !dropped)
				{
					equippedItem.getContainer().AddItem(existingItem, -1);
				}
				else
				{
					SpaceGame._playerEntity.GetInventory().AddItemRandom(existingItem, false);
				}
				// Runs only when a swap happened.
				equippedItem.LocalPlayerPickedUp();
			}
			// Centres the item with integer division. For example, lens bounds (131, 250, 44, 44)
			// and a 32-pixel-wide item give LocalX = 131 + 22 - 16 = 137.
			equippedItem.LocalX = bounds.X + bounds.Width / 2 - equippedItem.Width / 2;
			equippedItem.LocalY = bounds.Y + bounds.Height / 2 - equippedItem.Height / 2;
		}

		public bool Equip(PlayerEntity playerEntity, InventoryItem inventoryItem)
		{
			return Equip(playerEntity, inventoryItem, false);
		}
		/// <summary>
		/// Chooses a slot by the item's runtime type, in this order: gem subtype, Lens, NewBattery,
		/// then the CAPACITOR tag. It writes to SpaceGame._playerEntity, not to the playerEntity
		/// argument. It returns false with no slot changed when nothing matches, including a Gem of
		/// any other subtype. Even then, the item detail popups have already been cleared.
		/// </summary>
		public bool Equip(PlayerEntity playerEntity, InventoryItem inventoryItem, bool dropped)
		{
			// Both detail popups are closed. Item details stay hidden for 5 ticks, so the item now
			// moving is not shown in a popup.
			SpaceGame._hud.ItemDetailPopup.Clicked = false;
			SpaceGame._hud.ItemDetailPopup.Item = null;
			SpaceGame._hud._secondaryItemDetailPopup.Clicked = false;
			SpaceGame._hud._secondaryItemDetailPopup.Item = null;
			SpaceGame._hud._hideItemDetailsForTicks = 5;

			BlockItem bottom = inventoryItem as BlockItem;
			if (bottom != null)
			{
				int blockID = bottom.TileData.ID;
			}
			if (inventoryItem is Gem)
			{
				Gem peice = inventoryItem as Gem;

				if (peice is Ruby)
				{
					// EquipHelper receives the old occupant before the slot is overwritten on the
					// next line. That order lets the old gem be handed back.
					EquipHelper(playerEntity, inventoryItem, SpaceGame._playerEntity.Equipment.ExtractGem, _extractGemBounds, dropped);
					SpaceGame._playerEntity.Equipment.ExtractGem = peice;

					SteamNetworkClient.SendEquipment(SpaceGame._playerEntity);
					return true;
				}
				else if (peice is Saphire)
				{
					EquipHelper(playerEntity, inventoryItem, SpaceGame._playerEntity.Equipment.ManipulateGem, _manipulateGemBounds, dropped);
					SpaceGame._playerEntity.Equipment.ManipulateGem = peice;

					SteamNetworkClient.SendEquipment(SpaceGame._playerEntity);
					return true;
				}
				else if (peice is Topaz)
				{
					EquipHelper(playerEntity, inventoryItem, SpaceGame._playerEntity.Equipment.IlluminateGem, _illuminateGemBounds, dropped);
					SpaceGame._playerEntity.Equipment.IlluminateGem = peice;

					SteamNetworkClient.SendEquipment(SpaceGame._playerEntity);
					return true;
				}
				else if (peice is Amethyst)
				{
					EquipHelper(playerEntity, inventoryItem, SpaceGame._playerEntity.Equipment.ScanGem, _scanGemBounds, dropped);
					SpaceGame._playerEntity.Equipment.ScanGem = peice;

					SteamNetworkClient.SendEquipment(SpaceGame._playerEntity);
					return true;
				}
				else if (peice is Emerald)
				{
					EquipHelper(playerEntity, inventoryItem, SpaceGame._playerEntity.Equipment.GrappleGem, _grappleGemBounds, dropped);
					SpaceGame._playerEntity.Equipment.GrappleGem = peice;

					SteamNetworkClient.SendEquipment(SpaceGame._playerEntity);
					return true;
				}
			}
			else if (inventoryItem is Lens)
			{
				EquipHelper(playerEntity, inventoryItem, SpaceGame._playerEntity.Equipment.Lens, _lensBounds, dropped);
				SpaceGame._playerEntity.Equipment.Lens = inventoryItem;

				SteamNetworkClient.SendEquipment(SpaceGame._playerEntity);
				return true;
			}
			else if (inventoryItem is NewBattery)
			{
				// b is null when the slot is empty or holds something other than a NewBattery.
				// Either case counts as having no charged battery.
				NewBattery b = SpaceGame._playerEntity.Equipment.Battery as NewBattery;
				if (b == null || b.BatteryCharge <= 0)
				{
					// The cast cannot fail here, because the branch was entered on the is
					// NewBattery test.
					NewBattery n = inventoryItem as NewBattery;
					// The replenish sound plays only when a charged battery replaces an empty,
					// missing or non-NewBattery one.
					if (n.BatteryCharge > 0)
					{
						AudioHandler.PlaySoundFX("battery_reserve_replenish");
					}
				}
				EquipHelper(playerEntity, inventoryItem, SpaceGame._playerEntity.Equipment.Battery, _batteryBounds, dropped);
				SpaceGame._playerEntity.Equipment.Battery = inventoryItem;

				SteamNetworkClient.SendEquipment(SpaceGame._playerEntity);
				// Only the battery and capacitor paths flag the effects for recalculation. The gem
				// and lens paths do not.
				SpaceGame._playerEntity.Equipment.CalculateEffects = true;
				return true;
			}
			else if (inventoryItem.HasTag("CAPACITOR"))
			{
				EquipHelper(playerEntity, inventoryItem, SpaceGame._playerEntity.Equipment.Capacitor, _capacitorBounds, dropped);
				SpaceGame._playerEntity.Equipment.Capacitor = inventoryItem;

				SteamNetworkClient.SendEquipment(SpaceGame._playerEntity);
				SpaceGame._playerEntity.Equipment.CalculateEffects = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// blockID defaults to -1, which is not in _validBlockIDs. So a BLOCK_ITEM checked without
		/// an ID fails the first test. BLOCK_ITEM is also absent from _validScanTypes, so a block
		/// item passes only with one of the listed IDs.
		/// </summary>
		public bool IsValidScanTarget(InventoryItemType itemType, int blockID = -1)
		{
			if (itemType == InventoryItemType.BLOCK_ITEM && _validBlockIDs.Contains(blockID))
				return true;
			else if (_validScanTypes.Contains(itemType))
				return true;
			return false;
		}

		/// <summary>
		/// Opens and closes its own sprite batch. Layers are drawn in order: panel, then the gems
		/// and lens centred in their slots the same way EquipHelper places them, then battery and
		/// capacitor, then buttons and heading. Battery and capacitor use DrawScreenCentered, so
		/// they receive the slot centre rather than a top-left corner.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
		{
			spriteBatch.Begin();
			spriteBatch.Draw(_texture, new Vector2(X, Y), _spriteBounds, Color.White);
			if (SpaceGame._playerEntity.Equipment.ExtractGem != null)
				spriteBatch.Draw(SpaceGame._playerEntity.Equipment.ExtractGem.Texture, new Vector2(X + _extractGemBounds.X + _extractGemBounds.Width / 2 - SpaceGame._playerEntity.Equipment.ExtractGem.Width / 2, Y + _extractGemBounds.Y + _extractGemBounds.Height / 2 - SpaceGame._playerEntity.Equipment.ExtractGem.Height / 2), SpaceGame._playerEntity.Equipment.ExtractGem.SpriteBounds, Color.White);
			if (SpaceGame._playerEntity.Equipment.ManipulateGem != null)
				spriteBatch.Draw(SpaceGame._playerEntity.Equipment.ManipulateGem.Texture, new Vector2(X + _manipulateGemBounds.X + _manipulateGemBounds.Width / 2 - SpaceGame._playerEntity.Equipment.ManipulateGem.Width / 2, Y + _manipulateGemBounds.Y + _manipulateGemBounds.Height / 2 - SpaceGame._playerEntity.Equipment.ManipulateGem.Height / 2), SpaceGame._playerEntity.Equipment.ManipulateGem.SpriteBounds, Color.White);
			if (SpaceGame._playerEntity.Equipment.IlluminateGem != null)
				spriteBatch.Draw(SpaceGame._playerEntity.Equipment.IlluminateGem.Texture, new Vector2(X + _illuminateGemBounds.X + _illuminateGemBounds.Width / 2 - SpaceGame._playerEntity.Equipment.IlluminateGem.Width / 2, Y + _illuminateGemBounds.Y + _illuminateGemBounds.Height / 2 - SpaceGame._playerEntity.Equipment.IlluminateGem.Height / 2), SpaceGame._playerEntity.Equipment.IlluminateGem.SpriteBounds, Color.White);
			if (SpaceGame._playerEntity.Equipment.ScanGem != null)
				spriteBatch.Draw(SpaceGame._playerEntity.Equipment.ScanGem.Texture, new Vector2(X + _scanGemBounds.X + _scanGemBounds.Width / 2 - SpaceGame._playerEntity.Equipment.ScanGem.Width / 2, Y + _scanGemBounds.Y + _scanGemBounds.Height / 2 - SpaceGame._playerEntity.Equipment.ScanGem.Height / 2), SpaceGame._playerEntity.Equipment.ScanGem.SpriteBounds, Color.White);
			if (SpaceGame._playerEntity.Equipment.GrappleGem != null)
				spriteBatch.Draw(SpaceGame._playerEntity.Equipment.GrappleGem.Texture, new Vector2(X + _grappleGemBounds.X + _grappleGemBounds.Width / 2 - SpaceGame._playerEntity.Equipment.GrappleGem.Width / 2, Y + _grappleGemBounds.Y + _grappleGemBounds.Height / 2 - SpaceGame._playerEntity.Equipment.GrappleGem.Height / 2), SpaceGame._playerEntity.Equipment.GrappleGem.SpriteBounds, Color.White);

			if (SpaceGame._playerEntity.Equipment.Lens != null)
				spriteBatch.Draw(SpaceGame._playerEntity.Equipment.Lens.Texture, new Vector2(X + _lensBounds.X + _lensBounds.Width / 2 - SpaceGame._playerEntity.Equipment.Lens.Width / 2, Y + _lensBounds.Y + _lensBounds.Height / 2 - SpaceGame._playerEntity.Equipment.Lens.Height / 2), SpaceGame._playerEntity.Equipment.Lens.SpriteBounds, Color.White);
			if (SpaceGame._playerEntity.Equipment.Battery != null)
				SpaceGame._playerEntity.Equipment.Battery.DrawScreenCentered(spriteBatch, X + _batteryBounds.X + _batteryBounds.Width / 2, Y + _batteryBounds.Y + _batteryBounds.Height / 2, 1, 1, 0);
			if (SpaceGame._playerEntity.Equipment.Capacitor != null)
				SpaceGame._playerEntity.Equipment.Capacitor.DrawScreenCentered(spriteBatch, X + _capacitorBounds.X + _capacitorBounds.Width / 2, Y + _capacitorBounds.Y + _capacitorBounds.Height / 2, 1, 1, 0);

			if (_minimizeButton != null)
				_minimizeButton.Draw(spriteBatch, X, Y, 1f);
			if (_enableMapZoom)
			{
				_mapZoomInButton.Draw(spriteBatch, X, Y, 1f);
				_mapZoomOutButton.Draw(spriteBatch, X, Y, 1f);
			}
			DrawHeading(spriteBatch, "MEG Tool", null, _iconDisplayBounds);
			spriteBatch.End();
		}

		/// <summary>
		/// Compares references against every slot, including Keycard and ScanTarget, which Equip
		/// never fills. A null argument returns true as soon as any checked slot is empty.
		/// </summary>
		public bool IsEquipped(InventoryItem item)
		{
			if (SpaceGame._playerEntity.Equipment.ExtractGem == item)
				return true;
			if (SpaceGame._playerEntity.Equipment.ManipulateGem == item)
				return true;
			if (SpaceGame._playerEntity.Equipment.IlluminateGem == item)
				return true;
			if (SpaceGame._playerEntity.Equipment.ScanGem == item)
				return true;
			if (SpaceGame._playerEntity.Equipment.GrappleGem == item)
				return true;

			if (SpaceGame._playerEntity.Equipment.Lens == item)
				return true;
			if (SpaceGame._playerEntity.Equipment.Keycard == item)
				return true;
			if (SpaceGame._playerEntity.Equipment.Battery == item)
				return true;
			if (SpaceGame._playerEntity.Equipment.Capacitor == item)
				return true;

			if (SpaceGame._playerEntity.Equipment.ScanTarget == item)
				return true;

			return false;
		}

		/// <summary>
		/// Takes screen coordinates. It tests every slot without else; the shown rectangles do not
		/// overlap, so at most one slot empties. The caller becomes responsible for the returned
		/// item, which is null when the point is on no filled slot. Effects are flagged and
		/// equipment is sent even when nothing was taken.
		/// </summary>
		public InventoryItem takeEquippedItemAt(float screenMouseX, float screenMouseY)
		{
			InventoryItem takenItem = null;
			if (isPointWithinBounds(screenMouseX, screenMouseY, _extractGemBounds))
			{
				if (SpaceGame._playerEntity.Equipment.ExtractGem != null)
				{
					takenItem = SpaceGame._playerEntity.Equipment.ExtractGem;
					SpaceGame._playerEntity.Equipment.ExtractGem = null;
				}
			}

			if (isPointWithinBounds(screenMouseX, screenMouseY, _manipulateGemBounds))
			{
				if (SpaceGame._playerEntity.Equipment.ManipulateGem != null)
				{
					takenItem = SpaceGame._playerEntity.Equipment.ManipulateGem;
					SpaceGame._playerEntity.Equipment.ManipulateGem = null;
				}
			}

			if (isPointWithinBounds(screenMouseX, screenMouseY, _illuminateGemBounds))
			{
				if (SpaceGame._playerEntity.Equipment.IlluminateGem != null)
				{
					takenItem = SpaceGame._playerEntity.Equipment.IlluminateGem;
					SpaceGame._playerEntity.Equipment.IlluminateGem = null;
				}
			}

			if (isPointWithinBounds(screenMouseX, screenMouseY, _scanGemBounds))
			{
				if (SpaceGame._playerEntity.Equipment.ScanGem != null)
				{
					takenItem = SpaceGame._playerEntity.Equipment.ScanGem;
					SpaceGame._playerEntity.Equipment.ScanGem = null;
				}
			}

			if (isPointWithinBounds(screenMouseX, screenMouseY, _grappleGemBounds))
			{
				if (SpaceGame._playerEntity.Equipment.GrappleGem != null)
				{
					takenItem = SpaceGame._playerEntity.Equipment.GrappleGem;
					SpaceGame._playerEntity.Equipment.GrappleGem = null;
				}
			}

			if (isPointWithinBounds(screenMouseX, screenMouseY, _lensBounds))
			{
				if (SpaceGame._playerEntity.Equipment.Lens != null)
				{
					takenItem = SpaceGame._playerEntity.Equipment.Lens;
					SpaceGame._playerEntity.Equipment.Lens = null;
				}
			}

			if (isPointWithinBounds(screenMouseX, screenMouseY, _batteryBounds))
			{
				if (SpaceGame._playerEntity.Equipment.Battery != null)
				{
					takenItem = SpaceGame._playerEntity.Equipment.Battery;
					// Removing a battery that still holds charge plays the depletion sound. An
					// empty battery, or an item that is not a NewBattery, is removed silently.
					NewBattery b = takenItem as NewBattery;
					if (b != null)
					{
						if (b.BatteryCharge > 0)
						{
							AudioHandler.PlaySoundFX("battery_reserve_depleted");
						}
					}
					SpaceGame._playerEntity.Equipment.Battery = null;
				}
			}

			if (isPointWithinBounds(screenMouseX, screenMouseY, _capacitorBounds))
			{
				if (SpaceGame._playerEntity.Equipment.Capacitor != null)
				{
					takenItem = SpaceGame._playerEntity.Equipment.Capacitor;
					SpaceGame._playerEntity.Equipment.Capacitor = null;
				}
			}

			SpaceGame._playerEntity.Equipment.CalculateEffects = true;
			SteamNetworkClient.SendEquipment(SpaceGame._playerEntity);
			return takenItem;
		}

		/// <summary>
		/// Converts the screen point to local space and uses strict comparisons, so edges do not
		/// count. For example, with X = 100 and lens bounds starting at 131, mouseX 232 maps to 132
		/// and is inside, while 231 maps to 131 and is outside.
		/// </summary>
		private bool isPointWithinBounds(float mouseX, float mouseY, Rectangle bounds)
		{
			if (mouseX - X > bounds.X && mouseX - X < bounds.X + bounds.Width && mouseY - Y > bounds.Y && mouseY - Y < bounds.Y + bounds.Height)
				return true;
			return false;
		}

		/// <summary>
		/// Uses the same hit test as takeEquippedItemAt but leaves the slot untouched. It can
		/// return null both when the point is outside every slot and when the slot under it is
		/// empty.
		/// </summary>
		public InventoryItem GetHoveringItem(float screenMouseX, float screenMouseY)
		{
			if (isPointWithinBounds(screenMouseX, screenMouseY, _extractGemBounds))
				return SpaceGame._playerEntity.Equipment.ExtractGem;
			else if (isPointWithinBounds(screenMouseX, screenMouseY, _manipulateGemBounds))
				return SpaceGame._playerEntity.Equipment.ManipulateGem;
			else if (isPointWithinBounds(screenMouseX, screenMouseY, _illuminateGemBounds))
				return SpaceGame._playerEntity.Equipment.IlluminateGem;
			else if (isPointWithinBounds(screenMouseX, screenMouseY, _scanGemBounds))
				return SpaceGame._playerEntity.Equipment.ScanGem;
			else if (isPointWithinBounds(screenMouseX, screenMouseY, _grappleGemBounds))
				return SpaceGame._playerEntity.Equipment.GrappleGem;
			else if (isPointWithinBounds(screenMouseX, screenMouseY, _lensBounds))
				return SpaceGame._playerEntity.Equipment.Lens;
			else if (isPointWithinBounds(screenMouseX, screenMouseY, _batteryBounds))
				return SpaceGame._playerEntity.Equipment.Battery;
			else if (isPointWithinBounds(screenMouseX, screenMouseY, _capacitorBounds))
				return SpaceGame._playerEntity.Equipment.Capacitor;

			return null;
		}

		public void ClearAllEquipment()
		{
		}
		/// <summary>
		/// Core and Mount only read and write their backing fields; nothing else in this class uses
		/// them.
		/// </summary>
		public InventoryItem Core
		{
			get { return _equippedCore; }
			set { _equippedCore = value; }
		}
		public InventoryItem Mount
		{
			get { return _equippedMount; }
			set { _equippedMount = value; }
		}
	}
}
