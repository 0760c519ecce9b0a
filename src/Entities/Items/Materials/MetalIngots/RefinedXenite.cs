/*
 * An inventory material item built on MetalIngot with the "refined_xenite" sprite, its display
 * text and item type; the XML save and load overrides only defer to the base class.
 */
using System.Xml;
using System.Xml.Linq;

namespace SignsOfLife.Entities.Items.Materials.MetalIngots {
    class RefinedXenite : MetalIngot {
        public RefinedXenite() :
            base("refined_xenite") {
            this.Name = "Refined Strange Metal";
            this.Description = "一块奇怪的紫色金属，制作十分精良，用途未知。";

            this.NewInventoryItemType = InventoryItemType.REFINED_XENITE;
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter) {
            base.WriteXMLAttributes(xmlWriter);
        }
        public override void ReadXMLAttributes(XElement itemXMLData) {
            base.ReadXMLAttributes(itemXMLData);
        }
    }
}
