/*
 * Defines an armoire as a container item whose contents open in a GumpTechDrawer panel and which
 * uses the closed-armoire texture region for its appearance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Maps;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechArmoire : ContainerItem
    {
        public TechArmoire()
            : base(0, 0, new GumpTechDrawer(100, 100), ContentHandler.GetItemTextureBounds("tech_armoire_closed"))
        {
            Name = "Tech Armoire";
            Description = "A high-tech science fiction armoire. Primarily used for storing clothing.";
            StandOn = true;
            StandOnOptional = true;
            NewInventoryItemType = InventoryItemType.TECH_ARMOIRE;

            // Hands this armoire to its own container UI as the physical item, tying the panel to
            // this object.
            GetContainerUI().SetPhysicalItem(this);
        }
    }
}
