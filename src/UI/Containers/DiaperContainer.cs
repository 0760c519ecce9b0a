/*
 * A container that gives the name "Diaper" and a fixed position to the base.
 */
namespace SignsOfLife.UI.Containers
{
    class DiaperContainer : Container
    {
        private static string configName = "Diaper";

        public DiaperContainer() : base(100, 100, configName)
        {
        }
    }
}
