/*
 * The player's backpack container: it adds pouch buttons, ammo grouping and hotbar upkeep on top
 * of the base Container. It has two layouts, picked by DisplayingSimple: a full art layout with
 * four large pouch buttons and a simple layout with four small icons. Update, DrawButtons,
 * IsButtonAtPoint and InitializeTooltips each work with the button set of the active layout, and
 * SetSimple swaps the texture and then rebuilds the tooltips. Ammo-like items are pooled into
 * CombinedAmmo groups keyed by item type through HandleAddAmmo and HandleRemoveAmmo, which also
 * recurse into container items. Held items then query those groups through GetCombinedAmmo and
 * GetMatchingCombinedAmmo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.UI;
using Microsoft.Xna.Framework;
using SignsOfLife.XML;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.Weapons.Guns;
using SignsOfLife.Entities.Items.Weapons;
using SignsOfLife.Entities.Items.Weapons.Melee;
using SignsOfLife.UI.Menus;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Throwables;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Entities.Items.HeldItems.Guns.EnergyWeapons;

namespace SignsOfLife
{
	/// <summary>
	/// Each layout has four pouch buttons, and each button opens a pouch owned by
	/// SpaceGame._playerEntity: key items, trash, crafting or blocks.
	/// </summary>
	class Inventory : SignsOfLife.UI.Containers.Container
	{
		/// <summary>
		/// Set by the constructor and read only by GetPlayer. The pouch handlers, Update and
		/// UnDirty reach the player through SpaceGame._playerEntity instead.
		/// </summary>
		PlayerEntity _player;

		/// <summary>
		/// Full-layout pouch buttons. The left one opens the key-item pouch and the right one opens
		/// the trash pouch.
		/// </summary>
		GraphicalButton _leftPouchButton, _rightPouchButton, _craftingButton, _blockButton;
		/// <summary>
		/// Simple-layout counterparts of the buttons above. Each one is wired to the same handler
		/// as its full-layout twin.
		/// </summary>
		GraphicalButton _simpleKeyItemsPouchButton, _simpleTrashPouchButton, _simpleCraftingPouchButton, _simpleBlockPouchButton;

		/// <summary>
		/// Passed to the base constructor as the config key. SetSimple later reads _configName to
		/// load the full-layout texture and item bounds.
		/// </summary>
		static string configName = "Backpack";
		static string _spriteSheetPath = "SpriteSheets/hudSpriteSheet";
		static string _spriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";

		/// <summary>
		/// Grouped ammo. Only HandleAddAmmo appends to this list, and it adds a new group only when
		/// no group has the item's type, so each type appears at most once.
		/// </summary>
		List <CombinedAmmo> _combinedAmmoList = new List<CombinedAmmo>();

		/// <summary>
		/// Kept outside _combinedAmmoList. GetMatchingCombinedAmmo fills it lazily with a single
		/// charge upgrade item and returns this same instance on every call.
		/// </summary>
		CombinedAmmo _energyGloveChargeCombinedAmmo = new CombinedAmmo(InventoryItemType.ENERGY_GLOVE_CHARGE);
		CombinedAmmo _energyGloveSlashCombinedAmmo = new CombinedAmmo(InventoryItemType.ENERGY_GLOVE_SLASH);

		public Inventory(PlayerEntity player, int posX, int posY): base(posX, posY, configName)
		{
			Name = "Inventory";
			_player = player;
			// The key-item and trash regions are fixed rectangles in container-local pixels,
			// separate from the regions InitializeTooltips adds from button bounds.
			_tooltipRegions.Add(new TooltipRegion(new Rectangle(10, 172, 41, 44), TooltipRegionType.KEY_ITEMS_CONTAINER));
			_tooltipRegions.Add(new TooltipRegion(new Rectangle(428, 172, 41, 44), TooltipRegionType.TRASH_CONTAINER));

			// Full-layout positions are design pixels multiplied by UIELEMENT_SCALE_VECTOR, so the
			// crafting button sits at (21 * scale.X, 373 * scale.Y).
			_craftingButton = new GraphicalButton(new Vector2(21f * UI.UIElement.UIELEMENT_SCALE_VECTOR.X, 373 * UI.UIElement.UIELEMENT_SCALE_VECTOR.Y), _spriteSheetPath, _spriteSheetMapPath, null,
				"materials_button_press", "materials_button_hover", null,
				"materials_button_press", "materials_button_hover");
			_craftingButton.Pressed += CraftingPouchPressed;
			// The clipping rect is an offset box around the button position, and it gives a hit
			// area larger than the sprite. InitializeTooltips also adds this offset to the button
			// position to build the full-layout tooltip rectangle.
			_craftingButton._collisionClippingRect = new Rectangle(-20, -31, 140, 125);
			_craftingButton.AllowRightClick = true;

			_blockButton = new GraphicalButton(new Vector2(442f * UI.UIElement.UIELEMENT_SCALE_VECTOR.X, 372 * UI.UIElement.UIELEMENT_SCALE_VECTOR.Y), _spriteSheetPath, _spriteSheetMapPath, null,
				"blocks_button_press", "blocks_button_hover", null,
				"blocks_button_press", "blocks_button_hover");
			_blockButton.Pressed += BlockPouchPressed;
			_blockButton._collisionClippingRect = new Rectangle(-72, -25, 137, 125);
			_blockButton.AllowRightClick = true;

			_leftPouchButton = new GraphicalButton(new Vector2(231 * UI.UIElement.UIELEMENT_SCALE_VECTOR.X, 399 * UI.UIElement.UIELEMENT_SCALE_VECTOR.Y), _spriteSheetPath, _spriteSheetMapPath, null,
				"keyItems_button_press", "keyItems_button_hover", null,
				"keyItems_button_press", "keyItems_button_hover");
			_leftPouchButton.Pressed += LeftPouchPressed;
			_leftPouchButton._collisionClippingRect = new Rectangle(-70, -50, 190, 150);
			_leftPouchButton.AllowRightClick = true;

			// The simple icons share X = 5 and step down by 44 pixels, in this order: key items at
			// 59, blocks at 103, crafting at 147 and trash at 191.
			_simpleKeyItemsPouchButton = new GraphicalButton(new Vector2(5f, 59f), UI.UIElement._simpleSpriteSheetPath, UI.UIElement._simpleSpriteSheetMapPath, "icon_key", "icon_key_hover", "icon_key_hover",
				"icon_key", "icon_key_hover", "icon_key_hover");
			_simpleKeyItemsPouchButton.Pressed += LeftPouchPressed;
			_simpleKeyItemsPouchButton.AllowRightClick = true;

			_simpleBlockPouchButton = new GraphicalButton(new Vector2(5f, 59f + 44f), UI.UIElement._simpleSpriteSheetPath, UI.UIElement._simpleSpriteSheetMapPath, "icon_blocks", "icon_blocks_press", "icon_blocks_hover",
				"icon_blocks", "icon_blocks_press", "icon_blocks_hover");
			_simpleBlockPouchButton.Pressed += BlockPouchPressed;
			_simpleBlockPouchButton.AllowRightClick = true;

			_simpleCraftingPouchButton = new GraphicalButton(new Vector2(5f, 59f + 88f), UI.UIElement._simpleSpriteSheetPath, UI.UIElement._simpleSpriteSheetMapPath, "icon_materials", "icon_materials_press", "icon_materials_hover",
				"icon_materials", "icon_materials_press", "icon_materials_hover");
			_simpleCraftingPouchButton.Pressed += CraftingPouchPressed;
			_simpleCraftingPouchButton.AllowRightClick = true;

			_simpleTrashPouchButton = new GraphicalButton(new Vector2(5f, 59f + 132f), UI.UIElement._simpleSpriteSheetPath, UI.UIElement._simpleSpriteSheetMapPath, "icon_trash", "icon_trash_hover", "icon_trash_hover",
				"icon_trash", "icon_trash_hover", "icon_trash_hover");
			// The trash icon is wired to RightPouchPressed, the same handler as the full-layout
			// trash button.
			_simpleTrashPouchButton.Pressed += RightPouchPressed;
			_simpleTrashPouchButton.AllowRightClick = true;

			_rightPouchButton = new GraphicalButton(new Vector2(410 * UI.UIElement.UIELEMENT_SCALE_VECTOR.X, 289 * UI.UIElement.UIELEMENT_SCALE_VECTOR.Y), _spriteSheetPath, _spriteSheetMapPath, null,
				"trash_button_press", "trash_button_hover", null,
				"trash_button_press", "trash_button_hover");
			_rightPouchButton.Pressed += RightPouchPressed;
			_rightPouchButton.AllowRightClick = true;

			// The organize button is enabled and loot-all is disabled for the backpack. The grid
			// and separate buttons then get fixed coordinates that replace the positions they were
			// created with.
			HasOrganizeButton = true;
			HasLootAllButton = false;

			_gridButton.X = 192f;
			_gridButton.Y = 297f;

			_separateButton.X = 288f;
			_separateButton.Y = 297f;
		}

		/// <summary>
		/// The simple item area is a fixed 376x356 box at (61, 54). It holds 25 panels, each 7
		/// cells wide, so it offers up to 175 cells.
		/// </summary>
		protected override void InitializeSimpleInventory()
		{
			_titleBoxStart = new Vector2(88f, 15f);
			_simpleItemBounds = new Rectangle(61, 54, 376, 356);

			_numCellsWide = 7;
			// The panel holder is anchored at the top-left corner of _simpleItemBounds and gets
			// this container as its owner.
			_itemPanelBoxHolder = new ItemPanelBoxHolder(new Vector2((int)_simpleItemBounds.X, (int)_simpleItemBounds.Y), _simpleItemBounds.Width, _simpleItemBounds.Height, "Items", this);
			for (int i = 0; i < 25; i++)
				_itemPanelBoxHolder.AddPanel(_numCellsWide);
		}

		/// <summary>
		/// The full-layout small buttons are laid out from CloseButtonCenter in 32-pixel steps to
		/// its left. The grid button sits at X - 84, the separate button at X - 52 and loot-all at
		/// X + 20, all on the row CloseButtonCenter.Y - 15 + _smallButtonOffsetY.
		/// </summary>
		public override void InitializeButtons()
		{
			_minimizeButton = new GraphicalButton(new Vector2(CloseButtonCenter.X - 24f, CloseButtonCenter.Y - 24), _spriteSheetPath, _spriteSheetMapPath, null,
			"bag_min_press", "bag_min_hover", null,
				"bag_min_press", "bag_min_hover");
			_minimizeButton.Pressed += MinimizeButtonPressed;

			_simpleMinimizeButton = new GraphicalButton(new Vector2(403f, 3f), UI.UIElement._simpleSpriteSheetPath, UI.UIElement._simpleSpriteSheetMapPath, "button_min_simple", "button_min_simple_press", "button_min_simple_hover",
				"button_min_simple", "button_min_simple_press", "button_min_simple_hover");
			_simpleMinimizeButton.Pressed += MinimizeButtonPressed;

			_gridButton = new GraphicalButton(new Vector2((int)(CloseButtonCenter.X - 20f - 32f - 32f), (int)(CloseButtonCenter.Y - 15f + _smallButtonOffsetY)), _spriteSheetPath, _spriteSheetMapPath, "gridInventoryToggle_button",
				"gridInventoryToggle_button_press", "gridInventoryToggle_button_hover",
				"gridInventoryToggle_button", "gridInventoryToggle_button_press", "gridInventoryToggle_button_hover");
			_gridButton.Pressed += GridButtonPressed;

			_separateButton = new GraphicalButton(new Vector2((int)(CloseButtonCenter.X - 20f - 32f), (int)(CloseButtonCenter.Y - 15f + _smallButtonOffsetY)), _spriteSheetPath, _spriteSheetMapPath, "organize_button",
				"organize_min_press", "organize_min_hover",
				"organize_button", "organize_min_press", "organize_min_hover");
			_separateButton.Pressed += SeparateButtonPressed;

			// The simple sort and grid buttons sit below the item area at Y = 422, with X = 98 and
			// X = 60. Sort triggers OrganizeButtonPressed, while the full-layout organize art
			// triggers SeparateButtonPressed.
			_simpleOrganizeButton = new GraphicalButton(new Vector2(59f + 39f, 363f + 59f), UI.UIElement._simpleSpriteSheetPath, UI.UIElement._simpleSpriteSheetMapPath, "button_sort",
				"button_sort_press", "button_sort_hover",
				"button_sort", "button_sort_press", "button_sort_hover");
			_simpleOrganizeButton.Pressed += OrganizeButtonPressed;

			_lootAllButton = new GraphicalButton(new Vector2((int)(CloseButtonCenter.X + 20f), (int)(CloseButtonCenter.Y - 15f + _smallButtonOffsetY)), _spriteSheetPath, _spriteSheetMapPath, "lootAll_button",
				"lootAll_min_press", "lootAll_min_hover",
				"lootAll_button", "lootAll_min_press", "lootAll_min_hover");
			_lootAllButton.Pressed += LootAllButtonPressed;

			_simpleGridButton = new GraphicalButton(new Vector2(59f + 1f, 363f + 59f), UI.UIElement._simpleSpriteSheetPath, UI.UIElement._simpleSpriteSheetMapPath, "button_grid",
				"button_grid_press", "button_grid_hover",
				"button_grid", "button_grid_press", "button_grid_hover");
			_simpleGridButton.Pressed += GridButtonPressed;
		}

		/// <summary>
		/// Tooltip regions are appended for the active layout. Simple mode calls the base
		/// initializer and then adds the icon rectangles. Full mode skips the base call and adds
		/// both the pouch regions and the close, grid and organize regions itself.
		/// </summary>
		public override void InitializeTooltips()
		{
			if (DisplayingSimple)
			{
				base.InitializeTooltips();

				if (_simpleKeyItemsPouchButton != null)
				{
					// Simple icons have no clipping rect, so each region is just the icon's
					// position and sprite size.
					_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_simpleKeyItemsPouchButton.X, (int)_simpleKeyItemsPouchButton.Y, _simpleKeyItemsPouchButton.Width, _simpleKeyItemsPouchButton.Height), TooltipRegionType.KEY_ITEMS_CONTAINER));
				}

				if (_simpleTrashPouchButton != null)
				{
					_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_simpleTrashPouchButton.X, (int)_simpleTrashPouchButton.Y, _simpleTrashPouchButton.Width, _simpleTrashPouchButton.Height), TooltipRegionType.TRASH_CONTAINER));
				}

				if (_simpleCraftingPouchButton != null)
				{
					_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_simpleCraftingPouchButton.X, (int)_simpleCraftingPouchButton.Y, _simpleCraftingPouchButton.Width, _simpleCraftingPouchButton.Height), TooltipRegionType.CRAFTING_CONTAINER));
				}

				if (_simpleBlockPouchButton != null)
				{
					_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_simpleBlockPouchButton.X, (int)_simpleBlockPouchButton.Y, _simpleBlockPouchButton.Width, _simpleBlockPouchButton.Height), TooltipRegionType.BLOCK_CONTAINER));
				}
			}
			else
			{
				if (_leftPouchButton != null)
				{
					// Full-layout regions are the button position shifted by the clipping rect.
					// For the left pouch that gives (231 * scale.X - 70, 399 * scale.Y - 50) with
					// size 190x150.
					_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)(_leftPouchButton.X + _leftPouchButton._collisionClippingRect.X), (int)(_leftPouchButton.Y + _leftPouchButton._collisionClippingRect.Y), _leftPouchButton._collisionClippingRect.Width, _leftPouchButton._collisionClippingRect.Height), TooltipRegionType.KEY_ITEMS_CONTAINER));
				}

				if (_rightPouchButton != null)
				{
					_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)(_rightPouchButton.X + _rightPouchButton._collisionClippingRect.X), (int)(_rightPouchButton.Y + _rightPouchButton._collisionClippingRect.Y), _rightPouchButton._collisionClippingRect.Width, _rightPouchButton._collisionClippingRect.Height), TooltipRegionType.TRASH_CONTAINER));
				}

				if (_craftingButton != null)
				{
					_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)(_craftingButton.X + _craftingButton._collisionClippingRect.X), (int)(_craftingButton.Y + _craftingButton._collisionClippingRect.Y), _craftingButton._collisionClippingRect.Width, _craftingButton._collisionClippingRect.Height), TooltipRegionType.CRAFTING_CONTAINER));
				}

				if (_blockButton != null)
				{
					_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)(_blockButton.X + _blockButton._collisionClippingRect.X), (int)(_blockButton.Y + _blockButton._collisionClippingRect.Y), _blockButton._collisionClippingRect.Width, _blockButton._collisionClippingRect.Height), TooltipRegionType.BLOCK_CONTAINER));
				}

				// The close region is the square that circumscribes the close button circle, with
				// side 2 * CloseButtonRadius.
				_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)(CloseButtonCenter.X - CloseButtonRadius), (int)(CloseButtonCenter.Y - CloseButtonRadius), (int)(CloseButtonRadius * 2f), (int)(CloseButtonRadius * 2f)), TooltipRegionType.CONTAINER_CLOSE));
				// The grid and organize regions reuse that square size at fixed offsets from
				// CloseButtonCenter: X - 64 for grid and X + 20 for organize.
				_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)(CloseButtonCenter.X - 32f - 32f), (int)(CloseButtonCenter.Y - 15f + _smallButtonOffsetY), (int)(CloseButtonRadius * 2f), (int)(CloseButtonRadius * 2f)), TooltipRegionType.GRID_BUTTON));
				_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)(CloseButtonCenter.X + 20f), (int)(CloseButtonCenter.Y - 15f + _smallButtonOffsetY), (int)(CloseButtonRadius * 2f), (int)(CloseButtonRadius * 2f)), TooltipRegionType.CONTAINER_ORGANIZE));
			}
		}

		/// <summary>
		/// The texture and size are swapped before the tooltips are rebuilt, so the new regions
		/// match the active layout. _itemBounds changes only in full mode, because the simple
		/// layout uses _simpleItemBounds.
		/// </summary>
		public override void SetSimple(bool simple)
		{
			DisplayingSimple = simple;

			if (simple == true)
			{
				// The simple layout uses a fixed texture name under _containerRootTexturePath
				// rather than the config entry.
				_texture = ContentHandler.GetTexture(_containerRootTexturePath + "simple_inventory_primary_clean");
				_spriteBounds = _texture.Bounds;
				// Width and height always follow the loaded texture's bounds.
				_width = _spriteBounds.Width;
				_height = _spriteBounds.Height;
			}
			else
			{
				ContainerConfigData containerConfigData = Config.GetContainerConfigData(_configName);
				_texture = ContentHandler.GetTexture(_containerRootTexturePath + containerConfigData.TextureName);
				_spriteBounds = _texture.Bounds;
				_width = _spriteBounds.Width;
				_height = _spriteBounds.Height;
				_itemBounds = containerConfigData.ItemBounds;
			}

			InitializeTooltips();
		}

		public override void Update(GameTime gameTime, Hud hud)
		{
			// The base update runs first. The active layout's four pouch buttons then update
			// against the container's current X and Y.
			base.Update(gameTime, hud);

			if (DisplayingSimple == false)
			{
				_leftPouchButton.UpdateNew(gameTime, X, Y, this);
				_rightPouchButton.UpdateNew(gameTime, X, Y, this);
				_craftingButton.UpdateNew(gameTime, X, Y, this);
				_blockButton.UpdateNew(gameTime, X, Y, this);
			}
			else
			{
				_simpleKeyItemsPouchButton.UpdateNew(gameTime, X, Y, this);
				_simpleTrashPouchButton.UpdateNew(gameTime, X, Y, this);
				_simpleCraftingPouchButton.UpdateNew(gameTime, X, Y, this);
				_simpleBlockPouchButton.UpdateNew(gameTime, X, Y, this);
			}

			// While the trash pouch highlight is fading, the full-layout trash button is forced
			// into its hover state at that alpha. This happens in either layout and touches only
			// _rightPouchButton.
			if (SpaceGame._playerEntity._trashPouch._hightlightAlpha > 0f)
			{
				_rightPouchButton._overrideAlpha = SpaceGame._playerEntity._trashPouch._hightlightAlpha;
				_rightPouchButton._hovering = true;
			}
		}

		/// <summary>
		/// Makes up to 10 random draws with replacement from Contents and returns the first
		/// stealable item it draws. It can return null even when a stealable item exists: with 1
		/// stealable item among 20, the chance of 10 misses is 0.95^10, about 0.60.
		/// </summary>
		public InventoryItem FindValidStealable()
		{
			// An empty inventory returns null at once, which keeps Random.Next(0) out of the loop.
			if (Contents.Count == 0)
				return null;

			for (int i = 0; i < 10; i++)
			{
				int randNum = MathUtils.random.Next(Contents.Count);
				InventoryItem tryItem = Contents[randNum];
				if (tryItem.Stealable)
					return tryItem;
			}

			return null;
		}

		/// <summary>
		/// In either layout, only the key-item and trash pouch buttons are tested here. Any other
		/// point falls through to the base check.
		/// </summary>
		public override bool IsButtonAtPoint(float localMouseX, float localMouseY)
		{
			if (DisplayingSimple == false)
			{
				if (_leftPouchButton.IsAtPoint(localMouseX, localMouseY) == true)
				{
					return true;
				}
				else if (_rightPouchButton.IsAtPoint(localMouseX, localMouseY) == true)
				{
					return true;
				}
			}
			else
			{
				if (_simpleKeyItemsPouchButton.IsAtPoint(localMouseX, localMouseY) == true)
				{
					return true;
				}
				else if (_simpleTrashPouchButton.IsAtPoint(localMouseX, localMouseY) == true)
				{
					return true;
				}
			}
			return base.IsButtonAtPoint(localMouseX, localMouseY);
		}

		protected void LeftPouchPressed(object sender, EventArgs e)
		{
			// Each pouch opens at a container-relative anchor near its button. In the simple
			// layout the X is always 24 and the Y values step by 44: key items at 78, crafting at
			// 121, blocks at 165 and trash at 209.
			Vector2 openPos = new Vector2(X + 257, Y + 425);

			if (DisplayingSimple)
			{
				openPos = new Vector2(X + 24, Y + 78);
			}

			SpaceGame._playerEntity._keyItemPouch.Open(openPos);
		}

		protected void RightPouchPressed(object sender, EventArgs e)
		{
			Vector2 openPos = new Vector2(X + 436, Y + 316);

			if (DisplayingSimple)
			{
				openPos = new Vector2(X + 24, Y + 121 + 88);
			}

			SpaceGame._playerEntity._trashPouch.Open(openPos);
		}

		protected void CraftingPouchPressed(object sender, EventArgs e)
		{
			Vector2 openPos = new Vector2(X + 47, Y + 398);

			if (DisplayingSimple)
			{
				openPos = new Vector2(X + 24, Y + 121);
			}

			SpaceGame._playerEntity._craftingPouch.Open(openPos);
		}

		protected void BlockPouchPressed(object sender, EventArgs e)
		{
			Vector2 openPos = new Vector2(X + 468, Y + 396);

			if (DisplayingSimple)
			{
				openPos = new Vector2(X + 24, Y + 121 + 44);
			}

			SpaceGame._playerEntity._blockPouch.Open(openPos);
		}

		public override void ItemAdded(InventoryItem item, bool addingMany = false)
		{
			base.ItemAdded(item, addingMany);
		}

		/// <summary>
		/// Ammo-like items join the group for their NewInventoryItemType, and a new group is
		/// created when none exists yet. Container items are opened and their contents are handled
		/// recursively, so nested containers feed the same groups. Items that are neither are
		/// ignored.
		/// </summary>
		public void HandleAddAmmo(InventoryItem item)
		{
			// The ammo test comes first, so an item that passes it is grouped as ammo even if it
			// is also a ContainerItem, and its contents are not scanned.
			if (item is Ammo || item is ThrowableEgg || item is Torch || item.NewInventoryItemType == InventoryItemType.BOTTLE_ROCKET || item.IsAmmo == true)
			{
				bool found = false;
				// The search is linear and stops at the first group with a matching type. That is
				// enough because this method never creates two groups of the same type.
				foreach (CombinedAmmo combinedAmmo in _combinedAmmoList)
				{
					if (combinedAmmo.InventoryItemType == item.NewInventoryItemType)
					{
						combinedAmmo.AddAmmo(item);

						found = true;
						break;
					}
				}

				if (found == false)
				{
					CombinedAmmo newCombinedAmmo = new CombinedAmmo(item.NewInventoryItemType);
					newCombinedAmmo.AddAmmo(item);

					_combinedAmmoList.Add(newCombinedAmmo);
				}
			}
			else if (item is ContainerItem)
			{
				foreach (InventoryItem containedItem in ((ContainerItem)item).GetContainerUI().Contents)
				{
					HandleAddAmmo(containedItem);
				}
			}
		}

		public void HandleRemoveAmmo(InventoryItem item)
		{
			// Ammo, eggs, torches, bottle rockets and other IsAmmo items are taken out of a group
			// here, matching the items HandleAddAmmo groups.
			if (item is Ammo || item is ThrowableEgg || item is Torch || item.NewInventoryItemType == InventoryItemType.BOTTLE_ROCKET || item.IsAmmo == true)
			{
				// The loop runs backwards, so a group can be removed inside it, and it stops after
				// the first matching group. A group is dropped once its total reaches zero or
				// below.
				for (int i = _combinedAmmoList.Count-1; i >= 0; i--)
				{
					CombinedAmmo combinedAmmo = _combinedAmmoList[i];

					if (combinedAmmo.InventoryItemType == item.NewInventoryItemType)
					{
						combinedAmmo.RemoveAmmo(item);

						if (combinedAmmo.TotalQuantity <= 0)
						{
							_combinedAmmoList.Remove(combinedAmmo);
						}

						break;
					}
				}
			}
			else if (item is ContainerItem)
			{
				// Contained items are removed the same way they were added, before the container's
				// own quantity entry is adjusted.
				foreach (InventoryItem containedItem in ((ContainerItem)item).GetContainerUI().Contents)
				{
					HandleRemoveAmmo(containedItem);
				}

				// This total is keyed by the container's own type and reduced by the
				// container's amount once per removed container; the entry is removed at
				// zero or below.
				if (_itemTypeTotalQuantity.ContainsKey(item.NewInventoryItemType))
				{
					int existingAmmoCount = _itemTypeTotalQuantity[item.NewInventoryItemType];
					existingAmmoCount -= item.Amount;
					if (existingAmmoCount > 0)
					{
						_itemTypeTotalQuantity[item.NewInventoryItemType] = existingAmmoCount;
					}
					else
					{
						_itemTypeTotalQuantity.Remove(item.NewInventoryItemType);
					}
				}
			}
		}

		/// <summary>
		/// Returns the single group for the type, or null when the type has never been added or its
		/// group was emptied.
		/// </summary>
		public CombinedAmmo GetCombinedAmmo(InventoryItemType itemType)
		{
			CombinedAmmo anyCombinedAmmo = null;

			foreach (CombinedAmmo combinedAmmo in _combinedAmmoList)
			{
				if (combinedAmmo.InventoryItemType == itemType)
					return combinedAmmo;
			}

			return anyCombinedAmmo;
		}

		protected override void DrawButtons(SpriteBatch spriteBatch)
		{
			// The base buttons are drawn first, so the pouch buttons of the active layout appear
			// on top of them.
			base.DrawButtons(spriteBatch);

			if (DisplayingSimple == false)
			{
				_leftPouchButton.Draw(spriteBatch, X, Y, 1f);
				_rightPouchButton.Draw(spriteBatch, X, Y, 1f);
				_craftingButton.Draw(spriteBatch, X, Y, 1f);
				_blockButton.Draw(spriteBatch, X, Y, 1f);
			}
			else
			{
				_simpleKeyItemsPouchButton.Draw(spriteBatch, X, Y, 1f);
				_simpleTrashPouchButton.Draw(spriteBatch, X, Y, 1f);
				_simpleCraftingPouchButton.Draw(spriteBatch, X, Y, 1f);
				_simpleBlockPouchButton.Draw(spriteBatch, X, Y, 1f);
			}
		}

		/// <summary>
		/// Collects the groups a held item can fire, in the order of its PossibleActualAmmoType;
		/// the result is an empty list when nothing matches. An EnergyGlove ignores the ammo list:
		/// it gets the shared charge group, and only once the player flag is set.
		/// </summary>
		public List<CombinedAmmo> GetMatchingCombinedAmmo(HeldItem heldItem)
		{
			List<CombinedAmmo> combinedAmmoList = new List<CombinedAmmo>();

			if (heldItem is EnergyGlove)
			{
				if (SpaceGame._playerEntity.GetFlagValue("AquiredEnergyCharge") == true)
				{
					// The upgrade item is added only while the group is empty, so repeated calls
					// leave one item in it.
					if (_energyGloveChargeCombinedAmmo.AmmoItems.Count == 0)
						_energyGloveChargeCombinedAmmo.AddAmmo(new SignsOfLife.Entities.Items.HeldItems.Guns.EnergyWeapons.EnergyGloveUpgrade_Charge());

					combinedAmmoList.Add(_energyGloveChargeCombinedAmmo);
				}
			}
			else
			{
				// If PossibleActualAmmoType repeated a type, its group would be added again. The
				// list holds at most one group per type, so each distinct type adds at most one
				// entry.
				foreach (InventoryItemType invItem in heldItem.PossibleActualAmmoType)
				{
					foreach (CombinedAmmo combinedAmmo in _combinedAmmoList)
					{
						if (invItem == combinedAmmo.InventoryItemType)
						{
							combinedAmmoList.Add(combinedAmmo);
						}
					}
				}
			}

			return combinedAmmoList;
		}

		/// <summary>
		/// Drops the group from the list without removing its items from the container.
		/// </summary>
		public void RemoveCombinedAmmo(CombinedAmmo combinedAmmo)
		{
			_combinedAmmoList.Remove(combinedAmmo);
		}

		/// <summary>
		/// Asks the group to take ammoAmount out of this container and discards the group once it
		/// is empty. An unknown type does nothing.
		/// </summary>
		public void RemoveAmmo(InventoryItemType ammoType, int ammoAmount)
		{
			CombinedAmmo ammo = GetCombinedAmmo(ammoType);
			if (ammo != null)
			{
				ammo.RemoveAmmoAmount(this, ammoAmount);

				if (ammo.TotalQuantity <= 0)
				{
					_combinedAmmoList.Remove(ammo);
				}
			}
		}

		public PlayerEntity GetPlayer() { return _player; }

		/// <summary>
		/// Recipe counts are refreshed for every container. Hotbar slots (manual ones emptied of
		/// items that left) and carried weight are recalculated only when this is the player's own
		/// backpack; base.UnDirty runs last, after those refreshes.
		/// </summary>
		public override void UnDirty()
		{
			Container.UpdateRecipeQuantities();

			if (SpaceGame._playerEntity.GetInventory() == this)
			{
				NewHUD.CalculateSlots();
				NewHUD.VerifyManualSlots();
				CurItemWeight = CalculateWeight();
			}
			base.UnDirty();
		}
	}

	/// <summary>
	/// A plain container that is placed at (100, 100) and configured only by its "Jeweler Pouch"
	/// config entry, with no added behaviour.
	/// </summary>
	class JewelerPouchContainer : Container
	{
		static string configName = "Jeweler Pouch";

		public JewelerPouchContainer() : base(100, 100, configName)
		{
		}
	}
}
