/*
 * Defines the seismic imager components item, an inventory item in the Construction Parts category
 * with its token sprite, name and item type and no extra behaviour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.Entities.Items.Materials
{
    class SeismicImagerParts : InventoryItem
    {
        public SeismicImagerParts()
            : base(0, 0, ContentHandler.GetItemTextureBounds("token_seismic_imager"))
        {
            Category = "Construction Parts";

            Name = "Seismic Imager Components";
            NewInventoryItemType = InventoryItemType.SEISMIC_IMAGER_PARTS;
        }
    }
}
