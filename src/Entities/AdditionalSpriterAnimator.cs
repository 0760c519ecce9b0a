/*
 * Mounts a Spriter animator on a bone of a mob, holding the mount bone, offset, flip and
 * ignored-bone settings together with a list of bone collision points. Rotation is kept on the
 * animator itself, and the constructor, SetRotation and GetRotation all read or write it there.
 * IsAtPoint always returns false and GetGlobalBonePosition always returns Vector2.Zero, so this
 * animator never reports a hit or a real bone position.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Spriter;
using Demina;
using System.Collections.Generic;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class AdditionalSpriterAnimator
    {
        RiggedEntity _attachedToSpriterMob;
        public string AttachedToBoneName;
        MonoGameDebugAnimator _animator;
        private string[] _ignoreBoneNames;
        private bool _isFlipped = false;
        public bool CollisionsEnabled;
        public Dictionary<TextureBounds, TextureBounds> _textureBoundReplacementDict = new Dictionary<TextureBounds, TextureBounds>();
        Vector2 _offsetFromBone;
        public bool MatchParentFlip = true;
        AdditionalRig _attachedAdditionalRig;
        public string _lastHitBoneName = "";
        /// <summary>
        /// Filled by AddBoneCollisionPoint in the order of the calls.
        /// </summary>
        public List<BoneCollisionPoint> BoneCollisionPoints = new List<BoneCollisionPoint>();
        bool _collisionsEnabled;

        /// <summary>
        /// The rotation is written straight to the animator, so animator must not be null or
        /// construction throws.
        /// </summary>
        public AdditionalSpriterAnimator(SpriterMob attachedToSpriterMob, string attachedToBoneName,
            MonoGameDebugAnimator animator,
            float rotationRad, string[] ignoreBoneNames, Vector2 offsetFromBone)
        {
            _attachedToSpriterMob = attachedToSpriterMob;
            AttachedToBoneName = attachedToBoneName;
            _animator = animator;
            _animator.Rotation = rotationRad;
            _ignoreBoneNames = ignoreBoneNames;
            _offsetFromBone = offsetFromBone;
        }

        /// <summary>
        /// Each call appends a new point, and a repeated bone name is not merged with the existing
        /// one.
        /// </summary>
        public void AddBoneCollisionPoint(string boneName, Vector2 offset)
        {
            var bcp = new BoneCollisionPoint();
            bcp.BoneName = boneName;
            bcp.CollisionPointTextureOffset = offset;
            BoneCollisionPoints.Add(bcp);
        }

        public RiggedEntity AttachedToSpriterMob
        {
            get { return _attachedToSpriterMob; }
            set { _attachedToSpriterMob = value; }
        }

        public MonoGameDebugAnimator Animator
        {
            get { return _animator; }
            set { _animator = value; }
        }

        /// <summary>
        /// We don't do this normally since AdditionalSpriters don't have 'detectable' textures and have no rig.
        /// </summary>
        public bool IsAtPoint(Vector2 globalPosition)
        {
            return false;
        }


        /// <summary>
        /// Returns Vector2.Zero for any bone name and any offset.
        /// </summary>
        public Vector2 GetGlobalBonePosition(string boneName, Vector2 textureOffsetPosition)
        {
            return Vector2.Zero;
        }

        /// <summary>
        /// Goes through the Animator property, so after Animator is replaced, the rotation is that
        /// of the new animator.
        /// </summary>
        public void SetRotation(float rotationRad)
        {
            Animator.Rotation = rotationRad;
        }

        public float GetRotation()
        {
            return Animator.Rotation;
        }

        public bool IsFlipped
        {
            get
            {
                return _isFlipped;
            }

            set
            {
                _isFlipped = value;
            }
        }
    }
}
