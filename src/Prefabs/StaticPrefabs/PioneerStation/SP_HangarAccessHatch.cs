/*
 * Implements a rigged hatch three tiles wide whose state drives both its animation and its tile
 * layout. Both closed and closing states use the closed layout; both open and opening states use
 * the open one. A right-click on a valve bone that is in the player's line of sight starts opening
 * or closing from the rest state, using the bottom animations when the bone is
 * access_valve_bottom. When an opening or closing animation reports completion, the hatch settles
 * into opened or closed without a network update. Draw adds the top valve sprite over the rig.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;

namespace SignsOfLife.Prefabs.StaticPrefabs.PioneerStation
{
    /// <summary>
    /// Floor hatch of the hangar airlock, turned by a valve on either side. It opens from above
    /// ("opening") or below ("openingBottom") and closes the same ways; a valve can only be turned
    /// with a clear line of sight to it.
    /// </summary>
    class SP_HangarAccessHatch : RiggedStaticPrefab
    {
        protected static string _dictPath = "Animations/Prefabs/StaticPrefabs/HangarAccessHatch/hangar_access_hatch_dict";
        private static string _animationPath = "Animations/Prefabs/StaticPrefabs/HangarAccessHatch/hangar_access_hatch_";
        /// <summary>
        /// Closed layout of a single row of three cells; the open layout below differs only in the
        /// middle cell.
        /// </summary>
        private static int[,] _tileData = new int[1, 3] { { 999, 999, 999 } };
        private static int[,] _openTileData = new int[1, 3] { { 999, 0, 999 } };

        protected Texture2D _texture;
        /// <summary>
        /// Set on every right-click that lands on a visible valve, and cleared when a close
        /// finishes.
        /// </summary>
        protected PlayerEntity _clickedPlayer;
        private TextureBounds _valveTextureBounds;

        public SP_HangarAccessHatch() : base("Hangar Access Hatch", _tileData, StaticPrefabType.HANGAR_ACCESS_HATCH)
        {
            AddAnimations(_animationPath, "closed", "opened", "opening", "closing", "openingBottom", "closingBottom");
            _texture = ContentHandler.getTextureDictionary(_dictPath).Texture;
            _valveTextureBounds = ContentHandler.getTextureBounds("hangar_airlock_access_hatch_valve", _dictPath);
            _requiresFloor = false;
            _density = 256;
            HasCursorOverride = true;
            State = "closed";
            Description = "An access hatch between two levels. A valve on either side turns it.";
            CodexCategory = "Human Doors";
        }

        protected bool HasLOSToValve(Vector2 from, Vector2 valvePoint)
        {
            // Without a map this is false, so no cursor change and no turning.
            return Map != null && Map.IsLineOfSight(from, valvePoint, this, false);
        }

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            // Stored first so that State already holds the new value when the animation and tiles
            // change. An unknown state string only sets State and reaches the base class.
            State = state;
            switch (state)
            {
                case "closed":
                case "closing":
                case "closingBottom":
                    // Closing animations start with the layout already closed; opening ones clear
                    // the middle cell as soon as they start.
                    _animationPlayer.StartAnimation(state, false);
                    SetTileData(_tileData);
                    break;
                case "opened":
                case "opening":
                case "openingBottom":
                    _animationPlayer.StartAnimation(state, false);
                    SetTileData(_openTileData);
                    break;
            }
            base.SetState(state, networkUpdate, alternateID);
        }

        public override CursorType GetCursorOverrideAtPoint(Vector2 globalPoint)
        {
            // The use cursor needs all three conditions: the point is inside the simple bounds, on
            // a bone, and visible from the player's centre. Otherwise the base class decides.
            if (IsWithinSimpleBounds(globalPoint) && GetBoneAtPoint(globalPoint, false) != null && HasLOSToValve(SpaceGame._playerEntity.CurGlobalCenter, globalPoint))
            {
                return CursorType.USE;
            }
            return base.GetCursorOverrideAtPoint(globalPoint);
        }

        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            Vector2 mouseVec = new Vector2(globalMouseX, globalMouseY);
            Bone bone = GetBoneAtPoint(mouseVec, false);
            if (bone == null || !HasLOSToValve(SpaceGame._playerEntity.CurGlobalCenter, mouseVec))
            {
                return;
            }
            // Any bone other than access_valve_bottom counts as turning from above.
            bool fromBelow = bone.Name == "access_valve_bottom";
            // Only rest states react. A click while the hatch is "opening" changes nothing, though
            // _clickedPlayer is still set.
            if (State == "closed")
            {
                SetState(fromBelow ? "openingBottom" : "opening", true);
            }
            else if (State == "opened")
            {
                SetState(fromBelow ? "closingBottom" : "closing", true);
            }
            _clickedPlayer = SpaceGame._playerEntity;
        }

        /// <summary>
        /// The valve on top is drawn over the rig at its bone.
        /// </summary>
        protected virtual void DrawTopValve(SpriteBatch spriteBatch)
        {
            Vector2 pivot = GetGlobalBonePosition("access_valve_top", Vector2.Zero);
            int valveIndex = _animationPlayer.GetBoneTransformIndex("access_valve_top");
            // A bone missing from the animation gives index -1 and no rotation.
            float rotation = valveIndex < 0 ? 0f : _animationPlayer.BoneTransformations[valveIndex].Rotation;
            spriteBatch.Draw(_texture, pivot, _valveTextureBounds.Location, Color.White, rotation, _valveTextureBounds.Origin, Vector2.One, SpriteEffects.None, 0);
        }

        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            base.Draw(spriteBatch, transformMatrix);
            // A separate Begin and End after the base draw keeps the valve on top, drawn with
            // point sampling.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, transformMatrix);
            DrawTopValve(spriteBatch);
            spriteBatch.End();
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            // Only the "animationComplete" trigger is handled. For example, when "closingBottom"
            // finishes, SetState("closed", false) makes the tiles solid and clears the clicking
            // player.
            if (e.TriggerString == "animationComplete")
            {
                string current = _animationPlayer.CurrentAnimation;
                if (current == "opening" || current == "openingBottom")
                {
                    SetState("opened", false);
                }
                else if (current == "closing" || current == "closingBottom")
                {
                    SetState("closed", false);
                    _clickedPlayer = null;
                }
            }
        }
    }
}
