/*
 * A container built from the "Tech Pouch" configuration, keeping the base constructor's sound
 * type.
 */
namespace SignsOfLife.UI.Containers
{
    class TechPouchContainer : Container
    {
        private static string configName = "Tech Pouch";

        public TechPouchContainer(int posX, int posY) : base(posX, posY, configName)
        {
        }
    }
}
