/*
 * Defines the Raw Choice Meat organic material on the meat_choiceSteak sprite, stackable as
 * RAW_CHOICE_MEAT.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialRawChoiceMeat : OrganicMaterial
    {
        public MaterialRawChoiceMeat()
            : base("meat_choiceSteak")
        {
            Name = "Raw Choice Meat";
            Description = "A high quality cut of red meat.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.RAW_CHOICE_MEAT;
        }
    }
}
