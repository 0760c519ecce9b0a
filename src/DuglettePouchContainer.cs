/*
 * Positioned container created from a fixed configuration name passed to the base constructor.
 */
using SignsOfLife.UI.Containers;

namespace SignsOfLife
{
	class DuglettePouchContainer : Container
	{
		private static string configName = "Makeshift Pouch";

		public DuglettePouchContainer(int posX, int posY) : base(posX, posY, configName)
		{
			
		}

	}
}
