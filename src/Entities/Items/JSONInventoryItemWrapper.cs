/*
 * A plain data holder with no logic: one settable property for each kind of loaded item, all null
 * until something assigns them, so whatever fills it can set the property that matches an item's
 * kind and leave the rest empty.
 */
using SignsOfLife.Entities.Items.HeldItems.Melee;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;
using SignsOfLife.Entities.Items.HeldItems.Consumables.Potions;
using SignsOfLife.Entities.Items.HeldItems.Throwables;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items
{
    internal class JSONInventoryItemWrapper
    {
        public LoadedMeleeWeapon MeleeWeapon { get; set; }

        public LoadedContainerItem ContainerItem { get; set; }

        public ChugPotion Potion { get; set; }

        /// <summary>
        /// Vessel has the same ChugPotion type as Potion, so both properties accept the same kind
        /// of object.
        /// </summary>
        public ChugPotion Vessel { get; set; }

        public LoadedConsumable Consumable { get; set; }

        public LoadedThrowable Throwable { get; set; }

        public LoadedPlaceable Placeable { get; set; }

        public LoadedInventoryItem InventoryItem { get; set; }

        public LoadedHeldItem HeldItem { get; set; }

        public NewBattery Battery { get; set; }

        public CyberneticImplant CyberneticImplant { get; set; }
    }
}
