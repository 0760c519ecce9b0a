/*
 * Defines bronze scrap as a stackable scrap item whose sprite is picked at random from three
 * bronze sprites on construction.
 */
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials.Misc.Scrap
{
    internal class ScrapBronze : Scrap
    {
        public ScrapBronze() 
            : base (GetRandomSpriteString())
        {
            Name = "Bronze Scrap";
            Description = "Some bits of bronze scraps. Can be melted down into bronze ingots.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.SCRAP_BRONZE;
        }

        /// <summary>
        /// Static so it can run as the base constructor argument. Next(0, 3) returns 0, 1 or 2,
        /// each mapped to its own sprite, so the default branch only guards other values.
        /// </summary>
        private static string GetRandomSpriteString()
        {
            switch (MathUtils.random.Next(0, 3))
            {
                case 0:
                    {
                        return "bronze_scrap_0";
                    }
                case 1: { return "bronze_scrap_1"; }
                case 2: { return "bronze_scrap_2"; }
                default: return "bronze_scrap_0";
            }
        }
    }
}
