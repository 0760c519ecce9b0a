/*
 * Parameterless container placed at 100, 100 with a fixed configuration name.
 */
using SignsOfLife.UI.Containers;

namespace SignsOfLife
{
    internal class HunterPouchContainer : Container
	{
		private static string configName = "Hunter Pouch";

        public HunterPouchContainer() : base(100, 100, configName)
		{

        }

    }
}
