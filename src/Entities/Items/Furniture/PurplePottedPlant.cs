/*
 * Defines a decorative furniture item. It sets only its sprite ("potted_plant_1"), name,
 * description and inventory type, and otherwise behaves as FurnitureItem does.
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
    class PurplePottedPlant : FurnitureItem
    {
        public PurplePottedPlant()
            : base("potted_plant_1")
        {
            Name = "Purple Potted Plant";
            Description = "A genuine (looking) purple plant.";
            NewInventoryItemType = InventoryItemType.POTTED_PLANT_PURPLE;
        }
    }
}
