namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Three-tile-wide grav lift.
    /// </summary>
    class SP_GravLiftWide : SP_GravLift
    {
        private static int[,] _tileData = new int[1, 3] { { 999, 999, 999 } };

        public SP_GravLiftWide() : base("Wide Grav Lift", _tileData, StaticPrefabType.GRAV_LIFT_WIDE, "Animations/Prefabs/StaticPrefabs/GravLiftWide/grav_lift_wide_")
        {
        }
    }
}
