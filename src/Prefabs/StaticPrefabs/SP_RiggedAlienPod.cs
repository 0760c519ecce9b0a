namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Alien pod of the pioneer station; the map keeps the one it has.
    /// </summary>
    class SP_RiggedAlienPod : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[3, 3] { { 0, 0, 0 }, { 0, 0, 0 }, { 999, 999, 999 } };

        public SP_RiggedAlienPod() : base("Alien Pod", _tileData, StaticPrefabType.RIGGED_ALIEN_POD)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/RiggedAlienPod/rigged_alien_pod_", "closed", "opening", "open");
            State = _animationPlayer.CurrentAnimation;
            Description = "An alien pod fitted with wires and clamps by the station crew.";
            CodexCategory = "Alien Technology";
        }
    }
}
