/*
 * Sets up the cloth bandage, a Bandage using the bandage_cloth icon with its own name, description
 * and inventory type.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Xenoid
{
    class BandageCloth : Bandage
    {
        public BandageCloth() : base(ContentHandler.GetItemTextureBounds("bandage_cloth"))
        {
            Name = "Cloth Bandage";
            Description = "A strip of clean cloth. Wrap it around a wound to stop the bleeding.";
            NewInventoryItemType = InventoryItemType.BANDAGE_CLOTH;
        }
    }
}
