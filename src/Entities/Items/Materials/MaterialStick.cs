/*
 * Defines the stackable stick, whose sprite is drawn at random from four variants when it is
 * built. It has fuel 1, the forager tag, and a stone-blade grinder override giving one wood board.
 */
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials
{
    class MaterialStick : Material
    {

        public MaterialStick() : base(GetRandomSpriteString())
        {
            this.Name = "Stick";
            this.Description = "A small piece of wood.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.STICK;
            this.FuelValue = 1;
            this.AutoOrganizeString = "forager";
            this.AddGrinderOverrideItemDrop(InventoryItemType.WOOD_BOARD, 1, InventoryItemType.GRINDER_BLADE_STONE);
        }

        /// <summary>
        /// Static because it runs as the base constructor argument, where instance members are not
        /// reachable. Results 0 to 3 select stick_0 to stick_3, and any other value falls back to
        /// stick_0.
        /// </summary>
        private static string GetRandomSpriteString()
        {
            switch (MathUtils.random.Next(0, 4))
            {
                case 0:
                    return "stick_0";

                case 1:
                    return "stick_1";

                case 2:
                    return "stick_2";

                case 3:
                    return "stick_3";
            }
            return "stick_0";
        }
    }
}
