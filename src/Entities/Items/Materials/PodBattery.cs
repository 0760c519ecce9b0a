/*
 * Defines a non-stackable item in the Electrical category, drawn with the xenoid_dynamo sprite.
 */
using SignsOfLife.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Materials
{
    class PodBattery : InventoryItem
    {
        public PodBattery()
            : base(0, 0, ContentHandler.GetItemTextureBounds("xenoid_dynamo"))
        {
            Category = "Electrical";

            Stackable = false;
        }
    }
}
