/*
 * Declares an empty blueprint item type with only a parameterless constructor.
 */
namespace SignsOfLife.Entities.Items.Blueprints
{
    internal class Schematic
    {
        public Schematic() { }
    }
}
