/*
 * Defines the strawberry seed item, whose constructor passes a fixed string to the Seed base
 * constructor and then sets the display name, the planting description and the inventory item
 * type.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Consumables;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Misc.Seeds
{
    class SeedStrawberry : Seed
    {
        public SeedStrawberry() : base("seed_delicious")
        {
            Name = "Strawberry Seed";
            Description = "A small round seed that will grow into a strawberry bush if planted in the ground. Requires bare dirt (no grass) to be planted.";
            // Ties this held item to its inventory entry type.
            NewInventoryItemType = InventoryItemType.SEED_STRAWBERRY;
        }
    }
}
