/*
 * Defines the cracked arrowheads, one stackable Material for each of bronze, copper, iron,
 * bornite, silver and steel. The classes differ only in sprite key, name, description and
 * inventory type. The descriptions tell the player to smelt five into an ingot, but none of these
 * classes holds any smelting logic.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    /// <summary>
    /// Bronze arrowhead, using the sprite key "arrowhead_bronze" and the BRONZE_ARROWHEAD type.
    /// </summary>
    class MaterialBronzeArrowhead : Material
    {
        public MaterialBronzeArrowhead() : base("arrowhead_bronze")
        {
            this.Name = "Cracked Bronze Arrowhead";
            this.Description = "An unusable bronze arrowhead. Smelt 5 together to produce a bronze ingot.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.BRONZE_ARROWHEAD;
        }
    }

    /// <summary>
    /// Copper arrowhead, using the sprite key "arrowhead_copper" and the COPPER_ARROWHEAD type.
    /// </summary>
    class MaterialCopperArrowhead : Material
    {
        public MaterialCopperArrowhead() : base("arrowhead_copper")
        {
            this.Name = "Cracked Copper Arrowhead";
            this.Description = "An unusable copper arrowhead. Smelt 5 together to produce a copper ingot.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.COPPER_ARROWHEAD;
        }
    }

    /// <summary>
    /// Iron arrowhead, using the sprite key "arrowhead_iron" and the IRON_ARROWHEAD type.
    /// </summary>
    class MaterialIronArrowhead : Material
    {
        public MaterialIronArrowhead() : base("arrowhead_iron")
        {
            this.Name = "Cracked Iron Arrowhead";
            this.Description = "An unusable iron arrowhead. Smelt 5 together to produce a iron ingot.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.IRON_ARROWHEAD;
        }
    }

    /// <summary>
    /// Shown to the player as bornite, while the class name, sprite key and inventory type all use
    /// the word jewel.
    /// </summary>
    class MaterialJewelArrowhead : Material
    {
        public MaterialJewelArrowhead() : base("arrowhead_jewel")
        {
            this.Name = "Cracked Bornite Arrowhead";
            this.Description = "An unusable bornite arrowhead. Smelt 5 together to produce a bornite ingot.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.JEWEL_ARROWHEAD;
        }
    }

    /// <summary>
    /// Silver arrowhead, using the sprite key "arrowhead_silver" and the SILVER_ARROWHEAD type.
    /// </summary>
    class MaterialSilverArrowhead : Material
    {
        public MaterialSilverArrowhead() : base("arrowhead_silver")
        {
            this.Name = "Cracked Silver Arrowhead";
            this.Description = "An unusable silver arrowhead. Smelt 5 together to produce a silver ingot.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.SILVER_ARROWHEAD;
        }
    }

    /// <summary>
    /// Steel arrowhead, using the sprite key "arrowhead_steel" and the STEEL_ARROWHEAD type.
    /// </summary>
    class MaterialSteelArrowhead : Material
    {
        public MaterialSteelArrowhead() : base("arrowhead_steel")
        {
            this.Name = "Cracked Steel Arrowhead";
            this.Description = "An unusable steel arrowhead. Smelt 5 together to produce a steel ingot.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.STEEL_ARROWHEAD;
        }
    }
}
