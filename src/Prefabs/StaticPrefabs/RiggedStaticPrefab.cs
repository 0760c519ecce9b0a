using System.Collections.Generic;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Utils;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Static prefab drawn by a Demina rig. The rig is drawn at Position plus _animationOffset, and
    /// hit tests walk the bones of the current animation pixel by pixel.
    /// </summary>
    abstract class RiggedStaticPrefab : StaticPrefab
    {
        protected AnimationPlayer _animationPlayer;
        // Set by AddAnimations: the rig has one animation per state, played by SetState.
        protected bool _playStateAnimations;
        protected List<string> _hiddenBoneNames = new List<string>();

        public RiggedStaticPrefab(string prefabName, int[,] tileData, StaticPrefabType staticPrefabType) : base(prefabName, tileData, staticPrefabType)
        {
            _animationPlayer = new AnimationPlayer();
            _animationPlayer.KeyframeTriggerEvent += KeyframeTriggerEvent;
            UpdateAnimationPlayer = true;
        }

        /// <summary>
        /// Loads each state's animation from pathPrefix + state and starts the first one.
        /// </summary>
        protected void AddAnimations(string pathPrefix, params string[] animationNames)
        {
            foreach (string animationName in animationNames)
            {
                _animationPlayer.AddAnimation(animationName, ContentHandler.GetAnimation(pathPrefix + animationName));
            }
            _animationPlayer.StartAnimation(animationNames[0], false);
            _playStateAnimations = true;
        }

        /// <summary>
        /// Plays the state's animation when the rig has one.
        /// </summary>
        protected void StartStateAnimation(string state)
        {
            if (state != null && _animationPlayer.Animations.ContainsKey(state))
            {
                _animationPlayer.StartAnimation(state, false);
            }
        }

        public AnimationPlayer AnimationPlayer
        {
            get { return _animationPlayer; }
        }

        /// <summary>
        /// Cleared by prefabs that step their rig themselves.
        /// </summary>
        public bool UpdateAnimationPlayer { get; set; }

        protected Vector2 AnimationPosition
        {
            get { return new Vector2((int)Position.X + _animationOffset.X, (int)Position.Y + _animationOffset.Y); }
        }

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            if (_playStateAnimations && _animationPlayer.CurrentAnimation != state)
            {
                StartStateAnimation(state);
            }
            base.SetState(state, networkUpdate, alternateID);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            UpdateAnimations(gameTime);
        }

        public override void UpdateAnimations(GameTime gameTime)
        {
            if (UpdateAnimationPlayer)
            {
                _animationPlayer.Update(gameTime);
            }
        }

        /// <summary>
        /// Hides the bone in every keyframe of every animation of the rig.
        /// </summary>
        public void Hide(string boneName)
        {
            if (!_hiddenBoneNames.Contains(boneName))
            {
                _hiddenBoneNames.Add(boneName);
            }
            foreach (Animation animation in _animationPlayer.Animations.Values)
            {
                foreach (Keyframe keyframe in animation.Keyframes)
                {
                    foreach (Bone bone in keyframe.Bones)
                    {
                        if (bone.Name == boneName)
                        {
                            bone.Hidden = true;
                        }
                    }
                }
            }
        }

        public Vector2 GetGlobalBonePosition(string boneName)
        {
            return GetGlobalBonePosition(boneName, Vector2.Zero);
        }

        /// <summary>
        /// World position of a bone, plus a texture offset turned with the bone.
        /// </summary>
        public Vector2 GetGlobalBonePosition(string boneName, Vector2 textureOffsetPosition)
        {
            int boneIndex = _animationPlayer.GetBoneTransformIndex(boneName);
            if (boneIndex < 0)
            {
                return GlobalCenter;
            }
            BoneTransformation boneTransform = _animationPlayer.BoneTransformations[boneIndex];
            Vector2 boneWorldPosition = AnimationPosition + boneTransform.Position;
            return GeomUtils.rotatePoint(boneWorldPosition + textureOffsetPosition, boneWorldPosition, boneTransform.Rotation);
        }

        public Bone GetBoneAtPoint(Vector2 globalPoint, bool ignoreHiddenBones)
        {
            Color color;
            return GetBoneAtPoint(globalPoint, ignoreHiddenBones, out color);
        }

        /// <summary>
        /// The first drawn bone whose texture is opaque under the point. Bones named in Hide are
        /// skipped when ignoreHiddenBones is set.
        /// </summary>
        private Bone GetBoneAtPoint(Vector2 globalPoint, bool ignoreHiddenBones, out Color color)
        {
            color = Color.Transparent;
            if (_animationPlayer.CurrentAnimation == null || !_animationPlayer.Animations.ContainsKey(_animationPlayer.CurrentAnimation))
            {
                return null;
            }
            Animation animation = _animationPlayer.Animations[_animationPlayer.CurrentAnimation];
            if (animation.Keyframes.Count == 0)
            {
                return null;
            }
            Vector2 workingPoint = globalPoint - AnimationPosition;
            if (Flipped)
            {
                workingPoint.X = -workingPoint.X;
            }
            foreach (Bone bone in animation.Keyframes[0].Bones)
            {
                if (bone.Hidden || (ignoreHiddenBones && _hiddenBoneNames.Contains(bone.Name)))
                {
                    continue;
                }
                int transformIndex = _animationPlayer.GetBoneTransformIndex(bone.Name);
                if (transformIndex < 0 || bone.TextureIndex < 0 || bone.TextureIndex >= animation.Textures.Count)
                {
                    continue;
                }
                BoneTransformation boneTransform = _animationPlayer.BoneTransformations[transformIndex];
                TextureEntry textureEntry = animation.Textures[bone.TextureIndex];
                TextureBounds textureBounds = textureEntry.TextureBounds;

                Vector2 localPoint = GeomUtils.rotatePoint(workingPoint - boneTransform.Position + textureBounds.Origin, textureBounds.Origin, -boneTransform.Rotation);
                if (localPoint.X > 0 && localPoint.X < textureBounds.Location.Width && localPoint.Y > 0 && localPoint.Y < textureBounds.Location.Height)
                {
                    int textureX = (int)(textureBounds.Location.X + localPoint.X);
                    int textureY = (int)(textureBounds.Location.Y + localPoint.Y);
                    if (!TextureUtils.IsPixelOnTextureTransparent(textureEntry.Texture, textureX, textureY))
                    {
                        color = TextureUtils.GetColorAtPoint(textureEntry.Texture, new IntPoint(textureX, textureY));
                        return bone;
                    }
                }
            }
            return null;
        }

        public override bool IsAtPointPreciseSlow(Vector2 globalPoint)
        {
            if (!IsWithinSimpleBounds(globalPoint))
            {
                return false;
            }
            return GetBoneAtPoint(globalPoint, true) != null;
        }

        public override Color GetPixelColor(Vector2 globalPoint)
        {
            Color color;
            GetBoneAtPoint(globalPoint, true, out color);
            return color;
        }

        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, _scissorRasterizerState, null, transformMatrix);
            Rectangle scissorRectangle = spriteBatch.GraphicsDevice.ScissorRectangle;
            if (_cutOutBounds)
            {
                HandleScissorRect(spriteBatch);
            }
            _animationPlayer.Draw(ref spriteBatch, Color.White, AnimationPosition);
            if (_cutOutBounds)
            {
                spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle;
            }
            if (_pinnedPowerSocket != null)
            {
                _pinnedPowerSocket.Draw(spriteBatch);
            }
            spriteBatch.End();
        }

        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, transformMatrix);
            _animationPlayer.Draw(ref spriteBatch, color, new Vector2(screenX + AnimationPosition.X, screenY + AnimationPosition.Y));
            spriteBatch.End();
        }

        public override void DrawInSpriteBatch(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            Rectangle scissorRectangle = spriteBatch.GraphicsDevice.ScissorRectangle;
            if (_cutOutBounds)
            {
                HandleScissorRect(spriteBatch);
            }
            _animationPlayer.Draw(ref spriteBatch, Color.White, AnimationPosition);
            if (_cutOutBounds)
            {
                spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle;
            }
            base.DrawInSpriteBatch(spriteBatch, transformMatrix);
        }
    }
}
