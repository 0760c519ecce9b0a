using Demina;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Network;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Teleporter pad. Using it sends the player to the pad with the same label, or to the next
    /// pad on the map when it has none.
    /// </summary>
    class SP_Teleporter : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[3, 3] { { 0, 0, 0 }, { 0, 0, 0 }, { 999, 999, 999 } };

        public SP_Teleporter() : base("Teleporter", _tileData, StaticPrefabType.TELEPORTER)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/Teleporter/teleporter_", "idle", "teleport");
            HasCursorOverride = true;
            State = "idle";
            Description = "A teleporter pad linked to others like it.";
            CodexCategory = "Human Technology";
        }

        public StaticPrefab GetDestination()
        {
            if (Map == null || Map._teleporters.Count < 2)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(Label))
            {
                foreach (StaticPrefab teleporter in Map._teleporters)
                {
                    if (teleporter != this && teleporter.Label == Label)
                    {
                        return teleporter;
                    }
                }
            }
            int index = Map._teleporters.IndexOf(this);
            return Map._teleporters[(index + 1) % Map._teleporters.Count];
        }

        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            base.RightClicked(globalMouseX, globalMouseY);
            if (NetworkUtils.IsHost)
            {
                PlayerCausedBehavior(SpaceGame._playerEntity, StaticPrefabBehavior.USE);
            }
            else
            {
                SteamNetworkClient.SendPlayerCausedStaticPrefabBehavior(SpaceGame._playerEntity, this, StaticPrefabBehavior.USE);
            }
        }

        public override void PlayerCausedBehavior(PlayerEntity playerEntity, StaticPrefabBehavior behavior)
        {
            if (behavior != StaticPrefabBehavior.USE)
            {
                return;
            }
            StaticPrefab destination = GetDestination();
            if (destination == null)
            {
                return;
            }
            Vector2 location = new Vector2(destination.X + destination.Width / 2 - playerEntity.Width / 2, destination.Y + destination.Height - Utils.EnumUtils.TILE_SIZE - playerEntity.Height);
            Map.Teleport(playerEntity, location);
            SetState("teleport", true);
            destination.SetState("teleport", true);
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete" && _animationPlayer.CurrentAnimation == "teleport")
            {
                SetState("idle", false);
            }
        }
    }
}
