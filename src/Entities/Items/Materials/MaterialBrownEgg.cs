/*
 * Defines the Brown Egg organic material on the egg_brown sprite, stackable as BROWN_EGG. Its
 * description is built by joining four string pieces into one text.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialBrownEgg : OrganicMaterial
    {
        public MaterialBrownEgg()
            : base("egg_brown")
        {
            Name = "Brown Egg";
            Description = "As far as I can tell, this is some kind of small jelly-like creature "
                + "suspended in a hard protective shell. I haven't figured out how "
                + "to communicate with the creature, but if I find out I will "
                + "probably let you know.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.BROWN_EGG;
        }
    }
}
