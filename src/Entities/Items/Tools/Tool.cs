/*
 * Base class for tools with named sprites: it looks up the sprite's texture rectangle by name,
 * places the item at 0,0 and sets its category to Tool; subclasses supply the rest.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Utils;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Particles;
using SignsOfLife.Network;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Tools
{
    internal class Tool : InventoryItem
    {
        public Tool(string spriteName) : base(0, 0, ContentHandler.GetItemTextureBounds(spriteName))
        {
            Category = "Tool";
        }
    }
}
