/*
 * Defines a flippable furniture item drawn from the "computer" sprite. It sets only its name,
 * description and inventory type and relies on FurnitureItem for everything else.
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
    class TechComputer : FurnitureItem
    {
        public TechComputer()
            : base("computer")
        {
            Name = "Computer";
            Description = "A science fiction machine that does some kind of math or something.";
            IsFlippable = true;
            NewInventoryItemType = InventoryItemType.TECH_COMPUTER;
        }
    }
}
