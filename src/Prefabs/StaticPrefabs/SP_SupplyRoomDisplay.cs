namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Wall display of the supply room that shows what the utility arm is doing; the arm sets it
    /// to its own state.
    /// </summary>
    class SP_SupplyRoomDisplay : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[2, 3] { { 0, 0, 0 }, { 0, 0, 0 } };

        public SP_SupplyRoomDisplay() : base("Supply Room Display", _tileData, StaticPrefabType.SUPPLY_ROOM_DISPLAY)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/SupplyRoomDisplay/supply_room_display_", "idle",
                "deployLight", "retractLight", "deployGrab", "retractGrab", "deployDig", "retractDig", "deployScan", "retractScan");
            _requiresFloor = false;
            State = "idle";
            Description = "A display showing the status of the supply room's utility arm.";
            CodexCategory = "Human Technology";
        }

        public SP_HephaestusUtilityArm UtilityArm { get; set; }
    }
}
