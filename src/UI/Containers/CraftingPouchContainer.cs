/*
 * A container that passes the name "Crafting Pouch" and its position to the base Container.
 */
namespace SignsOfLife.UI.Containers
{
    class CraftingPouchContainer : Container
    {
        private static string configName = "Crafting Pouch";

        public CraftingPouchContainer(int posX, int posY) : base(posX, posY, configName)
        {
        }
    }
}
