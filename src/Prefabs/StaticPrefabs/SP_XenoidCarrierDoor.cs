using System.Collections.Generic;
using SignsOfLife.Entities;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Door of the Xenoid carrier. It has no handle: it stands open while any device powers it
    /// through the conduits and shuts when the last one stops.
    /// </summary>
    class SP_XenoidCarrierDoor : RiggedDoor
    {
        private static int[,] _tileData = new int[4, 1] { { 999 }, { 999 }, { 999 }, { 999 } };
        private static int[,] _openTileData = new int[4, 1] { { 0 }, { 0 }, { 0 }, { 0 } };

        private List<StaticPrefab> _powerSources = new List<StaticPrefab>();

        public SP_XenoidCarrierDoor() : base("Xenoid Carrier Door", _tileData, _openTileData, StaticPrefabType.XENOID_CARRIER_DOOR, "Animations/Prefabs/StaticPrefabs/XenoidCarrierDoor/xenoid_carrier_door_")
        {
            HasCursorOverride = false;
            Description = "An alien door with no visible handle. Energy seems to run into it through the walls.";
            CodexCategory = "Alien Architecture";
        }

        public bool IsPowered
        {
            get { return _powerSources.Count > 0; }
        }

        protected override bool CanBeUsedBy(PlayerEntity playerEntity)
        {
            return false;
        }

        public void Power(StaticPrefab deviceProvidingPower)
        {
            if (!_powerSources.Contains(deviceProvidingPower))
            {
                _powerSources.Add(deviceProvidingPower);
            }
            Open();
        }

        public void Unpower()
        {
            _powerSources.Clear();
            Close();
        }
    }
}
