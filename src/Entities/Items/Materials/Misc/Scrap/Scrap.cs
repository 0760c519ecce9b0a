/*
 * Base scrap material that starts non-stackable; subclasses may set Stackable back to true.
 */
namespace SignsOfLife.Entities.Items.Materials.Misc.Scrap
{
    internal class Scrap : Material
    {
        public Scrap(string spriteName) 
            : base (spriteName)
        {
            Stackable = false;
        }
    }
}
