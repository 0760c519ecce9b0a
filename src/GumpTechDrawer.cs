/*
 * Positioned container with a fixed configuration name; its sound type becomes HARD after base
 * construction.
 */
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;

namespace SignsOfLife
{
	class GumpTechDrawer : Container
	{
		private static string configName = "Tech Drawers";

		public GumpTechDrawer(int posX, int posY) : base(posX, posY, configName)
		{
			_containerSoundType = ContainerSoundType.HARD;

		}
    }
}
