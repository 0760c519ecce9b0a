/*
 * A stackable soap item in the cleaning product category. It has no behaviour of its own, and
 * everything is set in the constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Maps;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using Lidgren.Network;
using SignsOfLife.Network;


namespace SignsOfLife.Entities.Items.Materials {
    class BarOfSoap : InventoryItem {

        public BarOfSoap()
            : base(0, 0, ContentHandler.GetItemTextureBounds("barOfSoap")) {

            Category = "Cleaning Product";
            // Stackable lets several bars share one inventory slot.
            Stackable = true;
            Name = "Bar of Soap";
            Description = "A bar of soap, used for cleaning surfaces and skin.";
            NewInventoryItemType = InventoryItemType.BAR_OF_SOAP;
        }
    }
}
