/*
 * Container with a fixed configuration name, always placed at position 100, 100.
 */
using SignsOfLife.UI.Containers;

namespace SignsOfLife
{
	internal class ExcavatorPouchContainer : Container
	{
		private static string configName = "Excavator Pouch";

		public ExcavatorPouchContainer() : base(100, 100, configName)
		{

		}


	}
}
