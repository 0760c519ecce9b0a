/*
 * A container named "Tech Toilet" at the given position, which uses the HARD container sound type.
 */
namespace SignsOfLife.UI.Containers
{
    class ToiletContainer : Container
    {
        private static string configName = "Tech Toilet";

        public ToiletContainer(int posX, int posY) : base(posX, posY, configName)
        {
            _containerSoundType = ContainerSoundType.HARD;
        }
    }
}
