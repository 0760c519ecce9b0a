/*
 * Defines stackable cotton, tagged with the "forager" auto-organize string that is shared with
 * logs, herbs, sticks, sap and plant fiber.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class MaterialCotton : Material
    {

        public MaterialCotton() : base("cotton")
        {
            this.Stackable = true;
            this.Name = "Cotton";
            this.Description = "A tuft of space cotton.";
            this.NewInventoryItemType = InventoryItemType.COTTON;

            this.AutoOrganizeString = "forager";
        }
    }
}
