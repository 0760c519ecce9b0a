// Replaces the Demina skeletal animation runtime: AnimationPlayer plays, blends and draws the
// bone animations; BoneTransformation and the keyframe trigger event go with it.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Demina
{
    public delegate void KeyframeTriggerEventHandler(object sender, KeyframeTriggerEventArgs e);

    public class KeyframeTriggerEventArgs : EventArgs
    {
        public KeyframeTriggerEventArgs(string triggerString)
        {
            TriggerString = triggerString;
        }

        public string TriggerString { get; private set; }
    }

    /// <summary>A bone's place in animation space (parents applied), or relative to its parent.</summary>
    public struct BoneTransformation
    {
        public Vector2 Position;
        public float Rotation;
        public Vector2 Scale;

        public static BoneTransformation Lerp(BoneTransformation a, BoneTransformation b, float amount)
        {
            BoneTransformation r;
            r.Position = Vector2.Lerp(a.Position, b.Position, amount);
            r.Rotation = MathHelper.Lerp(a.Rotation, b.Rotation, amount);
            r.Scale = Vector2.Lerp(a.Scale, b.Scale, amount);
            return r;
        }
    }

    public class AnimationPlayer
    {
        public Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
        private readonly Dictionary<string, string> _boneTextureOverrides = new Dictionary<string, string>();

        private string _currentAnimation;
        private string _transitionAnimation;
        private float _frame;
        private int _keyframeIndex;
        private bool _finished;
        // bumped by every start, so a trigger handler that starts another animation ends the pass
        private int _playCount;

        private float _transitionDuration;
        private float _transitionElapsed;
        private BoneTransformation[] _transitionFrom = new BoneTransformation[0];

        private BoneTransformation[] _local = new BoneTransformation[0];
        private BoneTransformation[] _boneTransformations = new BoneTransformation[0];
        private byte[] _composeState = new byte[0];

        public event KeyframeTriggerEventHandler KeyframeTriggerEvent;

        public float PlaySpeedMultiplier { get; set; } = 1f;

        public Dictionary<string, Animation> Animations
        {
            get { return animations; }
        }

        public string CurrentAnimation
        {
            get { return _currentAnimation; }
        }

        /// <summary>The animation being blended to, while Transitioning.</summary>
        public string TransitionAnimation
        {
            get { return _transitionAnimation; }
        }

        public bool Transitioning
        {
            get { return _transitionAnimation != null; }
        }

        public int CurrentKeyframeIndex
        {
            get { return _keyframeIndex; }
        }

        /// <summary>Frame number of the current keyframe.</summary>
        public int CurrentKeyframe
        {
            get
            {
                Animation animation = GetCurrent();
                return animation == null || animation.Keyframes.Count == 0 ? 0 : animation.Keyframes[_keyframeIndex].FrameNumber;
            }
        }

        /// <summary>The current frame; setting it jumps there (clamped to the animation).</summary>
        public int Frame
        {
            get { return (int)_frame; }
            set
            {
                Animation animation = GetCurrent();
                if (animation == null) return;
                _frame = MathHelper.Clamp(value, 0, WrapFrame(animation));
                _finished = !animation.Loop && _frame >= animation.FrameCount;
                UpdatePose();
            }
        }

        /// <summary>Each bone's place in animation space, in the order of the current keyframe's bones.</summary>
        public BoneTransformation[] BoneTransformations
        {
            get { return _boneTransformations; }
        }

        public float Width
        {
            get { return GetPoseSize().X; }
        }

        public float Height
        {
            get { return GetPoseSize().Y; }
        }

        public void AddAnimation(string animationName, Animation animation)
        {
            if (animation == null) return;
            animations[animationName] = animation;
        }

        public void AddBoneTextureOverride(string boneName, string textureName)
        {
            _boneTextureOverrides[boneName] = textureName;
        }

        public void ClearBoneTextureOverrides()
        {
            _boneTextureOverrides.Clear();
        }

        public bool isCurrentAnimationFinished()
        {
            return _finished && !Transitioning;
        }

        public void StartAnimation(string animationName)
        {
            StartAnimation(animationName, true);
        }

        /// <summary>Without allowRestart, an animation that is already playing (not finished) goes on.</summary>
        public void StartAnimation(string animationName, bool allowRestart)
        {
            if (animationName == null || !animations.ContainsKey(animationName)) return;
            if (!allowRestart && animationName == _currentAnimation && !Transitioning && !_finished) return;
            Begin(animationName);
        }

        /// <summary>Blends from the pose shown now into the first frame of the animation over
        /// transitionTime seconds, then plays it; a blend already under way to it goes on.</summary>
        public void TransitionToAnimation(string animationName, float transitionTime = 0.25f)
        {
            if (animationName == null || !animations.ContainsKey(animationName) || animationName == _transitionAnimation) return;
            if (transitionTime <= 0f || GetCurrent() == null)
            {
                Begin(animationName);
                return;
            }
            if (_transitionFrom.Length != _local.Length) _transitionFrom = new BoneTransformation[_local.Length];
            Array.Copy(_local, _transitionFrom, _local.Length);
            _transitionAnimation = animationName;
            _transitionDuration = transitionTime;
            _transitionElapsed = 0f;
        }

        public int GetBoneTransformIndex(string boneName)
        {
            return GetBoneTransformIndex(boneName, GetCurrent());
        }

        public int GetBoneTransformIndex(string boneName, Animation animation)
        {
            if (animation == null || animation.Keyframes.Count == 0) return -1;
            int keyframe = animation == GetCurrent() ? _keyframeIndex : 0;
            return animation.Keyframes[keyframe].Bones.IndexOf(boneName);
        }

        public void Update(GameTime gameTime)
        {
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (Transitioning)
            {
                _transitionElapsed += seconds;
                if (_transitionElapsed >= _transitionDuration) Begin(_transitionAnimation);
                else UpdatePose();
                return;
            }

            Animation animation = GetCurrent();
            if (animation == null) return;
            if (_finished || animation.Keyframes.Count == 0)
            {
                UpdatePose();
                return;
            }

            float from = _frame;
            _frame += seconds * animation.FrameRate * PlaySpeedMultiplier;
            if (_frame < 0f) _frame = 0f;
            if (_frame > from)
            {
                int playCount = _playCount;
                int end = animation.FrameCount;
                int wrap = WrapFrame(animation);
                int restart = animation.LoopFrame > end ? 0 : Math.Max(animation.LoopFrame, 0);
                bool fromInclusive = false;
                while (true)
                {
                    UpdatePose();
                    if (!RaiseTriggers(animation, from, Math.Min(_frame, wrap), fromInclusive, playCount)) return;
                    if (_frame < wrap) break;
                    if (!animation.Loop || wrap <= restart)
                    {
                        _frame = animation.Loop ? wrap : end;
                        _finished = !animation.Loop;
                        break;
                    }
                    _frame = restart + (_frame - wrap) % (wrap - restart);
                    from = restart;
                    fromInclusive = true;
                }
            }
            UpdatePose();
        }

        public void Draw(ref SpriteBatch spriteBatch)
        {
            DrawBones(spriteBatch, Color.White, Vector2.Zero, 0f, 0f, 1f, true);
        }

        public void Draw(ref SpriteBatch spriteBatch, Color tintColor, Vector2 position)
        {
            DrawBones(spriteBatch, tintColor, position, 0f, 0f, 1f, true);
        }

        public void Draw(SpriteBatch spriteBatch, Color tintColor, Vector2 position)
        {
            DrawBones(spriteBatch, tintColor, position, 0f, 0f, 1f, true);
        }

        /// <summary>Turns the whole pose by rotation (radians) about position.</summary>
        public void Draw(ref SpriteBatch spriteBatch, Color tintColor, Vector2 position, float rotation)
        {
            DrawBones(spriteBatch, tintColor, position, rotation, 0f, 1f, true);
        }

        public void Draw(ref SpriteBatch spriteBatch, Color tintColor, Vector2 position, float rotation, float layerDepth, float scale, bool skipHidden)
        {
            DrawBones(spriteBatch, tintColor, position, rotation, layerDepth, scale, skipHidden);
        }

        /// <summary>Draws in a sprite batch of its own: scaled, flipped (with the keyframe's own
        /// flips), turned, moved to position, then through the camera matrix.</summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, bool flipHorizontal, bool flipVertical, float rotation, Color tintColor, Vector2 scale, Matrix cameraTransform)
        {
            Draw(spriteBatch, position, flipHorizontal, flipVertical, rotation, tintColor, scale, cameraTransform, null);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, bool flipHorizontal, bool flipVertical, float rotation, Color tintColor, Vector2 scale, Matrix cameraTransform, Effect effect)
        {
            Animation animation = GetCurrent();
            if (animation == null || animation.Keyframes.Count == 0) return;
            Keyframe keyframe = animation.Keyframes[_keyframeIndex];
            flipHorizontal |= keyframe.FlipHorizontally;
            flipVertical |= keyframe.FlipVertically;
            Matrix transform = Matrix.CreateScale(scale.X * (flipHorizontal ? -1 : 1), scale.Y * (flipVertical ? -1 : 1), 1) *
                               Matrix.CreateRotationZ(rotation) *
                               Matrix.CreateTranslation(position.X, position.Y, 0) * cameraTransform;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, effect, transform);
            DrawBones(spriteBatch, tintColor, Vector2.Zero, 0f, 0f, 1f, true, false);
            spriteBatch.End();
        }

        private Animation GetCurrent()
        {
            Animation animation;
            if (_currentAnimation == null || !animations.TryGetValue(_currentAnimation, out animation)) return null;
            return animation;
        }

        private static int WrapFrame(Animation animation)
        {
            return animation.Loop && animation.LoopFrame > animation.FrameCount ? animation.LoopFrame : animation.FrameCount;
        }

        private void Begin(string animationName)
        {
            _currentAnimation = animationName;
            _transitionAnimation = null;
            _frame = 0f;
            _finished = false;
            int playCount = ++_playCount;
            UpdatePose();
            RaiseTriggers(GetCurrent(), 0f, 0f, true, playCount);
        }

        /// <summary>Raises the triggers of the keyframes between two frames; false when a handler
        /// started another animation.</summary>
        private bool RaiseTriggers(Animation animation, float from, float to, bool fromInclusive, int playCount)
        {
            foreach (Keyframe keyframe in animation.Keyframes)
            {
                if (keyframe.FrameNumber > to) break;
                if (keyframe.FrameNumber < from || (keyframe.FrameNumber == from && !fromInclusive)) continue;
                if (string.IsNullOrEmpty(keyframe.Trigger) || KeyframeTriggerEvent == null) continue;
                KeyframeTriggerEvent(this, new KeyframeTriggerEventArgs(keyframe.Trigger));
                if (playCount != _playCount) return false;
            }
            return true;
        }

        /// <summary>Finds the keyframe, interpolates each bone to the current frame (or blends the
        /// transition) and composes the bones down their parents.</summary>
        private void UpdatePose()
        {
            Animation animation = GetCurrent();
            if (animation == null || animation.Keyframes.Count == 0) return;
            List<Keyframe> keyframes = animation.Keyframes;

            _keyframeIndex = 0;
            while (_keyframeIndex + 1 < keyframes.Count && keyframes[_keyframeIndex + 1].FrameNumber <= _frame) _keyframeIndex++;
            Keyframe current = keyframes[_keyframeIndex];
            Keyframe next;
            float nextFrame;
            if (_keyframeIndex + 1 < keyframes.Count)
            {
                next = keyframes[_keyframeIndex + 1];
                nextFrame = next.FrameNumber;
            }
            else
            {
                next = keyframes[0];
                nextFrame = WrapFrame(animation);
            }
            float amount = nextFrame > current.FrameNumber ? MathHelper.Clamp((_frame - current.FrameNumber) / (nextFrame - current.FrameNumber), 0f, 1f) : 0f;

            int count = current.Bones.Count;
            if (_local.Length != count)
            {
                _local = new BoneTransformation[count];
                _boneTransformations = new BoneTransformation[count];
                _composeState = new byte[count];
            }
            for (int i = 0; i < count; i++)
            {
                BoneTransformation a = LocalOf(current.Bones[i]);
                _local[i] = amount > 0f && i < next.Bones.Count ? BoneTransformation.Lerp(a, LocalOf(next.Bones[i]), amount) : a;
            }

            if (Transitioning)
            {
                Keyframe target = animations[_transitionAnimation].Keyframes.Count > 0 ? animations[_transitionAnimation].Keyframes[0] : current;
                float blend = MathHelper.Clamp(_transitionElapsed / _transitionDuration, 0f, 1f);
                for (int i = 0; i < count; i++)
                {
                    BoneTransformation from = i < _transitionFrom.Length ? _transitionFrom[i] : _local[i];
                    BoneTransformation to = i < target.Bones.Count ? LocalOf(target.Bones[i]) : _local[i];
                    _local[i] = BoneTransformation.Lerp(from, to, blend);
                }
            }

            Array.Clear(_composeState, 0, count);
            for (int i = 0; i < count; i++) Compose(current.Bones, i);
        }

        private static BoneTransformation LocalOf(Bone bone)
        {
            BoneTransformation t;
            t.Position = bone.Position;
            t.Rotation = bone.Rotation;
            t.Scale = bone.Scale;
            return t;
        }

        private void Compose(BoneCollection bones, int i)
        {
            if (_composeState[i] == 2) return;
            BoneTransformation local = _local[i];
            int parent = bones[i].ParentIndex;
            if (parent < 0 || parent >= bones.Count || _composeState[parent] == 1)
            {
                _boneTransformations[i] = local;
            }
            else
            {
                _composeState[i] = 1;
                Compose(bones, parent);
                BoneTransformation p = _boneTransformations[parent];
                BoneTransformation world;
                world.Position = p.Position + Rotate(local.Position * p.Scale, p.Rotation);
                world.Rotation = p.Rotation + local.Rotation;
                world.Scale = p.Scale * local.Scale;
                _boneTransformations[i] = world;
            }
            _composeState[i] = 2;
        }

        private static Vector2 Rotate(Vector2 v, float radians)
        {
            float cos = (float)Math.Cos(radians);
            float sin = (float)Math.Sin(radians);
            return new Vector2(v.X * cos - v.Y * sin, v.X * sin + v.Y * cos);
        }

        private bool GetBoneTexture(Animation animation, Bone bone, out Texture2D texture, out TextureBounds bounds)
        {
            string textureName;
            if (_boneTextureOverrides.TryGetValue(bone.Name, out textureName) && animation.TDict != null &&
                animation.TDict.TextureCollection.TryGetValue(textureName, out bounds))
            {
                texture = animation.TDict.Texture;
                return texture != null;
            }
            if (bone.TextureIndex >= 0 && bone.TextureIndex < animation.Textures.Count && animation.Textures[bone.TextureIndex] != null)
            {
                texture = animation.Textures[bone.TextureIndex].Texture;
                bounds = animation.Textures[bone.TextureIndex].TextureBounds;
                return texture != null && bounds != null;
            }
            texture = null;
            bounds = null;
            return false;
        }

        private void DrawBones(SpriteBatch spriteBatch, Color tintColor, Vector2 position, float rotation, float layerDepth, float scale, bool skipHidden, bool keyframeFlips = true)
        {
            Animation animation = GetCurrent();
            if (animation == null || animation.Keyframes.Count == 0) return;
            Keyframe keyframe = animation.Keyframes[_keyframeIndex];
            bool flipHorizontal = keyframeFlips && keyframe.FlipHorizontally;
            bool flipVertical = keyframeFlips && keyframe.FlipVertically;
            int count = Math.Min(keyframe.Bones.Count, _boneTransformations.Length);
            for (int i = 0; i < count; i++)
            {
                Bone bone = keyframe.Bones[i];
                if (bone.Hidden && skipHidden) continue;
                Texture2D texture;
                TextureBounds bounds;
                if (!GetBoneTexture(animation, bone, out texture, out bounds)) continue;

                BoneTransformation t = _boneTransformations[i];
                Vector2 drawPosition = t.Position * scale;
                float drawRotation = t.Rotation;
                Vector2 drawScale = t.Scale * scale;
                if (bone.TextureFlipHorizontal) drawScale.X = -drawScale.X;
                if (bone.TextureFlipVertical) drawScale.Y = -drawScale.Y;
                if (flipHorizontal)
                {
                    drawPosition.X = -drawPosition.X;
                    drawRotation = -drawRotation;
                    drawScale.X = -drawScale.X;
                }
                if (flipVertical)
                {
                    drawPosition.Y = -drawPosition.Y;
                    drawRotation = -drawRotation;
                    drawScale.Y = -drawScale.Y;
                }
                if (rotation != 0f)
                {
                    drawPosition = Rotate(drawPosition, rotation);
                    drawRotation += rotation;
                }
                spriteBatch.Draw(texture, position + drawPosition, bounds.Location, tintColor, drawRotation, bounds.Origin, drawScale, SpriteEffects.None, layerDepth);
            }
        }

        /// <summary>Box around the visible bones' texture regions in the current pose.</summary>
        private Vector2 GetPoseSize()
        {
            Animation animation = GetCurrent();
            if (animation == null || animation.Keyframes.Count == 0) return Vector2.Zero;
            Keyframe keyframe = animation.Keyframes[_keyframeIndex];
            Vector2 min = new Vector2(float.MaxValue), max = new Vector2(float.MinValue);
            int count = Math.Min(keyframe.Bones.Count, _boneTransformations.Length);
            for (int i = 0; i < count; i++)
            {
                Texture2D texture;
                TextureBounds bounds;
                if (keyframe.Bones[i].Hidden || !GetBoneTexture(animation, keyframe.Bones[i], out texture, out bounds)) continue;
                BoneTransformation t = _boneTransformations[i];
                if (keyframe.Bones[i].TextureFlipHorizontal) t.Scale.X = -t.Scale.X;
                if (keyframe.Bones[i].TextureFlipVertical) t.Scale.Y = -t.Scale.Y;
                Rectangle r = bounds.Location;
                for (int corner = 0; corner < 4; corner++)
                {
                    Vector2 c = new Vector2(corner % 2 == 0 ? 0 : r.Width, corner < 2 ? 0 : r.Height) - bounds.Origin;
                    Vector2 p = t.Position + Rotate(c * t.Scale, t.Rotation);
                    min = Vector2.Min(min, p);
                    max = Vector2.Max(max, p);
                }
            }
            return max.X < min.X ? Vector2.Zero : max - min;
        }
    }
}
