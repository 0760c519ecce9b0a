/*
 * Defines a grinder blade base class that looks up a sprite rectangle by name, places the item at
 * 0,0 and sets its category to Tool. The three subclasses differ only in sprite name, display
 * name, description and item type. The yield percentages appear only in the description text;
 * nothing here computes a yield.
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
    internal class GrinderBlade : InventoryItem
    {
        /// <summary>
        /// Derives directly from InventoryItem, yet makes the same base call and sets the same
        /// category as Tool.
        /// </summary>
        public GrinderBlade(string spriteName) : base(0, 0, ContentHandler.GetItemTextureBounds(spriteName))
        {
            Category = "Tool";
        }
    }

    /// <summary>
    /// The iron variant; only its text and item type differ from the others.
    /// </summary>
    internal class GrinderBlade_Iron : GrinderBlade
    {
        public GrinderBlade_Iron() : base("grinder_blade_iron")
        {
            Name = "Iron Grinder Blade";

            Description = "An iron grinder blade, used in a Material Grinder to grind up items. Due to its halfway decent quality, it has a 50% yield for ground up items.";

            NewInventoryItemType = InventoryItemType.GRINDER_BLADE_IRON;
        }
    }

    /// <summary>
    /// The steel variant; only its text and item type differ from the others.
    /// </summary>
    internal class GrinderBlade_Steel : GrinderBlade
    {
        public GrinderBlade_Steel() : base("grinder_blade_steel")
        {
            Name = "Steel Grinder Blade";

            Description = "A steel grinder blade, used in a Material Grinder to grind up items. Due to its excellent quality, it has a 75% yield for ground up items.";

            NewInventoryItemType = InventoryItemType.GRINDER_BLADE_STEEL;
        }
    }

    /// <summary>
    /// The stone variant; only its text and item type differ from the others.
    /// </summary>
    internal class GrinderBlade_Stone : GrinderBlade
    {
        public GrinderBlade_Stone() : base("grinder_blade_stone")
        {
            Name = "Stone Grinder Blade";

            Description = "A simple stone grinder blade, used in a Material Grinder to grind up items. Due to its relatively poor quality, it only has a 25% yield for ground up items.";

            NewInventoryItemType = InventoryItemType.GRINDER_BLADE_STONE;
        }
    }
}
