/*
 * Defines a block satchel: an auto-organizing container item over a BlockPouchContainer, using the
 * leather satchel sprite and the "blocks" organize string.
 */
using SignsOfLife.UI.Containers;
using Microsoft.Xna.Framework;
namespace SignsOfLife.Entities.Items.Containers {
    class BlockSatchel : AutoOrganizeContainer {
        public BlockSatchel() : base(InventoryItemType.BLOCK_SATCHEL, "Block Satchel",
            new BlockPouchContainer(100, 100), "container_leather_satchel") {
            Name = "Block Satchel";
            Description = "A tidy leather satchel, whose primary purpose is to carry various goods.";
            // The item exists but is not shown to the player.
            HiddenFromPlayer = true;
            AutoOrganizeString = "blocks";
        }
    }
}
