/*
 * A floor plate that checks every player's foot point on each update and steps through the states
 * unpressed, press and pressed. A touch while unpressed starts the one-shot press animation. That
 * animation's completion trigger moves the plate to pressed. When no player touches the plate, any
 * other state resets to unpressed. The rig is drawn only in the DrawOver and DrawOverTiles passes,
 * not in the normal Draw pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Entities;
using SignsOfLife.Utils;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_XenostonePressurePlate : RiggedStaticPrefab
    {
        public SP_XenostonePressurePlate() : base("Xenostone Pressure Plate", _tileData, StaticPrefabType.XENOSTONE_PRESSURE_PLATE)
        {
            AnimationPlayer.AddAnimation("unpressed", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/XenostonePressurePlate/xenostone_pressure_plate_unpressed"));
            AnimationPlayer.AddAnimation("press", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/XenostonePressurePlate/xenostone_pressure_plate_press"));
            AnimationPlayer.AddAnimation("pressed", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/XenostonePressurePlate/xenostone_pressure_plate_pressed"));
            AnimationPlayer.StartAnimation("unpressed", false);
            State = "unpressed";

            _animationOffset.X = 48;
            _animationOffset.Y = 33;

            _cutOutBounds = false;
			_density = 512;
            Description = "That appears to be some kind of pressure plate.";
            CodexCategory = "Alien Technology";
        }

        /// <summary>
        /// Pressed and unpressed blend in over 0.25 from the current pose, while press restarts at
        /// once so the full press plays.
        /// </summary>
        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            State = state;
            switch (state)
            {
                case "pressed":
                    AnimationPlayer.TransitionToAnimation("pressed", 0.25f);
                    break;
                case "unpressed":
                    AnimationPlayer.TransitionToAnimation("unpressed", 0.25f);
                    break;
                case "press":
                    AnimationPlayer.StartAnimation("press", false);
                    break;

            }
            base.SetState(state, networkUpdate, alternateID);
        }
        protected override void KeyframeTriggerEvent(object sender, Demina.KeyframeTriggerEventArgs e)
        {
            // Only the completion of the press animation advances the state, so completion events
            // from other animations change nothing.
            if (e.TriggerString == "animationComplete" && AnimationPlayer.CurrentAnimation == "press")
            {
                SetState("pressed", true);
            }
        }

        /// <summary>
        /// This is left empty so the plate does not appear in the normal pass, only in the two
        /// overlay passes below.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
        }

        public override void DrawOver(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            base.Draw(spriteBatch, transformMatrix);
        }

        public override void DrawOverTiles(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            base.Draw(spriteBatch, transformMatrix);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            bool pressed = false;
            // The plate's own rectangle is rebuilt from its position and size on every update.
            Rectangle bound = new Rectangle((int)X, (int)Y, Width, Height);
            foreach (PlayerEntity player in Map.Players)
            {
                // The test point is at player.X, two pixels above the player's bottom edge. For
                // example, Y = 100 and Height = 40 give 138. The first player found inside is
                // enough to count as pressed.
                Vector2 touchCheck = new Vector2(player.X, player.Y + player.Height - 2);
                if (GeomUtils.IsWithinBounds(touchCheck.X, touchCheck.Y, bound))
                {
                    pressed = true;
                    break;
                }
            }

            if (pressed)
            {
                // A touch starts the press only from unpressed, so staying on the plate during
                // press or pressed does not restart it.
                if (State == "unpressed")
                {
                    // Play press animation and press plate
                    SetState("press", true);
                }
            }
            else
            {
                // Stepping off mid-press resets to unpressed before the completion trigger fires,
                // so the plate never reaches pressed.
                if (State != "unpressed")
                {
                    SetState("unpressed", true);
                }
            }
        }

        /// <summary>
        /// The footprint is a single row of three tiles, all set to 0.
        /// </summary>
        private static int[,] _tileData = new int[,] {
             {0, 0, 0 }
            };
    }
}
