/*
 * A container that passes the name "Dropped Backpack" and its position to the base Container.
 */
namespace SignsOfLife.UI.Containers
{
    class DroppedBackpackContainer : Container
    {
        private static string configName = "Dropped Backpack";

        public DroppedBackpackContainer(int posX, int posY) : base(posX, posY, configName)
        {
        }
    }
}
