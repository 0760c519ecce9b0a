using SignsOfLife.Entities;
using System.Xml;
using System.Xml.Linq;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Security gate of the hangar. It cannot be worked by hand: the utility arm opens the gate
    /// whose key matches the test just passed.
    /// </summary>
    class SP_HangarSecurityGate : RiggedDoor
    {
        private static int[,] _tileData = new int[5, 1] { { 999 }, { 999 }, { 999 }, { 999 }, { 999 } };
        private static int[,] _openTileData = new int[5, 1] { { 0 }, { 0 }, { 0 }, { 0 }, { 0 } };

        public int _gateKey;

        public SP_HangarSecurityGate() : base("Hangar Security Gate", _tileData, _openTileData, StaticPrefabType.HANGAR_SECURITY_GATE, "Animations/Prefabs/StaticPrefabs/HangarSecurityGate/hangar_security_gate_")
        {
            HasCursorOverride = false;
            Description = "A heavy security gate. It is opened from a control station.";
        }

        protected override bool CanBeUsedBy(PlayerEntity playerEntity)
        {
            return false;
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteAttributeString("GateKey", _gateKey.ToString());
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("GateKey") != null)
            {
                _gateKey = int.Parse(itemXMLData.Attribute("GateKey").Value);
            }
        }
    }
}
