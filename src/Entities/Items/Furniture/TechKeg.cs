/*
 * Defines the keg furniture item, setting its name, description and inventory type and making it
 * optionally standable.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechKeg : FurnitureItem
    {   

        public TechKeg() : base("tech_keg")
        {
            Name = "Tech Keg";
            Description = "An.";
            NewInventoryItemType = InventoryItemType.TECH_KEG;

            StandOn = true;
            StandOnOptional = true;
        }
    }
}
