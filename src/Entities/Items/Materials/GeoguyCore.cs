/*
 * Defines the Rock Core organic material on the geocore sprite, stackable, with Stealable turned
 * off.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class GeoguyCore : OrganicMaterial
    {
        public GeoguyCore()
            : base("geocore")
        {

            Name = "Rock Core";
            Description = "Glowing chunk of rock, presumably from a weird rock creature.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.GEOGUY_CORE;
            Stealable = false;
        }

    }
}
