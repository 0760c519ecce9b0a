using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Frame_Of_References;
using SignsOfLife.Entities.Entity_Components.Stats;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Constructors;
using SignsOfLife.UI;
using SignsOfLife.UI.Dialogs;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Particles;
using SignsOfLife.Network;
using SignsOfLife.Network.NetworkPackets;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Tools
{
    /// <summary>
    /// Base for tools, placed at the origin with its sprite bounds found by name and the category
    /// set to Tool.
    /// </summary>
    internal class Tool : InventoryItem
    {
        public Tool(string spriteName) : base(0, 0, ContentHandler.GetItemTextureBounds(spriteName))
        {
            Category = "Tool";
        }
    }
}
