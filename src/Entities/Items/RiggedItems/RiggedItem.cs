/*
 * Gives an inventory item a skeletal animation player and marks it as hover-only for suction. The
 * constructor subscribes to the player's keyframe triggers. Update advances the base item before
 * the player, and DrawInWorld draws the player's pose at the item's looped display position.
 * Animations go through AddAnimation so both the player and the list that Hide walks receive them.
 * Subclasses handle finished clips by overriding AnimationCompleted.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.RiggedItems {
    class RiggedItem : InventoryItem {
        protected AnimationPlayer _animationPlayer;
        /// <summary>
        /// Every animation passed to AddAnimation, kept so Hide can edit their keyframes.
        /// </summary>
        private List<Demina.Animation> _animations;

        public RiggedItem(string itemImageName) : base(0, 0, ContentHandler.GetItemTextureBounds(itemImageName)) {
            this.SuckableType = SuckableType.HOVER_ONLY;
            this._animations = new List<Demina.Animation>();
            this._animationPlayer = new AnimationPlayer();
            this._animationPlayer.KeyframeTriggerEvent += this.KeyframeTriggerEvent;
        }

        protected virtual void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e) {
            // Reacts only to the animationComplete trigger and reports the player's current
            // animation name at that moment.
            if (e.TriggerString == "animationComplete") {
                this.AnimationCompleted(this._animationPlayer.CurrentAnimation);
            }
        }

        protected virtual void AnimationCompleted(string animationName) {

        }

        /// <summary>
        /// Both conditions must hold: a transition in progress and its target equal to the name.
        /// </summary>
        protected bool TransitioningToAnimation(string name) {
            return this._animationPlayer.Transitioning && this._animationPlayer.TransitionAnimation == name;
        }

        public void AddAnimation(string animationName, Demina.Animation animation) {
            this._animationPlayer.AddAnimation(animationName, animation);
            this._animations.Add(animation);
        }

        public override void Update(GameTime gameTime, Map map) {
            base.Update(gameTime, map);

            this._animationPlayer.Update(gameTime);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch) {
            // The map's loop offset shifts the drawing so the item appears at its wrapped
            // position; it adds to the display X and animation offset.
            float mapXOffset = this._map.DetermineEntityLoopOffsetX(this);
            Vector2 drawOffset = new Vector2(mapXOffset + this.DisplayPos.X + this._animationOffsetX, this.DisplayPos.Y + this._animationOffsetY);
            this._animationPlayer.Draw(ref spriteBatch, Color.White, drawOffset);
        }

        /// <summary>
        /// Hides the bone in all keyframes of the animations added before this call, matching on
        /// the player's index for the name.
        /// </summary>
        public void Hide(string boneName) {
            int searchIndex = this._animationPlayer.GetBoneTransformIndex(boneName);

            foreach (Demina.Animation animation in this._animations) {
                foreach (Demina.Keyframe keyframe in animation.Keyframes) {
                    foreach (Demina.Bone bone in keyframe.Bones) {
                        if (bone.SelfIndex == searchIndex) {
                            bone.Hidden = true;
                        }
                    }
                }
            }
        }

        public AnimationPlayer AnimationPlayer { get { return this._animationPlayer; } set { this._animationPlayer = value; } }
    }
}
