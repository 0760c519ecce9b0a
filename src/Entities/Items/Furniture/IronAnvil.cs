/*
 * Declares an anvil furniture item with no behavior of its own; the constructor passes
 * "crafting_anvil" to FurnitureItem and sets the name, description, inventory type and the
 * StandOn, StandOnOptional and IsFlippable flags.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.Furniture
{
    class IronAnvil : FurnitureItem
    {
        public IronAnvil() 
            : base("crafting_anvil")
        {
            Name = "Iron Anvil";
            Description = "A great big hunk of iron, with a great big flat bit on the top that you're apparently supposed to whack things on. I'll be honest, I'm not totally sure how these things work.";

            StandOn = true;
            StandOnOptional = true;
            IsFlippable = true;

            NewInventoryItemType = InventoryItemType.IRON_ANVIL;
        }
    }
}
