/*
 * A container that gives the name "Key Item Pouch" and a fixed position to the base.
 */
namespace SignsOfLife.UI.Containers
{
    class KeyItemPouchContainer : Container
    {
        private static string configName = "Key Item Pouch";

        public KeyItemPouchContainer() : base(100, 100, configName)
        {
        }
    }
}
