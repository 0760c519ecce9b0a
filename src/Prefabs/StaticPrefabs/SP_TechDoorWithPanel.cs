using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Materials;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Tech door with an access panel. At level 0 anyone opens it; at a higher level the player
    /// needs an access card of at least that level.
    /// </summary>
    class SP_TechDoorWithPanel : RiggedDoor
    {
        private static int[,] _tileData = new int[4, 1] { { 999 }, { 999 }, { 999 }, { 999 } };
        private static int[,] _openTileData = new int[4, 1] { { 0 }, { 0 }, { 0 }, { 0 } };

        private int _level;

        public SP_TechDoorWithPanel() : base("Tech Door", _tileData, _openTileData, StaticPrefabType.TECH_DOOR_WITH_PANEL_MEDIUM, "Animations/Prefabs/StaticPrefabs/TechDoorWithPanel/tech_door_with_panel_")
        {
            Description = "A sliding door with an access panel beside it.";
        }

        public int GetLevel()
        {
            return _level;
        }

        public void SetLevel(int level)
        {
            _level = level;
            _animationPlayer.ClearBoneTextureOverrides();
            if (_level > 0)
            {
                _animationPlayer.AddBoneTextureOverride("tech_door_panel", "tech_door_panel_level" + _level);
            }
        }

        protected override bool CanBeUsedBy(PlayerEntity playerEntity)
        {
            if (_level == 0)
            {
                return true;
            }
            AccessCard accessCard = playerEntity.GetInventory().FindMatchingItem(InventoryItemType.ACCESS_CARD) as AccessCard;
            return accessCard != null && accessCard.GetLevel() >= _level;
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteAttributeString("Level", _level.ToString());
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("Level") != null)
            {
                SetLevel(int.Parse(itemXMLData.Attribute("Level").Value));
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            outmsg.Write(_level);
        }

        public override void NetworkDeserializeProperties(BinaryReader binReader)
        {
            base.NetworkDeserializeProperties(binReader);
            SetLevel(binReader.ReadInt32());
        }
    }
}
