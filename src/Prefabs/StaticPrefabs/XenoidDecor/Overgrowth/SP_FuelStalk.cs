/*
 * A flippable overgrowth that can be shot and hit in melee. Its source rectangle changes with its
 * state: "charged", which is the starting state, "depleted" or "destroyed". SetState copies the
 * matching protected rectangle into _currentBounds, and Update, the two hit tests and
 * DrawOverTiles all read that rectangle, so a state change alters both the picture and the
 * clickable area. When flipped, Update mirrors _animationOffset each frame. DrawOverTiles does all
 * the drawing and also refills the world positions that GetFuelLocationGlobalPositions returns.
 * Damage on the host switches the stalk to "destroyed".
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Prefabs.StaticPrefabs.XenoidDecor.Overgrowth
{
    class SP_FuelStalk : SP_XenoidCarrierOvergrowth
    {
        /// <summary>
        /// The unflipped offset of the sprite from Position; Update mirrors it into
        /// _animationOffset while the stalk is flipped.
        /// </summary>
        protected Vector2 _defaultAnimationOffset;
        
        private bool _destroyed;
        private bool _depleted;

        /// <summary>
        /// One source rectangle for each state, selected by SetState.
        /// </summary>
        protected Rectangle _fullBounds;
        protected Rectangle _depletedBounds;
        protected Rectangle _destroyedBounds;

        public SP_FuelStalk(string name, string spriteName, int[,] tileData, StaticPrefabType prefabType) : base(name, spriteName, tileData, prefabType)
        {
            CanFlip = true;
            CanBeShot = true;
            ReceivesMeleeCollisions = true;
            AccurateMeleeCollisions = true;
            AccurateProjectileCollisions = true;
            
            // Assigned directly, so this does not go through SetState and leaves _currentBounds as
            // it is.
            State = "charged";

            CodexCategory = "Alien Overgrowth";
        }
        
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (Flipped)
            {
                // This keeps the sprite the same distance from the right edge that it would
                // otherwise keep from the left. For example, a default X of 4, a Width of 48 and
                // bounds 40 wide give 48 - 40 - 4 = 4.
                _animationOffset = new Vector2(-_defaultAnimationOffset.X + Width - _currentBounds.Width, _defaultAnimationOffset.Y);
            }
        }
        
        public override bool IsAtPointPreciseSlow(Vector2 globalPoint)
        {
            if (!IsWithinSimpleBounds(globalPoint))
            {
                return false;
            }
            
            // Fix for cylindrical world
            if (globalPoint.X < 0)
            {
                // The point wraps into the range 0 to world width, so with a world 4000 wide, X of
                // -10 becomes 3990. The simple bounds test above still uses the unwrapped point.
                globalPoint.X = Map.GetWorldBounds().Width + globalPoint.X;
            }
            if (globalPoint.X > Map.GetWorldBounds().Width)
            {
                globalPoint.X = globalPoint.X - Map.GetWorldBounds().Width;
            }
            
            // IsWithinSimpleBounds has already checked this point is within our bounds... now 
            // find the pixel within our texture for the given point in the world and see if it's transparent.
            if (globalPoint.X > X + _animationOffset.X && globalPoint.X < X + _animationOffset.X + _currentBounds.Width && globalPoint.Y > Y + _animationOffset.Y && globalPoint.Y < Y + _animationOffset.Y + _currentBounds.Height)
            {
                // Both points are in world space and are then subtracted, which gives the pixel
                // offset inside the drawn region whatever the camera zoom.
                var localPointF = globalPoint;
                var localCornerF = new Vector2(X+_animationOffset.X, Y + _animationOffset.Y);
                // Flooring turns the world-space difference into whole texel indices. A point 12.7
                // pixels right of the corner reads column 12.
                var offsetX = (int)Math.Floor(localPointF.X - localCornerF.X);
                var offsetY = (int)Math.Floor(localPointF.Y - localCornerF.Y);
                if (Flipped)
                {
                    // When flipped, the column is mirrored within the current rectangle to match
                    // the FlipHorizontally draw.
                    offsetX = _currentBounds.Width - offsetX;
                }
                try
                {
                    var textureX = (_currentBounds.X + offsetX);
                    var textureY = (_currentBounds.Y + offsetY);
                    if (!TextureUtils.IsPixelOnTextureTransparent(_texture, textureX, textureY))
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    // Any exception from the pixel lookup is logged through both Logger calls and
                    // counts as a miss instead of propagating.
                    Logger.Echo(e.ToString());
                    Logger.WriteLine(e.ToString());
                    return false;
                }
            }
            
            return false;
        }

        public override bool IsWithinSimpleBounds(Vector2 globalPoint, int padding = 0)
        {
            // The comparisons are strict, so a point exactly on an edge of the offset rectangle is
            // outside.
            if (globalPoint.X > Position.X + _animationOffset.X && globalPoint.X < Position.X + _animationOffset.X + _currentBounds.Width && globalPoint.Y > Position.Y + _animationOffset.Y && globalPoint.Y < Position.Y + _animationOffset.Y + _currentBounds.Height)
            {
                return true;
            }

            return false;
        }
        
        public List<Vector2> GetFuelLocationGlobalPositions()
        {
            // Returns the live list that DrawOverTiles clears and refills, so callers see the
            // positions from the latest draw, and the contents change under them.
            return _globalGooOffsets;
        }

        public override void Damage(DynamicEntity entityDamager, Vector2 position, int pickPower)
        {
            base.Damage(entityDamager, position, pickPower);
            // prevent this from stopping a mining beam
            if (NetworkUtils.IsHost)
            {
                // Only the host changes the state, passing true for networkUpdate.
                SetState("destroyed", true);
            }
        }
        
        public override void DrawOverTiles(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            base.DrawOverTiles(spriteBatch, transformMatrix);

            // The stalk uses its own batch with the shared scissor rasterizer state and the camera
            // transform, and ends it before returning.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, StaticPrefab._scissorRasterizerState, null, transformMatrix);

            var position = Position;
            var origin = Vector2.Zero;
            var spriteEffects = SpriteEffects.None;

            if (Flipped)
            {
                spriteEffects = SpriteEffects.FlipHorizontally;
            }

            spriteBatch.Draw(_texture, position + _animationOffset, _currentBounds, Color.White, 0, origin, 1, spriteEffects, 0);

            _globalGooOffsets.Clear();

            var localGooOffsetPos = position + _animationOffset;
            foreach (var gooPos in _gooOffsets)
            {
                if (Flipped)
                {
                    // The fuel points start from the same top-left corner as the sprite, and when
                    // flipped each X is mirrored within the current rectangle's width.
                    _globalGooOffsets.Add(localGooOffsetPos + new Vector2(_currentBounds.Width - gooPos.X, gooPos.Y));
                }
                else
                {
                    _globalGooOffsets.Add(localGooOffsetPos + gooPos);
                }
            }
            
            spriteBatch.End();
        }
        
        /// <summary>
        /// Left empty, so the stalk is drawn only by DrawOverTiles.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
        }

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            base.SetState(state, networkUpdate, alternateID);

            // The base state is set first. Any other state name leaves _currentBounds unchanged.
            switch (state)
            {
                case "charged":
                    _currentBounds = _fullBounds;
                    break;
                
                case "depleted":
                    _currentBounds = _depletedBounds;
                    break;
                
                case "destroyed":
                    _currentBounds = _destroyedBounds;
                    break;
            }
        }
    }
}
