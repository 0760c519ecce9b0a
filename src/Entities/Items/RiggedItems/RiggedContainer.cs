/*
 * Wraps a container item in a skeletal animation player. The constructor links the container's UI
 * back to this item and subscribes to the player's keyframe triggers. Update advances the base
 * item and then the player, and DrawInWorld draws the player's pose at the item's position.
 * Animations must be added through AddAnimation so they reach both the player and the list that
 * Hide walks. Subclasses react to finished clips by overriding AnimationCompleted.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Maps;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.RiggedItems {
    class RiggedContainer : ContainerItem {
        protected AnimationPlayer _animationPlayer;
        /// <summary>
        /// Holds every animation passed to AddAnimation, so Hide can reach their keyframes
        /// directly.
        /// </summary>
        private List<Demina.Animation> _animations;

        public RiggedContainer(string itemImageName, UI.Containers.Container container) : base (0, 0, container, ContentHandler.GetItemTextureBounds(itemImageName)) {
            GetContainerUI().SetPhysicalItem(this);
            this._animations = new List<Demina.Animation>();
            this._animationPlayer = new AnimationPlayer();
            this._animationPlayer.KeyframeTriggerEvent += this.KeyframeTriggerEvent;
        }

        protected virtual void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e) {
            // Only the animationComplete trigger is acted on, and the name passed on is the
            // player's current animation when the trigger fires.
            if (e.TriggerString == "animationComplete") {
                this.AnimationCompleted(this._animationPlayer.CurrentAnimation);
            }
        }

        protected virtual void AnimationCompleted(string animationName) {

        }

        /// <summary>
        /// True only while a transition is running toward this exact name, so another target or a
        /// finished transition gives false.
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
            float mapXOffset = this._map.DetermineEntityLoopOffsetX(this);
            // For example, loop offset 0, display X 100 and animation offset 4 give a draw X of
            // 104.
            Vector2 drawOffset = new Vector2(mapXOffset + this.DisplayPos.X + this._animationOffsetX, this.DisplayPos.Y + this._animationOffsetY);
            this._animationPlayer.Draw(ref spriteBatch, Color.White, drawOffset);
        }

        /// <summary>
        /// Marks the bone hidden in every keyframe of each animation added so far, matched by the
        /// player's bone index; animations added afterwards keep it visible.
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
