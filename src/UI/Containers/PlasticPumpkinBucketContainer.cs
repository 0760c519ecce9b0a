/*
 * A container named "Plastic Pumpkin Bucket" at the given position, which uses the HARD container
 * sound type.
 */
namespace SignsOfLife.UI.Containers
{
    class PlasticPumpkinBucketContainer : Container
    {
        private static string configName = "Plastic Pumpkin Bucket";

        public PlasticPumpkinBucketContainer(int posX, int posY) : base(posX, posY, configName)
        {
            _containerSoundType = ContainerSoundType.HARD;
        }
    }
}
