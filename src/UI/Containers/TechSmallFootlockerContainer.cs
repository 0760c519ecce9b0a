/*
 * A container built from the "Small Tech Footlocker" configuration at the given position, with the
 * hard container sound.
 */
namespace SignsOfLife.UI.Containers
{
    class TechSmallFootlockerContainer : Container
    {
        private static string configName = "Small Tech Footlocker";

        public TechSmallFootlockerContainer(int posX, int posY) : base(posX, posY, configName)
        {
            _containerSoundType = ContainerSoundType.HARD;
        }
    }
}
