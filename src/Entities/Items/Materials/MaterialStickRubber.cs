/*
 * Defines the stackable rubbery stick, the rubber-wood twin of MaterialStick, with a random sprite
 * from four variants, fuel 1, the forager tag, and a grinder override giving one rubbery wood
 * board.
 */
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials
{
    class MaterialStickRubber : Material
    {

        public MaterialStickRubber() : base(GetRandomSpriteString())
        {
            this.Name = "Rubbery Stick";
            this.Description = "A small piece of rubbery wood.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.STICK_RUBBER;
            this.FuelValue = 1;
            this.AutoOrganizeString = "forager";
            this.AddGrinderOverrideItemDrop(InventoryItemType.RUBBER_WOOD_BOARD, 1, InventoryItemType.GRINDER_BLADE_STONE);
        }

        /// <summary>
        /// Static so it can be called in the base constructor argument before the instance exists.
        /// Results 0 to 3 map to stick_rubber_0 to stick_rubber_3, with stick_rubber_0 as the
        /// fallback.
        /// </summary>
        private static string GetRandomSpriteString()
        {
            switch (MathUtils.random.Next(0, 4))
            {
                case 0:
                    return "stick_rubber_0";

                case 1:
                    return "stick_rubber_1";

                case 2:
                    return "stick_rubber_2";

                case 3:
                    return "stick_rubber_3";
            }
            return "stick_rubber_0";
        }
    }
}
