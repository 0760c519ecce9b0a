/*
 * Defines a decorative furniture item. It only sets its sprite ("potted_plant_0"), display name,
 * description and inventory type; everything else comes from FurnitureItem.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Utils;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using Lidgren.Network;

namespace SignsOfLife.Entities.Items.Furniture
{
    class GreenPottedPlant : FurnitureItem
    {
        public GreenPottedPlant()
            : base("potted_plant_0")
        {
            Name = "Green Potted Plant";
            Description = "A lovely green plant. Its fake, but doesn't it look real!";
            NewInventoryItemType = InventoryItemType.POTTED_PLANT_GREEN;
        }
    }
}
