using Microsoft.Xna.Framework;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Wall socket of the carrier's wiring. A xenite shot charges it, and a charged conduit
    /// powers the conduits and doors wired to its tile; another shot drains it again.
    /// </summary>
    class SP_XenoidCarrierWallConduit : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[1, 1] { { 0 } };

        public SP_XenoidCarrierWallConduit() : base("Xenoid Carrier Wall Conduit", _tileData, StaticPrefabType.XENOID_CARRIER_WALL_CONDUIT)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/XenoidCarrierWallConduit/xenoid_carrier_wall_conduit_", "idle", "charged");
            _requiresFloor = false;
            State = "idle";
            Description = "An alien socket set into the wall. Faint channels run from it through the hull.";
            CodexCategory = "Alien Architecture";
        }

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            string oldState = State;
            State = state;
            if (NetworkUtils.IsHost && CurChunk != null && oldState != state)
            {
                if (state == "charged")
                {
                    XenoidWiringUtils.ActivatePower(this, CurChunk, GlobalCenter);
                }
                else if (state == "idle")
                {
                    XenoidWiringUtils.DeactivatePower(this);
                }
            }
            base.SetState(state, networkUpdate, alternateID);
        }
    }
}
