/*
 * A container built from the "Cargo Hold" configuration that plays hard container sounds. Two 18
 * by 18 squares at x 31 and x 431, both at y 210, are marked as decorative tooltip regions.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;

namespace SignsOfLife.UI.Containers
{
    /// <summary>
    /// The cargo hold type of container.
    /// </summary>
    class CargoHoldContainer : Container
    {
        /// <summary>
        /// Basic construcotr
        /// </summary>
        public CargoHoldContainer(int posX, int posY) : base(posX, posY, configName, 0)
        {
            _containerSoundType = ContainerSoundType.HARD;

            // Each region is a rectangle (x, y, width, height) in the container's local space.
            _tooltipRegions.Add(new TooltipRegion(new Microsoft.Xna.Framework.Rectangle(31, 210, 18, 18), TooltipRegionType.DECORATIVE));
            _tooltipRegions.Add(new TooltipRegion(new Microsoft.Xna.Framework.Rectangle(431, 210, 18, 18), TooltipRegionType.DECORATIVE));
        }

        /// <summary>
        /// Name it
        /// </summary>
        private static string configName = "Cargo Hold";
    }
}
