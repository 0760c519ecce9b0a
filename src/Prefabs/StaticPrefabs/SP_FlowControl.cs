namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Flow control console of the Xenoid carrier; the map keeps the one it has.
    /// </summary>
    class SP_FlowControl : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[3, 2] { { 0, 0 }, { 0, 0 }, { 999, 999 } };

        public SP_FlowControl() : base("Xenoid Carrier Flow Control", _tileData, StaticPrefabType.XENOID_CARRIER_FLOW_CONTROL)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/XenoidCarrierFlowControl/xenoid_carrier_flow_control_", "idle", "active");
            State = _animationPlayer.CurrentAnimation;
            Description = "An alien console through which energy flows to the rest of the ship.";
            CodexCategory = "Alien Technology";
        }
    }
}
