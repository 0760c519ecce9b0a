/*
 * Defines a furniture item that sets only its "tech_bar" sprite, name, description and inventory
 * type, with all behaviour coming from FurnitureItem.
 */
using SignsOfLife.Utils;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoGame;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Maps;
using SignsOfLife.UI.Containers;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechBar : FurnitureItem
    {
        public TechBar()
            : base("tech_bar")
        {
            Name = "Tech Bar";
            Description = "A high quality bar.";
            NewInventoryItemType = InventoryItemType.TECH_BAR;
        }
    }
}
