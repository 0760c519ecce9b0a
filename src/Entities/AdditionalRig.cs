/*
 * Hit-tests a point against the textured bones of a rig mounted on a bone of a RiggedEntity or of
 * another AdditionalRig, and computes global positions on its own bones. Both IsAtPoint and
 * GetGlobalBonePosition start from the global position of the mount bone. That position comes from
 * the parent rig when AttachedAdditionalRig is set and from the entity otherwise, so rigs can be
 * chained. IsAtPoint carries the query point into each bone's texture space by undoing rotation,
 * flips and the bone transform, and GetGlobalBonePosition applies the same kind of steps forward.
 * Bone lists come from the first keyframe of the current animation, and transforms come from the
 * player's BoneTransformations.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Spriter;
using Demina;
using System;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class AdditionalRig
    {
        RiggedEntity _attachedToRiggedEntity;
        string _attachedToBoneName;
        AnimationPlayer _animationPlayer;
        float _rotationRad = 0f;
        string[] _ignoreBoneNames;
        bool _isFlipped = false;
        bool _collisionsEnabled;
        /// <summary>
        /// Lets IsAtPoint test a bone against substitute bounds; the pixel check then reads the
        /// substitute's region of the original bone's texture.
        /// </summary>
        public Dictionary<TextureBounds, TextureBounds> _textureBoundReplacementDict = new Dictionary<TextureBounds, TextureBounds>();
        Vector2 _offsetFromBone;
        /// <summary>
        /// When true, the parent's IsFlipped and ReversedDirection are combined with this rig's own
        /// flip. When false, a flipped rig is instead treated as turned by an extra pi.
        /// </summary>
        public bool MatchParentFlip = true;
        /// <summary>
        /// When non-null, the mount bone is resolved on this rig instead of on
        /// _attachedToRiggedEntity.
        /// </summary>
        AdditionalRig _attachedAdditionalRig;
        /// <summary>
        /// Written only by precise hits in IsAtPoint; misses and non-precise hits leave the
        /// previous name in place.
        /// </summary>
        public string _lastHitBoneName = "";

        public AdditionalRig(RiggedEntity attachedToRiggedEntity, string attachedToBoneName, AnimationPlayer animationPlayer, float rotationRad, string[] ignoreBoneNames, Vector2 offsetFromBone)
        {
            _attachedToRiggedEntity = attachedToRiggedEntity;
            _attachedToBoneName = attachedToBoneName;
            _animationPlayer = animationPlayer;
            _rotationRad = rotationRad;
            _ignoreBoneNames = ignoreBoneNames;
            _offsetFromBone = offsetFromBone;
        }

        public AdditionalRig AttachedAdditionalRig
        {
            get { return _attachedAdditionalRig; }
            set { _attachedAdditionalRig = value; }
        }

        public RiggedEntity AttachedToRiggedEntity
        {
            get { return _attachedToRiggedEntity; }
            set { _attachedToRiggedEntity = value; }
        }

        public AnimationPlayer MyAnimationPlayer
        {
            get { return _animationPlayer; }
            set { _animationPlayer = value; }
        }

        /// <summary>
        /// Bones are walked from the last to the first, and the first bone that contains the point
        /// wins.
        /// </summary>
        public bool IsAtPoint(Vector2 globalPosition, bool precise)
        {
            //We need the global position of the object
            Vector2 globalPos;
            if(_attachedAdditionalRig == null)
            {
                globalPos = _attachedToRiggedEntity.GetGlobalBonePosition(_attachedToBoneName, _offsetFromBone);
            }
            else
            {
                globalPos = _attachedAdditionalRig.GetGlobalBonePosition(_attachedToBoneName, _offsetFromBone);
            }

            Animation anim = _animationPlayer.animations
                        [_animationPlayer.CurrentAnimation];
            if (anim == null) return false;


            // Only the first keyframe decides which bones and textures exist; their current
            // placement comes from BoneTransformations.
            Keyframe firstFrame = anim.Keyframes[0];
            if (firstFrame == null) return false;
            for (int a = firstFrame.Bones.Count - 1; a >= 0; a--)
            {
                Bone b = firstFrame.Bones[a];
                int textureIndex = b.TextureIndex;
                TextureEntry te = anim.Textures[textureIndex];

                int boneIndex = _animationPlayer.GetBoneTransformIndex(b.Name,
                                        anim);

                // Bones that have no transform in the current animation are skipped instead of
                // being tested at a bogus position.
                if (boneIndex == -1) continue;


                BoneTransformation matrix = _animationPlayer.BoneTransformations[boneIndex];

                //Ignore bones we don't want to check collisions with
                if (_ignoreBoneNames.Contains(b.Name)) continue;

                TextureBounds t = te.TextureBounds;

                //see if we need to swap the texture bounds we're checking against
                if(_textureBoundReplacementDict.ContainsKey(t))
                {
                    t = _textureBoundReplacementDict[t];
                }

                //rotate the mouse the opposite way we want to rotate the sprite            
                float rotationRad = -_rotationRad;

                // Without parent matching, a flipped rig is turned half a circle, matching the
                // extra pi in GetGlobalBonePosition.
                if (!MatchParentFlip && IsFlipped)
                {
                    rotationRad += MathHelper.Pi;
                }
                // Gives the query point relative to the mount bone, in the rig's unrotated frame.
                Vector2 newPos = GeomUtils.rotatePoint(globalPosition, globalPos, rotationRad) - globalPos;


                //"mirror" the mouse around our parent's center pos
                if(MatchParentFlip)
                {
                    if (_attachedToRiggedEntity.IsFlipped)
                    {
                        newPos.X = -newPos.X;
                    }

                    if (_attachedToRiggedEntity.ReversedDirection)
                    {
                        newPos.X = -newPos.X;
                    }
                }

                if (IsFlipped)
                {
                    newPos.X = -newPos.X;
                }


                //Calculate the mouse position relative to the texture
                Vector2 relPos = new Vector2(newPos.X - matrix.Position.X + t.Origin.X, newPos.Y - matrix.Position.Y + t.Origin.Y);

                //Flip mouse position if needed
                if (b.TextureFlipVertical)
                {
                    relPos.Y = t.Location.Height - relPos.Y;
                }



                //Rotate the mouse in reverse
                Vector2 rotatedRelPos = GeomUtils.rotatePoint(relPos, t.Origin, -matrix.Rotation);

                //See if the mouse is in the boundary of the sprite
                if (rotatedRelPos.X > 0 && rotatedRelPos.X < t.Location.Width &&
                    rotatedRelPos.Y > 0 && rotatedRelPos.Y < t.Location.Height)
                {
                    if (!precise)
                    {
                        return true;
                    }


                    // Adds the region's offset within the texture so the pixel lookup reads the
                    // right area; the cast truncates toward zero.
                    int tX = (int)(t.Location.X + rotatedRelPos.X);
                    int tY = (int)(t.Location.Y + rotatedRelPos.Y);
                    //See if the pixel we want to click is transparent. 
                    if (!TextureUtils.IsPixelOnTextureTransparent(te.Texture, tX, tY))
                    {
                        _lastHitBoneName = b.Name;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the global position of a point offset by textureOffsetPosition from the named
        /// bone. A bone missing from the first keyframe yields Vector2.Zero, which looks the same
        /// as a real result at the origin.
        /// </summary>
        public Vector2 GetGlobalBonePosition(string boneName, Vector2 textureOffsetPosition)
        {
            Vector2 globalPos;
            if (_attachedAdditionalRig != null)
            {
                globalPos = _attachedAdditionalRig.GetGlobalBonePosition(_attachedToBoneName, _offsetFromBone);
            }
            else
            {
                globalPos = _attachedToRiggedEntity.GetGlobalBonePosition(_attachedToBoneName, _offsetFromBone);
            }

            BoneCollection bones = _animationPlayer.Animations[_animationPlayer.CurrentAnimation].Keyframes[0].Bones;
            if (!bones.Contains(boneName)) return Vector2.Zero;

            var bone = bones[boneName];


            // With parent matching this amounts to parent flipped XOR parent reversed XOR own
            // flip; without it, only this rig's own flag counts.
            bool isPlayerFlipped = IsFlipped;
            if(MatchParentFlip)
            {
                isPlayerFlipped = _attachedToRiggedEntity.IsFlipped;
                if (_attachedToRiggedEntity.ReversedDirection)
                {
                    isPlayerFlipped = !_attachedToRiggedEntity.IsFlipped;
                }


                if (IsFlipped)
                {
                    isPlayerFlipped = !isPlayerFlipped;
                }
            }

            Vector2 newPos;
            // When flipped, the bone's X and the offset's X are mirrored about the mount and the
            // rotation is reversed; Y is never mirrored.
            if (isPlayerFlipped)
            {
                // SelfIndex indexes BoneTransformations directly, whereas IsAtPoint looks the
                // index up through GetBoneTransformIndex.
                BoneTransformation boneTransformation = _animationPlayer.BoneTransformations[bone.SelfIndex];
                Vector2 bPos = new Vector2(globalPos.X - boneTransformation.Position.X, globalPos.Y + boneTransformation.Position.Y);


                newPos = GeomUtils.rotatePoint(new Vector2(bPos.X - textureOffsetPosition.X, bPos.Y + textureOffsetPosition.Y),
                    bPos, -boneTransformation.Rotation);
            }
            else
            {
                BoneTransformation boneTransformation = _animationPlayer.BoneTransformations[bone.SelfIndex];
                Vector2 bPos = new Vector2(globalPos.X + boneTransformation.Position.X, globalPos.Y + boneTransformation.Position.Y);

                newPos = GeomUtils.rotatePoint(new Vector2(bPos.X + textureOffsetPosition.X, bPos.Y + textureOffsetPosition.Y),
                    bPos, boneTransformation.Rotation);
            }


            // The rig rotation, including the extra pi for an unmatched flip, is applied only when
            // _rotationRad differs from zero by more than Single.Epsilon.
            if (Math.Abs(_rotationRad) > Single.Epsilon)
            {
                float rotationRad = _rotationRad;
                if(!MatchParentFlip && IsFlipped)
                {
                    rotationRad += MathHelper.Pi;
                }
                newPos = GeomUtils.rotatePoint(newPos, globalPos, rotationRad);
            }

            return newPos;
        }

        /// <summary>
        /// Defaults to precise testing, which also checks pixel transparency and updates
        /// _lastHitBoneName.
        /// </summary>
        public bool IsAtPoint(Vector2 globalPosition)
        {
            return IsAtPoint(globalPosition, true);
        }

        /// <summary>
        /// Both hit testing and bone positioning read this angle, in radians, on their next call.
        /// </summary>
        public void SetRotation(float rotationRad)
        {
            _rotationRad = rotationRad;
        }

        public float GetRotation()
        {
            return _rotationRad;
        }

        public bool IsFlipped {
            get
            {
                return _isFlipped;
            }

            set
            {
                _isFlipped = value;
            }
        }

        public bool CollisionsEnabled
        {
            get
            {
                return _collisionsEnabled;
            }

            set
            {
                _collisionsEnabled = value;
            }
        }

    }
}
