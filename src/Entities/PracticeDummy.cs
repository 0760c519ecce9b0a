/*
 * Sets up a stationary target mob that can be hit without dying and only plays a short flinch when
 * struck. Update resets health to 99999 every frame, and Damaged never calls the base handler.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Entities.Player;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class PracticeDummy : RiggedMob
    {
        public PracticeDummy()
            : base("Practice Dummy", 48, 135, 0.0f)
        {
            _livingEntityType = Entities.LivingEntityType.PRACTICE_DUMMY;
            this.AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/PracticeDummy/practice_dummy_idle"));
            this.AddAnimation("flinch", ContentHandler.GetAnimation("Animations/Mobs/PracticeDummy/practice_dummy_impact_light"));

            this.StartAnimation("idle");
            this.PlayPersistentAnimation("idle", 0.25f);

            this._animationOffsetX += 24;
            this._animationOffsetY += 75;

            this.BloodColor = new Color(204, 153, 153);
            this.MaxHealth = 99999;
            this.BoundingRadiusRough = 128;

            this.SetBestiaryScale(1.0f);
            this.SetBestiaryOffset(-50, 10);
        }

        /// <summary>
        /// Left empty so no base keyframe handling runs.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
        }

        /// <summary>
        /// Damage is not passed on, so health never drops from hits. The flinch starts only when no
        /// transition is running, so rapid hits don't restart it.
        /// </summary>
        public override void Damaged(float damage, Vector2 collisionPoint, Bone bone)
        {
            if (!this.Dying)
            {
                if (!this._animationPlayer.Transitioning)
                {
                    this._animationPlayer.TransitionToAnimation("flinch", 0.1f);
                }
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            // Restored every frame, so any health lost through other paths is refilled.
            this.Health = this.MaxHealth = 99999;
            // Assigned each frame, not added, so the offsets stay fixed at 24 and 75.
            this._animationOffsetX = 24;
            this._animationOffsetY = 75;
        }
    }
}
