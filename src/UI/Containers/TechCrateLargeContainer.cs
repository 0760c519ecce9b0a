/*
 * A container built from the "Large Tech Crate" configuration at the given position, using the
 * hard sound.
 */
namespace SignsOfLife.UI.Containers
{
    class TechCrateLargeContainer : Container
    {
        private static string configName = "Large Tech Crate";

        public TechCrateLargeContainer(int posX, int posY) : base(posX, posY, configName)
        {
            _containerSoundType = ContainerSoundType.HARD;
        }
    }
}
