/*
 * Defines the locker furniture item from its closed sprite, setting its name, description and
 * inventory type and making it optionally standable.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechLocker : FurnitureItem
    {

        
        public TechLocker() : base("tech_locker_closed")
        {
            Name = "Tech Locker";
            Description = "An.";
            NewInventoryItemType = InventoryItemType.TECH_LOCKER;

            StandOn = true;
            StandOnOptional = true;
        }
    }
}
