namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_XenoidCarrierManufacturerNW : SP_XenoidCarrierManufacturerQuadrant
    {
        private static int[,] _tileData = new int[3, 3] { { 0, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 } };

        public SP_XenoidCarrierManufacturerNW() : base("Xenoid Carrier Manufacturer NW", _tileData, StaticPrefabType.XENOID_CARRIER_MANUFACTURER_NW, "Animations/Prefabs/StaticPrefabs/XenoidCarrierManufacturer/xenoid_carrier_manufacturer_nw_")
        {
        }
    }
}
