using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems
{
    /// <summary>
    /// One sampled point on a melee weapon, tracked by its current and previous global position so
    /// a swing can be tested as a segment between frames.
    /// </summary>
    class MeleeCollisionPoint
    {
        public string BoneName { get; set; }
        public float TextureOffsetX { get; set; }
        public float TextureOffsetY { get; set; }

        public float Damage { get; set; }
        public List<string> Tags { get; set; }

        private Vector2 _globalPosition = Vector2.Zero;
        private Vector2 _lastGlobalPosition = Vector2.Zero;

        private bool _flushed = false;

        public MeleeCollisionPoint()
        {
        }

        /// <summary>
        /// This function makes it so that both the current position and last position match, meaning that
        /// any length is calculated off a zero-length.
        /// </summary>
        public void Flush()
        {
            _lastGlobalPosition = _globalPosition;
            _flushed = true;
        }

        /// <summary>
        /// Call once per tick: the segment from last to current position only spans one frame if
        /// Update runs every tick.
        /// </summary>
        public void Update(GameTime gameTime, PlayerEntity playerEntity, HeldItem heldItem)
        {
            //global positions of each end of the larger melee colliders.
            _lastGlobalPosition = _globalPosition;
            _globalPosition = heldItem.GetGlobalBonePosition(playerEntity, BoneName, new Vector2(-TextureOffsetX, -TextureOffsetY));

            // Anti-flicker... if the distance between the last position and the global position is too great
            // to be possible from a previous tick, set the position to the current one.

            if (GeomUtils.distance(_globalPosition, _lastGlobalPosition) > 100 || _flushed)
            {
                _flushed = false;
                _lastGlobalPosition = _globalPosition;
            }
        }

        public bool HasTag(string tag)
        {
            // Throws if Tags was never assigned; the constructor leaves it null.
            if (Tags.Contains(tag))
                return true;
            
            return false;
        }

        public Vector2 GetGlobalPosition()
        {
            return _globalPosition;
        }

        public Vector2 GetLastGlobalPosition()
        {
            return _lastGlobalPosition;
        }
    }
}
