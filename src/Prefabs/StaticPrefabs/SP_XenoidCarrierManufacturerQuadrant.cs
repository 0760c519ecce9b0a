namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// One corner of the carrier's manufacturer around its core. Its crystal is "unstable" until
    /// a xenite shot stabilizes it; without the core's power the states carry an "unpowered_"
    /// prefix.
    /// </summary>
    abstract class SP_XenoidCarrierManufacturerQuadrant : RiggedStaticPrefab
    {
        public SP_XenoidCarrierManufacturerQuadrant(string prefabName, int[,] tileData, StaticPrefabType staticPrefabType, string animationPathPrefix) : base(prefabName, tileData, staticPrefabType)
        {
            AddAnimations(animationPathPrefix, "unpowered_unstable", "unpowered_stable", "unstable", "stabilize", "stable");
            _requiresFloor = false;
            State = "unpowered_unstable";
            Description = "Part of an alien manufacturing machine, built around a crystal.";
            CodexCategory = "Alien Technology";
        }

        public SP_XenoidCarrierManufacturerCore Core
        {
            get { return Map == null ? null : Map._manufacturerCore; }
        }

        public bool IsStable
        {
            get { return State == "unpowered_stable" || State == "stabilize" || State == "stable"; }
        }

        /// <summary>
        /// The core switches power on or off; stability is kept.
        /// </summary>
        public void SetPowered(bool powered)
        {
            if (powered)
            {
                SetState(IsStable ? "stable" : "unstable", true);
            }
            else
            {
                SetState(IsStable ? "unpowered_stable" : "unpowered_unstable", true);
            }
        }

        protected override void KeyframeTriggerEvent(object sender, Demina.KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete" && _animationPlayer.CurrentAnimation == "stabilize")
            {
                SetState("stable", false);
            }
        }
    }
}
