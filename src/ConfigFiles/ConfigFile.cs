/*
 * Empty base class that config types such as PlayerConfig derive from.
 */
namespace SignsOfLife.ConfigFiles
{
    internal class ConfigFile
    {
        public ConfigFile()
        {

        }
    }
}
