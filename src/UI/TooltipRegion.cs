/*
 * Pairs a rectangle with a tooltip type and maps each type to the text shown for it. The static
 * lookup is a single switch. Most cases return fixed text, while the health, energy and ammo cases
 * read the current state of SpaceGame._playerEntity. Several button cases add the key currently
 * bound to the matching action, taken from KeyBindingsHandler. All values are read at call time,
 * and any type without a case gets null.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace SignsOfLife.UI
{
	/// <summary>
	/// The fields are public and set only in the constructor; the instance carries no other logic.
	/// </summary>
	class TooltipRegion
	{
		/// <summary>
		/// Stored exactly as passed in; the text for the region comes only from the type, through
		/// the static method.
		/// </summary>
		public Rectangle _regionRect;
		public TooltipRegionType _tooltipRegionType;

		/// <summary>
		/// Keeps both values as given, without validation.
		/// </summary>
		public TooltipRegion(Rectangle regionRect, TooltipRegionType tooltipRegionType)
		{
			_regionRect = regionRect;
			_tooltipRegionType = tooltipRegionType;
		}

		/// <summary>
		/// Builds the text fresh on each call, so callers see current stats and bindings.
		/// </summary>
		public static String GetTooltipDescriptionByTooltipRegionType(TooltipRegionType tooltipRegionType)
		{
            // Used by the key-binding cases, each of which fills it just before building its text.
            String str;

			switch (tooltipRegionType)
			{
				// Each value is cast to int, dropping the fraction, e.g. health 57.8 of 100 shows
				// as 57/100.
				case TooltipRegionType.HEALTH:
					return "Health (" + ((int)SpaceGame._playerEntity.Health).ToString() + "/" + ((int)SpaceGame._playerEntity.MaxHealth).ToString() + ") and Stamina (" + ((int)SpaceGame._playerEntity.Stamina).ToString() + "/" + ((int)SpaceGame._playerEntity.MaxStamina).ToString() + ")";
                
				// Three texts are possible. A NewBattery with charge left shows both the capacitor
				// and the battery levels. An empty NewBattery, or a battery slot that does not
				// hold a NewBattery, shows only the capacitor level plus an explanation.
				case TooltipRegionType.ENERGY:
					if (SpaceGame._playerEntity.Equipment.Battery is Entities.Items.HeldItems.NewBattery battery)
					{
						// A charge of exactly 0, or below, counts as empty.
						if (battery.BatteryCharge > 0)
						{
							return "Energy Capacitor (" + ((int)SpaceGame._playerEntity.Energy).ToString() + "/" + ((int)SpaceGame._playerEntity.MaxEnergy).ToString() + ") and Battery Charge (" + ((int)battery.BatteryCharge).ToString() + "/" + ((int)battery.BatteryCapacity).ToString() + ")";
						}
						else
						{
							return "Energy Capacitor (" + ((int)SpaceGame._playerEntity.Energy).ToString() + "/" + ((int)SpaceGame._playerEntity.MaxEnergy).ToString() + ") - The battery equipped in your MEG tool is empty, so you can only charge your capacitor with harvested energy.";
						}
					}
					else
					{
						return "Energy Capacitor (" + ((int)SpaceGame._playerEntity.Energy).ToString() + "/" + ((int)SpaceGame._playerEntity.MaxEnergy).ToString() + ") - You do not have a battery equipped, so you can only charge your capacitor with harvested energy.";
					}

				// The bound key text is added in parentheses, so the tooltip shows the current
				// shortcut even after rebinding.
				case TooltipRegionType.MEG_BUTTON:
					str = IO.KeyBindingsHandler.GetBoundString(IO.BindableAction.UI_MENU_MEG);
					return "MEG tool - An upgradeable, multipurpose tool. Items equipped in the MEG tool do not drop on death. + (" + str + ")";
               
				case TooltipRegionType.INVENTORY_BUTTON:
					str = IO.KeyBindingsHandler.GetBoundString(IO.BindableAction.TOGGLE_INVENTORY);
					return "Your Backpack - Your base container, where you store all of your bits and bobs. (" + str + ")";
                
				// Reads the same TOGGLE_INVENTORY binding as the backpack button.
				case TooltipRegionType.CYBERNETICS_BUTTON:
                    str = IO.KeyBindingsHandler.GetBoundString(IO.BindableAction.TOGGLE_INVENTORY);
                    return "Cyber mods for yo body. (" + str + ")";
                
				case TooltipRegionType.EQUIPMENT_BUTTON:
					str = IO.KeyBindingsHandler.GetBoundString(IO.BindableAction.UI_MENU_EQUIP);
					return "Equipment - Your currently equipped armor and accessories. (" + str + ")";

				case TooltipRegionType.CRAFTING_BUTTON:
					str = IO.KeyBindingsHandler.GetBoundString(IO.BindableAction.UI_MENU_CRAFTING);
					return "Crafting - See the recipes you have figured out how to make. (" + str + ")";
                
				// Apart from the ammo case, the cases from here on return fixed text.
				case TooltipRegionType.PROJECTS_BUTTON:
					return "Projects - Sort of like crafting, but for larger things. Projects must be placed on the block grid.";
                
				case TooltipRegionType.CREATIVE_BUTTON:
					return "Creative Container - A container full of items. Replenishes on each run of the game.";
                
				case TooltipRegionType.SCROLL_SLOTS:
					return "Scroll Slots - Automatically filled by items in your inventory. You can scroll through the items in a category with your mousewheel.";
                
				case TooltipRegionType.QUICK_SLOTS:
					return "Quick Slots - Some items can be placed in quick slots (they will tell you if they can) and then they can be used by tapping or pressing and holding the appropriate quick slot hotkey.";
                
				// The player, the held item and the override string are each null-checked in turn;
				// a non-null override replaces the generic ammo text.
				case TooltipRegionType.AMMO_DISPLAY:
					if (SpaceGame._playerEntity != null && SpaceGame._playerEntity.HeldItem != null && SpaceGame._playerEntity.HeldItem.OverrideAmmoDescriptionString != null)
					{
						return SpaceGame._playerEntity.HeldItem.OverrideAmmoDescriptionString;
					}
					
					return "Ammo - How much ammo you have available as well as how much ammo you have in your current clip.";
                
				case TooltipRegionType.BUFF_DISPLAY:
					return "Buffs - Helpful icons displaying your current status effects.";
                
				case TooltipRegionType.FULLNESS_DISPLAY:
					return "Fullness - Displays how full you are. As long as you aren't starving, you will regenerate health over time. Eating food and drinking potions requires fullness.";
                
				// The crafting filter buttons share one pattern, each naming the category it
				// shows.
				case TooltipRegionType.CRAFTING_SORT_MELEE:
					return "Show the melee weapons you can currently craft.";
                
				case TooltipRegionType.CRAFTING_SORT_RANGED:
					return "Show the ranged weapons you can currently craft.";
                
				case TooltipRegionType.CRAFTING_SORT_EQUIPMENT:
					return "Show the equipment you can currently craft.";
                
				case TooltipRegionType.CRAFTING_SORT_GADGETS:
					return "Show the gadgets you can currently craft.";
                
				case TooltipRegionType.CRAFTING_SORT_TOOLS:
					return "Show the tools you can currently craft.";
                
				case TooltipRegionType.CRAFTING_SORT_MATERIALS:
					return "Show the materials you can currently craft.";
                
				case TooltipRegionType.CRAFTING_SORT_CLOTHING:
					return "Show the clothing you can currently craft.";
                
				case TooltipRegionType.CRAFTING_SORT_CONSUMABLES:
					return "Show the consumables you can currently craft.";
                
				case TooltipRegionType.CRAFTING_SORT_FURNITURE:
					return "Show the furniture you can currently craft.";
                
				case TooltipRegionType.CRAFTING_SORT_TILES:
					return "Show the tiles you can currently craft.";
                
				case TooltipRegionType.CRAFTING_SORT_ALL:
					return "Show all of the things you can currently craft.";
                
				case TooltipRegionType.CRAFTING_ANALYZE:
					return "Allows you to target an item in order to find its recipe, if available. You can also right click any item in your Crafting Window to do the same.";
                
				case TooltipRegionType.CRAFTING_ALPHASORT:
					return "Toggles between automatic and alphabetical sorting.";
                
				case TooltipRegionType.CRAFTING_SEARCH:
					return "Search through recipes and the ingredients for recipes.";
                
				case TooltipRegionType.ENCUMBRANCE_DISPLAY:
					return "Displays how much your armor is affecting your movement. If you wear armor that is too bulky, your run speed, dodge-roll distance and backjump distance will be affected.";
                
				case TooltipRegionType.DEFENSE_DISPLAY:
					return "Displays how much your armor is reducing the damage you take.";
                
				// The escaped quotes appear as literal quote marks in the displayed text.
				case TooltipRegionType.AGIS_BUTTON:
					return "Calls AGIS, your \"friendly\" artificially \"intelligent\" friend!";
                
				case TooltipRegionType.LIGHT_BUTTON:
					return "Toggles your MEG tool's wrist light.";
                
				case TooltipRegionType.SCAN_BUTTON:
					return "Toggles the map display.";
                
				case TooltipRegionType.ALIEN_ENERGY:
					return "Your guess is as good as mine on this one buddy.";
                
				case TooltipRegionType.ARTIFACT_BUTTON:
					return "Some sort of strange alien artifact.";
                
				case TooltipRegionType.EXPAND_ALL:
					return "Expand all of the crafting categories.";
                
				case TooltipRegionType.COLLAPSE_ALL:
					return "Collapse all of the crafting categories.";
                
				// Item detail buttons: each text names the single action its button performs.
				case TooltipRegionType.ITEM_DETAIL_SPLIT:
					return "Splits the chosen amount of items off of this stack of items.";
                
				case TooltipRegionType.ITEM_DETAIL_AMMO:
					return "Select an ammo type.";
                
				case TooltipRegionType.ITEM_DETAIL_TRASH:
					return "Remove this item.";
                
				case TooltipRegionType.ITEM_DETAIL_FLIP:
					return "Flip this item.";
                
				case TooltipRegionType.ITEM_DETAIL_ROTATE:
					return "Rotate this item.";
                
				case TooltipRegionType.ITEM_DETAIL_USE:
					return "Use this item.";
                
				case TooltipRegionType.ITEM_DETAIL_RENAME:
					return "Add a label to this item.";

				// Container and menu controls, followed by descriptions of containers that collect
				// items on their own.
				case TooltipRegionType.CONTAINER_CLOSE:
					return "Close this container.";
                
				case TooltipRegionType.CONTAINER_ORGANIZE:
					return "Auto-organize this container.";
                
				case TooltipRegionType.MENU_CLOSE:
					return "Close this menu";
                
				case TooltipRegionType.DECORATIVE:
					return "This is just a decorative doodad";
                
				case TooltipRegionType.KEY_ITEMS_CONTAINER:
					return "This container automatically collects any key items you find.";
                
				case TooltipRegionType.TRASH_CONTAINER:
					return "This container holds items you have chosen to delete, and will be emptied when you leave the game.";
                
				case TooltipRegionType.CRAFTING_CONTAINER:
					return "This container automatically collects crafting materials picked up by your grab laser.";
                
				case TooltipRegionType.BLOCK_CONTAINER:
					return "This container automatically collects blocks picked up by your grab laser.";
                
				// Each gem slot case names the item the slot accepts and the function that item
				// upgrades.
				case TooltipRegionType.GUMP_MEG_EXTRACT:
					return "This slot holds rubies, which upgrade your wrist laser.";
                
				case TooltipRegionType.GUMP_MEG_ANALYZE:
					return "This slot holds amethysts, which upgrade your wrist scanner.";
                
				case TooltipRegionType.GUMP_MEG_MANIPULATE:
					return "This slot holds saphires, which upgrade your grab laser.";
                
				case TooltipRegionType.GUMP_MEG_ILLUMINATE:
					return "This slot holds topazes, which upgrade your wrist light.";
                
				case TooltipRegionType.GUMP_MEG_GRAPPLE:
					return "This slot holds emeralds, which upgrade your grapple laser.";
                
				case TooltipRegionType.GUMP_MEG_LENS:
					return "This slot holds lenses, which allow you to dig through tougher materials.";
                
				case TooltipRegionType.GUMP_MEG_BATTERY:
					return "This slot holds batteries, which upgrade your energy capacity.";

				case TooltipRegionType.CONTAINER_LOOT_ALL:
					return "Takes all the items from a container into your inventory.";

				case TooltipRegionType.SWAP_BUTTON:
					return "Swap between Automatic and Manual item slots.";
                
				// HUD icon cases name the kind of item that fills each slot.
				case TooltipRegionType.HUD_ICON_BLOCKS:
					return "Blocks that you can build with will be in this slot.";
                
				case TooltipRegionType.HUD_ICON_CONSUMABLE:
					return "Things that you can eat or drink will be in this slot.";
                
				case TooltipRegionType.HUD_ICON_DIG:
					return "Digging tools will be in this slot.";
                
				case TooltipRegionType.HUD_ICON_GADGET:
					return "Gadgets will be in this slot.";
                
				case TooltipRegionType.HUD_ICON_MELEE:
					return "Melee weapons will be in this slot.";
                
				case TooltipRegionType.HUD_ICON_RANGED:
					return "Ranged weapons will be in this slot.";
                
				case TooltipRegionType.HUD_ICON_THROWABLE:
					return "Throwable things will be in this slot.";
                
				case TooltipRegionType.GRID_BUTTON:
					return "Swap between the Grid inventory and the Gridless inventory.";
                
				// INPUT_ITEMS and INPUT_ADDITIVE return identical text.
				case TooltipRegionType.INPUT_ITEMS:
					return "This slot is for items you would like to process or cook.";
                
				case TooltipRegionType.INPUT_ADDITIVE:
					return "This slot is for items you would like to process or cook.";
                
				case TooltipRegionType.INPUT_FUEL:
					return "This slot is where you should put fuel such as logs, sticks or plant fibers.";
                
				case TooltipRegionType.INPUT_FIRESTARTER:
					return "This slot is where you should put a firestarter.";
                
				case TooltipRegionType.OUTPUT_ITEMS:
					return "You can take processed items from here.";
                
				// The \n escape starts a new line in the displayed text.
				case TooltipRegionType.MEG_DESCRIPTION:
					return "The MEG tool is your wrist mounted multi-purpose utility device. It can be upgraded with gems to enhance the various functions.\nNote: Nothing equipped in your MEG tool will drop when you die.";
                
                case TooltipRegionType.CODEX_BUTTON:
                    return "This button opens your Codex, which you can use to track the creatures you've scanned.";

                case TooltipRegionType.TOGGLE_CYBERNETIC:
                    return "You can use this to toggle a cybernetic off or on.";

                case TooltipRegionType.HELP_BUTTON:
                    return "Help with various topics.";
            }

			// Reached by any type without a case; callers get null and have to cope with there
			// being no text.
			return null;
		}
	}
}
