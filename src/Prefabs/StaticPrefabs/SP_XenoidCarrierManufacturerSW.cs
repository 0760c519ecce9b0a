namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_XenoidCarrierManufacturerSW : SP_XenoidCarrierManufacturerQuadrant
    {
        private static int[,] _tileData = new int[3, 3] { { 0, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 } };

        public SP_XenoidCarrierManufacturerSW() : base("Xenoid Carrier Manufacturer SW", _tileData, StaticPrefabType.XENOID_CARRIER_MANUFACTURER_SW, "Animations/Prefabs/StaticPrefabs/XenoidCarrierManufacturer/xenoid_carrier_manufacturer_sw_")
        {
        }
    }
}
