/*
 * Sets up the primitive bandage, a Bandage using the bandage_primitive icon with its own name,
 * description and inventory type.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Xenoid
{
    class BandagePrimitive : Bandage
    {
        public BandagePrimitive() : base(ContentHandler.GetItemTextureBounds("bandage_primitive"))
        {
            Name = "Primitive Bandage";
            Description = "A rough wrap of plant fibres. Wrap it around a wound to stop the bleeding.";
            NewInventoryItemType = InventoryItemType.BANDAGE_PRIMITIVE;
        }
    }
}
