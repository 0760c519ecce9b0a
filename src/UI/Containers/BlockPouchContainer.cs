/*
 * A container window placed by its caller, using the "Block Pouch" layout.
 */
namespace SignsOfLife.UI.Containers
{
    class BlockPouchContainer : Container
    {
        private static string configName = "Block Pouch";

        public BlockPouchContainer(int posX, int posY) : base(posX, posY, configName)
        {
        }
    }
}
