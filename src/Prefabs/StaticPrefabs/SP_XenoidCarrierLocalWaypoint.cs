namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Waypoint pad inside the Xenoid carrier; the map keeps a list of them.
    /// </summary>
    class SP_XenoidCarrierLocalWaypoint : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[2, 2] { { 0, 0 }, { 999, 999 } };

        public SP_XenoidCarrierLocalWaypoint() : base("Xenoid Carrier Local Waypoint", _tileData, StaticPrefabType.XENOID_CARRIER_LOCAL_WAYPOINT)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/XenoidCarrierLocalWaypoint/xenoid_carrier_local_waypoint_", "idle", "active");
            State = _animationPlayer.CurrentAnimation;
            Description = "A pad of alien stone marked with glowing symbols.";
            CodexCategory = "Alien Architecture";
        }
    }
}
