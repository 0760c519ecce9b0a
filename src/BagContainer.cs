/*
 * Container built at a given position from the fixed configuration name below.
 */
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;

namespace SignsOfLife
{
	
	class BagContainer : Container
	{
		private static string configName = "Leather Bag";

		public BagContainer(int posX, int posY) : base(posX, posY, configName)
		{
			
		}

	}
}
