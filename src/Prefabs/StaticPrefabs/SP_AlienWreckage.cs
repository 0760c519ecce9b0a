/*
 * An animated, rigged wreckage prefab that plays its "default" animation and reacts to the local
 * player in two ways. Each Update checks whether the player is within 500 units and has line of
 * sight, and if so shows a one-time AI warning, latched by a player flag. A right-click inside a
 * fixed rectangle, measured from the prefab's X/Y, opens the shared bank container centred on the
 * mouse. SetState restarts the default animation whenever that state is set again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_AlienWreckage : RiggedStaticPrefab
    {
        /// <summary>
        /// Footprint grid of 8 rows by 11 columns, handed to the base constructor; it is static, so
        /// every instance shares the same array.
        /// </summary>
        private static int[,] _tileData = new int[8, 11]{{999, 999, 999, 999, 999, 999, 999, 999, 0, 0, 0 },
                                                         {999, 999, 999, 999, 999, 999, 999, 999, 999, 0, 0 },
                                                         {999, 999, 999, 999, 999, 999, 999, 999, 999, 0, 0 },
                                                         {999, 999, 999, 999, 999, 999, 999, 999, 999, 999, 0 },
                                                         {999, 999, 999, 999, 999, 999, 999, 999, 999, 999, 0 },
                                                         {999, 999, 999, 999, 999, 999, 999, 999, 999, 999, 0 },
                                                         {999, 999, 999, 999, 999, 999, 999, 999, 999, 999, 0 },
                                                         {999, 999, 999, 999, 999, 999, 999, 999, 999, 999, 0 },
        };



        /// <summary>
        /// Local offsets from the prefab's X/Y. With X=1000 and Y=500, the clickable area is x
        /// strictly between 1169 and 1210 and y strictly between 692 and 715.
        /// </summary>
        private Rectangle _localBankBounds = new Rectangle(169, 192, 41, 23);

        public SP_AlienWreckage() : base("Alien Wreckage", _tileData, StaticPrefabType.ALIEN_WRECKAGE)
        {
            AnimationPlayer.AddAnimation("default", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/AlienWreckage/alien_wreckage_default"));
            AnimationPlayer.StartAnimation("default", false);
            State = "default";
            _density = 999;
            _animationOffset.X = 176;
            _animationOffset.Y = 96;
            CodexCategory = "Alien Technology";
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The flag is tested first, so once it is set the distance and line-of-sight checks
            // are skipped on every later frame and the warning is never repeated.
            if (!SpaceGame._playerEntity.GetFlagValue("ANOMOLOUS_DETECTED") && GeomUtils.isWithin(SpaceGame._playerEntity.CurGlobalCenter, GlobalCenter, 500) && Map.IsLineOfSight(GlobalCenter, SpaceGame._playerEntity.CurGlobalCenter, this, false))
            {
                SpaceGame._playerEntity.SetFlagValue("ANOMOLOUS_DETECTED", true);
                SpaceGame._playerEntity.AIEntity.SayQuiet(Entities.AIEmotionalStateType.AI_DISTRESSED, "ANOMALOUS MATERIALS DETECTED", 1f);
            }
        }

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            // State is assigned before the animation restart and before base.SetState, so both see
            // the new value.
            State = state;

            if (state == "default")
            {
                AnimationPlayer.StartAnimation("default", false);
            }

            base.SetState(state, networkUpdate, alternateID);
        }

        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            // Strict comparisons exclude the rectangle's edges; the mouse values compared here are
            // global coordinates, not screen ones.
            if (globalMouseX > X + _localBankBounds.X && globalMouseX < X + _localBankBounds.X + _localBankBounds.Width
                && globalMouseY > Y + _localBankBounds.Y && globalMouseY < Y + _localBankBounds.Y + _localBankBounds.Height)
            {
                Container container = SpaceGame._bank;
                // Only raises the menu flag; the container is added to the HUD on every click
                // inside the area.
                if (!SpaceGame._playerEntity.IsMenuOpen) { SpaceGame._playerEntity.IsMenuOpen = true; }
                SpaceGame._hud.AddTempUIElement(container);
                // Placement uses the raw mouse state, not the global coordinates tested above, so
                // the container is centred under the cursor.
                container.X = GameInput._currentMouseState.X - (container.Width / 2);
                container.Y = GameInput._currentMouseState.Y - (container.Height / 2);
            }
        }
    }
}
