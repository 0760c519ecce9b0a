namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Communications antenna; the minimap shows each one as a signal.
    /// </summary>
    class SP_PioneerCommAntenna : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[4, 2] { { 0, 0 }, { 0, 0 }, { 0, 0 }, { 999, 999 } };

        public SP_PioneerCommAntenna() : base("Pioneer Comm Antenna", _tileData, StaticPrefabType.PIONEER_COMM_ANTENNA)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/PioneerCommAntenna/pioneer_comm_antenna_", "idle");
            State = _animationPlayer.CurrentAnimation;
            Description = "A communications antenna. Its signal can be picked up from far away.";
            CodexCategory = "Human Technology";
        }
    }
}
