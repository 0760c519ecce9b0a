/*
 * Defines the Springtail Nectar organic material on the springtail_nectar sprite, stackable, with
 * inventory type SPRINGTAIL_NECTAR.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialSpringtailNectar : OrganicMaterial
    {
        public MaterialSpringtailNectar()
            : base("springtail_nectar")
        {
            Name = "Springtail Nectar";
            Description = "This came out of a springtail when you killed it. To be honest, I don't know why you kept it. I would have thrown it away.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.SPRINGTAIL_NECTAR;
        }
    }
}
