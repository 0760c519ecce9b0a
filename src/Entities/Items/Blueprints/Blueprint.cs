/*
 * A blueprint item that records which item type it teaches. When the local player uses it, every
 * recipe whose first result is that type is added to the crafting window. If at least one recipe
 * was new, the blueprint is removed from its container. SetBlueprintType is the single setter and
 * also rewrites the name and description; the XML and network readers both call it, so a loaded
 * blueprint gets the same name. The type is stored as its integer enum value in both formats.
 */
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using SignsOfLife.Crafting;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items.Blueprints
{
    /// <summary>
    /// Plans for one kind of item: using it teaches the recipes that make that item and uses the
    /// blueprint up.
    /// </summary>
    class Blueprint : InventoryItem
    {
        /// <summary>
        /// NONE marks an unset blueprint, and Use teaches nothing from it.
        /// </summary>
        InventoryItemType _blueprintType = InventoryItemType.NONE;

        public Blueprint() : base(0, 0, ContentHandler.GetItemTextureBounds("blueprint"))
        {
            Name = "Blueprint";
            Description = "Plans for building something.";
            Category = "blueprints";
            NewInventoryItemType = InventoryItemType.BLUEPRINT;
            InventoryCursorOverrideType = CursorType.USE;
        }

        public InventoryItemType BlueprintType
        {
            get { return _blueprintType; }
        }

        public void SetBlueprintType(InventoryItemType blueprintType)
        {
            _blueprintType = blueprintType;
            // When the item type has no name, the current name and description are kept.
            string itemName = ContentHandler.GetItemName(blueprintType);
            if (itemName != null)
            {
                Name = "Blueprint: " + itemName;
                Description = "Plans for building a " + itemName + ". Use it to learn how.";
            }
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
            // Only the local player's crafting window is changed. Other players' use, and unset
            // blueprints, stop after the base behaviour.
            if (playerEntity != SpaceGame._playerEntity || _blueprintType == InventoryItemType.NONE)
            {
                return;
            }
            bool learned = false;
            foreach (Recipe recipe in Config.GetRecipes())
            {
                // A recipe matches only through its first result item; recipes with a null or
                // empty result list are skipped.
                if (recipe.ResultItems == null || recipe.ResultItems.Count == 0 || recipe.ResultItems[0].InventoryItemType != _blueprintType)
                {
                    continue;
                }
                // Known recipes don't set learned. For example, with three matching recipes of
                // which one is new, the blueprint is used up; if all three are known, it stays.
                if (!SpaceGame._hud._craftingWindow._recipes.Contains(recipe))
                {
                    SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                    learned = true;
                }
            }
            if (learned && getContainer() != null)
            {
                getContainer().RemoveItem(this, true, -1, false);
            }
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteStartAttribute("BlueprintType");
            xmlWriter.WriteString(((int)_blueprintType).ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("BlueprintType") != null)
            {
                // The attribute holds the enum's integer value, written with the invariant culture
                // by WriteXMLAttributes.
                SetBlueprintType((InventoryItemType)int.Parse(itemXMLData.Attribute("BlueprintType").Value, CultureInfo.InvariantCulture));
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            outmsg.Write((int)_blueprintType);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            // The read order must mirror NetworkSerialize: base fields first, then one Int32 for
            // the type.
            SetBlueprintType((InventoryItemType)inmsg.ReadInt32());
        }
    }
}
