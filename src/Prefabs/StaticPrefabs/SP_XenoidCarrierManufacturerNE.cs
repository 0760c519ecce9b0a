namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_XenoidCarrierManufacturerNE : SP_XenoidCarrierManufacturerQuadrant
    {
        private static int[,] _tileData = new int[3, 3] { { 0, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 } };

        public SP_XenoidCarrierManufacturerNE() : base("Xenoid Carrier Manufacturer NE", _tileData, StaticPrefabType.XENOID_CARRIER_MANUFACTURER_NE, "Animations/Prefabs/StaticPrefabs/XenoidCarrierManufacturer/xenoid_carrier_manufacturer_ne_")
        {
        }
    }
}
