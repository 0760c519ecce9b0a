/*
 * Defines stackable silk by passing the key "silk" to Material; unlike the sibling items, it sets
 * no Description.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class MaterialSilk : Material
    {
        public MaterialSilk()
            : base("silk")
        {
            Name = "Silk";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.SILK;
        }
    }
}
