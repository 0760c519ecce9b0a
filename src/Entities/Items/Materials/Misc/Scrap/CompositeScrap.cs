/*
 * Defines composite scrap as a stackable variant of pod scrap. Its sprite is picked at random from
 * four composite sprites on construction. Because the PodScrap constructor runs first, its
 * description is replaced here. PodScrap's two grinder drops are followed by two more for PLASTIC
 * and IRON_INGOT with the stone grinder blade, and AddGrinderOverrideItemDrop decides how repeated
 * drop types combine.
 */
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials.Misc.Scrap
{
    internal class CompositeScrap : PodScrap
    {
        public CompositeScrap() 
            : base (GetRandomSpriteString())
        {
            Name = "Composite Scrap";
            NewInventoryItemType = InventoryItemType.COMPOSITE_SCRAP;
            Description = "Mangled bits of gear that were destroyed when you crashed on the planet. Useful materials can be reclaimable by using a Material Grinder.";
            Stackable = true;
            AddGrinderOverrideItemDrop(InventoryItemType.PLASTIC, 1, InventoryItemType.GRINDER_BLADE_STONE);
            AddGrinderOverrideItemDrop(InventoryItemType.IRON_INGOT, 1, InventoryItemType.GRINDER_BLADE_STONE);
        }
        private static string GetRandomSpriteString()
        {
            switch (MathUtils.random.Next(0, 4))
            {
                case 0: return "armor_scrap_composite_0";
                case 1: return "armor_scrap_composite_1";
                case 2: return "armor_scrap_composite_2";
                case 3: return "armor_scrap_composite_3";
                default: return "armor_scrap_composite_0";
            }
        }
    }
}
