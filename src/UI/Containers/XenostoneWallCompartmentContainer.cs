/*
 * A container named "Xenostone Wall Compartment" at the given position, which uses the HARD
 * container sound type.
 */
namespace SignsOfLife.UI.Containers
{
    class XenostoneWallCompartmentContainer : Container
    {
        private static string configName = "Xenostone Wall Compartment";

        public XenostoneWallCompartmentContainer(int posX, int posY) : base(posX, posY, configName)
        {
            _containerSoundType = ContainerSoundType.HARD;
        }
    }
}
