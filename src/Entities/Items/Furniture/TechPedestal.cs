/*
 * Defines the pedestal furniture item from the pioneer_station_pedestal sprite, with its name and
 * inventory type, and makes it optionally standable.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechPedestal : FurnitureItem
    {

        
        public TechPedestal() : base("pioneer_station_pedestal")
        {
            Name = "Tech Pedestal";
            NewInventoryItemType = InventoryItemType.TECH_PEDESTAL;

            StandOn = true;
            StandOnOptional = true;
        }
       
    }
}
