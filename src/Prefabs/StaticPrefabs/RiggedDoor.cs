using Demina;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Network;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Rigged door with the states "closed", "opening", "opened" and "closing". Its footprint is
    /// solid while closed or closing and open while opening or opened. Players toggle it by
    /// right-click; a client asks the host, which runs the change.
    /// </summary>
    abstract class RiggedDoor : RiggedStaticPrefab
    {
        protected int[,] _closedTileData;
        protected int[,] _openTileData;

        public RiggedDoor(string prefabName, int[,] closedTileData, int[,] openTileData, StaticPrefabType staticPrefabType, string animationPathPrefix) : base(prefabName, closedTileData, staticPrefabType)
        {
            _closedTileData = closedTileData;
            _openTileData = openTileData;
            AddAnimations(animationPathPrefix, "closed", "opening", "opened", "closing");
            _cutOutBounds = true;
            _density = 256;
            HasCursorOverride = true;
            State = "closed";
            CodexCategory = "Human Doors";
        }

        public bool IsOpen
        {
            get { return State == "opening" || State == "opened"; }
        }

        /// <summary>
        /// Whether the player may work the door by hand.
        /// </summary>
        protected virtual bool CanBeUsedBy(PlayerEntity playerEntity)
        {
            return true;
        }

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            State = state;
            switch (state)
            {
                case "closed":
                case "opening":
                case "opened":
                case "closing":
                    _animationPlayer.StartAnimation(state, false);
                    SetTileData(IsOpen ? _openTileData : _closedTileData);
                    break;
            }
            base.SetState(state, networkUpdate, alternateID);
        }

        public void Open()
        {
            if (State == "closed" || State == "closing")
            {
                SetState("opening", true);
            }
        }

        public void Close()
        {
            if (State == "opened" || State == "opening")
            {
                SetState("closing", true);
            }
        }

        public override CursorType GetCursorOverrideAtPoint(Vector2 globalPoint)
        {
            if (SpaceGame._playerEntity != null && CanBeUsedBy(SpaceGame._playerEntity) && IsWithinSimpleBounds(globalPoint) && IsAtPointPreciseSlow(globalPoint))
            {
                return CursorType.USE;
            }
            return base.GetCursorOverrideAtPoint(globalPoint);
        }

        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            base.RightClicked(globalMouseX, globalMouseY);
            if (!CanBeUsedBy(SpaceGame._playerEntity))
            {
                return;
            }
            StaticPrefabBehavior behavior = IsOpen ? StaticPrefabBehavior.CLOSE_DOOR : StaticPrefabBehavior.OPEN_DOOR;
            if (NetworkUtils.IsHost)
            {
                PlayerCausedBehavior(SpaceGame._playerEntity, behavior);
            }
            else
            {
                SteamNetworkClient.SendPlayerCausedStaticPrefabBehavior(SpaceGame._playerEntity, this, behavior);
            }
        }

        public override void PlayerCausedBehavior(PlayerEntity playerEntity, StaticPrefabBehavior behavior)
        {
            if (behavior == StaticPrefabBehavior.OPEN_DOOR)
            {
                Open();
            }
            else if (behavior == StaticPrefabBehavior.CLOSE_DOOR)
            {
                Close();
            }
            else
            {
                base.PlayerCausedBehavior(playerEntity, behavior);
            }
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_animationPlayer.CurrentAnimation == "opening")
                {
                    SetState("opened", false);
                }
                else if (_animationPlayer.CurrentAnimation == "closing")
                {
                    SetState("closed", false);
                }
            }
        }
    }
}
