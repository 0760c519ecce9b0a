/*
 * Defines Wool, a stackable organic material on the wool sprite, with a FuelValue of 7, between
 * wood pieces and impure biofuel.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialWool : OrganicMaterial
    {
        public MaterialWool()
            : base("wool")
        {
            Name = "Wool";
            Description = "Tufts of wool from a sheep. It has been genetically modified to be extra fluffy at the expense of being quite flammable.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.WOOL;
            FuelValue = 7;
        }
    }
}
