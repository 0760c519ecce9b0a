namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Wide roll-up garage door of the pioneer station.
    /// </summary>
    class SP_PioneerGarageDoor : RiggedDoor
    {
        private static int[,] _tileData = new int[4, 2] { { 999, 999 }, { 999, 999 }, { 999, 999 }, { 999, 999 } };
        private static int[,] _openTileData = new int[4, 2] { { 999, 999 }, { 0, 0 }, { 0, 0 }, { 0, 0 } };

        public SP_PioneerGarageDoor() : base("Pioneer Garage Door", _tileData, _openTileData, StaticPrefabType.PIONEER_GARAGE_DOOR, "Animations/Prefabs/StaticPrefabs/PioneerGarageDoor/pioneer_garage_door_")
        {
            Description = "A heavy roll-up door of the pioneer station garage.";
        }
    }
}
