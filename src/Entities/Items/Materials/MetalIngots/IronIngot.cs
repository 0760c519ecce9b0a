/*
 * Defines the iron ingot, a stackable MetalIngot with the ingot_iron sprite, IRON_INGOT type and a
 * description naming its crafting uses.
 */
using Microsoft.Xna.Framework.Graphics;

using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials.MetalIngots {
    class IronIngot : MetalIngot {
        public IronIngot() : base("ingot_iron") {
            Name = "Iron Ingot";
            Description = "A solid bar of refined iron. Can be used to craft various tools, armor and weapons.";
            NewInventoryItemType = InventoryItemType.IRON_INGOT;
        }

    }
}
