namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_XenoidCarrierManufacturerSE : SP_XenoidCarrierManufacturerQuadrant
    {
        private static int[,] _tileData = new int[3, 3] { { 0, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 } };

        public SP_XenoidCarrierManufacturerSE() : base("Xenoid Carrier Manufacturer SE", _tileData, StaticPrefabType.XENOID_CARRIER_MANUFACTURER_SE, "Animations/Prefabs/StaticPrefabs/XenoidCarrierManufacturer/xenoid_carrier_manufacturer_se_")
        {
        }
    }
}
