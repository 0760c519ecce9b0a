/*
 * Parameterless container placed at 100, 100 using its fixed configuration name.
 */
using SignsOfLife.UI.Containers;

namespace SignsOfLife
{
    internal class ForagerPouchContainer : Container
	{
		private static string configName = "Forager Pouch";

        public ForagerPouchContainer() : base(100, 100, configName)
		{

        }

    }
}
