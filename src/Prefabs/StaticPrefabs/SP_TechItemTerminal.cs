using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Materials;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Storage terminal holding one item. A player whose access card reaches the terminal's level
    /// takes the item out ("idle" becomes "empty").
    /// </summary>
    class SP_TechItemTerminal : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[2, 2] { { 0, 0 }, { 0, 0 } };

        public InventoryItemType _containedItemType = InventoryItemType.NULL;
        public InventoryItem _containedItem;
        private int _level;

        public SP_TechItemTerminal() : base("Tech Item Terminal", _tileData, StaticPrefabType.TECH_ITEM_TERMINAL)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/TechItemTerminal/tech_item_terminal_", "idle", "empty");
            _requiresFloor = false;
            HasCursorOverride = true;
            State = "idle";
            Description = "A secure storage terminal. It opens for the right access card.";
            CodexCategory = "Human Technology";
        }

        public void SetLevel(int level)
        {
            _level = level;
        }

        private bool CanOpen(PlayerEntity playerEntity)
        {
            if (_level <= 0)
            {
                return true;
            }
            AccessCard accessCard = playerEntity.GetInventory().FindMatchingItem(InventoryItemType.ACCESS_CARD) as AccessCard;
            return accessCard != null && accessCard.GetLevel() >= _level;
        }

        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            base.RightClicked(globalMouseX, globalMouseY);
            if (State != "idle" || !CanOpen(SpaceGame._playerEntity))
            {
                return;
            }
            if (_containedItem == null && _containedItemType != InventoryItemType.NULL)
            {
                _containedItem = InventoryItemHandler.GetNewItemByItemType(_containedItemType);
            }
            if (_containedItem == null)
            {
                return;
            }
            Map.PopItemAt(GlobalCenter.X, GlobalCenter.Y, _containedItem, 3f, 6f);
            _containedItem = null;
            _containedItemType = InventoryItemType.NULL;
            SetState("empty", true);
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteAttributeString("ContainedItemType", ((int)_containedItemType).ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteAttributeString("Level", _level.ToString(CultureInfo.InvariantCulture));
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("ContainedItemType") != null)
            {
                _containedItemType = (InventoryItemType)int.Parse(itemXMLData.Attribute("ContainedItemType").Value, CultureInfo.InvariantCulture);
            }
            if (itemXMLData.Attribute("Level") != null)
            {
                _level = int.Parse(itemXMLData.Attribute("Level").Value, CultureInfo.InvariantCulture);
            }
        }
    }
}
