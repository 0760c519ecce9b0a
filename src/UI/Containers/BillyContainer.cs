/*
 * Opens at (100, 100) with the "Billy Satchel" container layout.
 */
namespace SignsOfLife.UI.Containers
{
    class BillyContainer : Container
    {
        private static string configName = "Billy Satchel";

        public BillyContainer() : base(100, 100, configName)
        {
        }
    }
}
