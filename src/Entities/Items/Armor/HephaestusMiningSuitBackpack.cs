/*
 * Defines the Hephaestus mining backpack as a BackArmor with one texture and an inline display
 * name, then tags its inventory item type.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class HephaestusMiningSuitBackpack : BackArmor
    {
        private static string _textureName = "h_mining_back";

        public HephaestusMiningSuitBackpack()
            : base(_textureName, "Hephaestus Mining Backpack")
        {
            NewInventoryItemType = InventoryItemType.HEPHAESTUS_MINING_SUIT_BACKPACK;
        }
    }
}
