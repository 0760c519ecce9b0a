/*
 * A container built from the "Small Tech Crate" configuration at the given position, using the
 * hard sound.
 */
namespace SignsOfLife.UI.Containers
{
    class TechCrateSmallContainer : Container
    {
        private static string configName = "Small Tech Crate";

        public TechCrateSmallContainer(int posX, int posY) : base(posX, posY, configName)
        {
            _containerSoundType = ContainerSoundType.HARD;
        }
    }
}
