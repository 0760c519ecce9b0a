/*
 * Positioned container with a fixed configuration name, whose sound type is set to HARD after the
 * base constructor runs.
 */
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;

namespace SignsOfLife
{
	class ChestContainer : Container
	{
		private static string configName = "Wooden Footlocker";

		public ChestContainer(int posX, int posY) : base(posX, posY, configName)
		{
			_containerSoundType = ContainerSoundType.HARD;

		}

	}
}
