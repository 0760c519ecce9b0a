/*
 * Defines the med cabinet furniture item, setting its name, description and inventory type and
 * making it optionally standable.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechMedCabinet : FurnitureItem
    {

        
        public TechMedCabinet() : base("tech_med_cabinet")
        {
            Name = "Tech Med Cabinet";
            Description = "An.";
            NewInventoryItemType = InventoryItemType.TECH_MED_CABINET;

            StandOn = true;
            StandOnOptional = true;
        }
    }
}
