/*
 * A hangar hatch whose top valve is drawn as missing, so it can only be opened from the bottom
 * valve. The constructor looks up the valve-missing sprite and sets it as a texture override on
 * the top valve bone. DrawTopValve draws that sprite at the bone's current pivot and rotation.
 * GetCursorOverrideAtPoint and RightClicked apply the same test: while State is "closed", only the
 * "access_valve_bottom" bone responds, and only when HasLOSToValve passes from the player's laser
 * center or body center. Once the hatch is not closed, any bone under the point responds.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;

namespace SignsOfLife.Prefabs.StaticPrefabs.PioneerStation
{
    class SP_VandalizedHangarAccessHatch : SP_HangarAccessHatch
    {
        /// <summary>
        /// Source rectangle and origin of the valve-missing sprite, looked up once in the
        /// constructor and read by DrawTopValve on every draw.
        /// </summary>
        private TextureBounds _brokenTextureBounds;

        public SP_VandalizedHangarAccessHatch()
        {
            Name = "Vandalized Hangar Access Hatch";
            StaticPrefabType = StaticPrefabType.VANDALIZED_HANGAR_ACCESS_HATCH;
            Description = "This access hatch seems to have been vandalized. It looks like someone sawed the valve off of the top, and it can only be used from below.";

            _brokenTextureBounds = ContentHandler.getTextureBounds("hangar_airlock_access_hatch_valve_missing", _dictPath);
            _animationPlayer.AddBoneTextureOverride("access_valve_top", "hangar_airlock_access_hatch_valve_missing");
            _density = 128;

            CodexCategory = "Human Doors";
        }

        protected override void DrawTopValve(SpriteBatch spriteBatch)
        {
            var pivot = GetGlobalBonePosition("access_valve_top", Vector2.Zero);
            // The bone's transformation is found by name on each call, so the drawn valve follows
            // the animated rotation frame by frame.
            var valveBone = _animationPlayer.BoneTransformations[_animationPlayer.GetBoneTransformIndex("access_valve_top")];

            // The sprite rotates about its own origin at unit scale, so the bone position serves
            // as the pivot point.
            spriteBatch.Draw(_texture, pivot, _brokenTextureBounds.Location, Color.White, valveBone.Rotation, _brokenTextureBounds.Origin, Vector2.One, SpriteEffects.None, 0);
        }

        public override CursorType GetCursorOverrideAtPoint(Vector2 globalPoint)
        {
            if (IsWithinSimpleBounds(globalPoint))
            {
                if (State == "closed")
                {
                    var replacementBone = GetBoneAtPoint(globalPoint, false);
                    // One clear line of sight is enough, from either the laser center or the body
                    // center, which is the same rule RightClicked uses before opening.
                    if (replacementBone != null && replacementBone.Name == "access_valve_bottom" && (HasLOSToValve(SpaceGame._playerEntity._laserGlobalCenter, globalPoint) || HasLOSToValve(SpaceGame._playerEntity.CurGlobalCenter, globalPoint)))
                    {
                        return CursorType.USE;
                    }
                }
                else
                {
                    // This matches RightClicked, where a click on any bone of a hatch that is not
                    // closed starts a closing state.
                    if (GetBoneAtPoint(globalPoint, false) != null)
                    {
                        return CursorType.USE;
                    }
                }
            }

            // Points outside the bounds, and bones that do not respond, fall back to the base
            // class cursor.
            return base.GetCursorOverrideAtPoint(globalPoint);
        }

        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            var mouseVec = new Vector2(globalMouseX, globalMouseY);
            var replacementBone = GetBoneAtPoint(mouseVec, false);
            
            if (replacementBone != null)
            {
                if (replacementBone.Name == "access_valve_bottom")
                {
                    if (State == "closed")
                    {
                        if (HasLOSToValve(SpaceGame._playerEntity._laserGlobalCenter, mouseVec) ||
                            HasLOSToValve(SpaceGame._playerEntity.CurGlobalCenter, mouseVec))
                        {
                            SetState("openingBottom", true);
                        }
                    }
                    else
                    {
                        SetState("closingBottom", true);
                        // The player is recorded when the bottom valve closes the hatch, but not
                        // when it opens.
                        _clickedPlayer = SpaceGame._playerEntity;
                    }
                }
                else
                {
                    if (State != "closed")
                    {
                        SetState("closing", true);
                    }
                    // This runs even when the hatch is closed, so a click on another bone records
                    // the player without changing the state.
                    _clickedPlayer = SpaceGame._playerEntity;
                }
            }
        }
    }
}
