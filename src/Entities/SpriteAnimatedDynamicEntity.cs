/*
 * Drives a living entity that walks across tile surfaces with a sprite animation, turns by whole
 * quarter turns and carries things stuck to it. Update advances the frame counter only while the
 * entity moves sideways fast enough. The tile and curve helpers read the shared _curDirection and
 * _movingLeft to choose the next tile, rotation and direction. Attached particles keep a plain
 * offset from the top-left corner. Attached entities keep an offset and angle in the sprite's
 * unrotated, unflipped frame, and UpdateAttachedDynamicEntities maps them back each update.
 * IsPointColliding tests a world point against opaque pixels of the current frame.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using System;
using System.Collections.Generic;

namespace SignsOfLife.Entities
{
    class SpriteAnimatedDynamicEntity : LivingEntity
    {
        /// <summary>
        /// Frame count of the looping walk cycle; _curFrame stays in 0 to _numFrames - 1.
        /// </summary>
        protected int _numFrames;

        /// <summary>
        /// Milliseconds to wait before moving to the next frame.
        /// </summary>
        protected double _frameDelay;

        /// <summary>
        /// Milliseconds gathered toward the next frame change; reset to 0 on each change.
        /// </summary>
        protected double _curTime;

        protected int _curFrame;

        /// <summary>
        /// Animations by name; _curCompiledSpriteAnimationName picks the one IsPointColliding
        /// reads, so that name must be a key here.
        /// </summary>
        protected Dictionary<string, CompiledSpriteAnimation> _compiledSpriteAnimations = new Dictionary<string, CompiledSpriteAnimation>();

        /// <summary>
        /// Sprite rotation in degrees, turned into radians wherever it is applied to points and
        /// angles.
        /// </summary>
        public float _rotationDeg;

        protected string _curCompiledSpriteAnimationName;

        /// <summary>
        /// Reverses which way the tile helpers step along _curDirection, and swaps the curve-up and
        /// curve-down results.
        /// </summary>
        public bool _movingLeft;

        /// <summary>
        /// Compared against Map.DIR_RIGHT, DIR_DOWN, DIR_LEFT and DIR_UP; any other value leaves
        /// the helpers on their fallback results.
        /// </summary>
        public int _curDirection;

        public SpriteAnimatedDynamicEntity(float x, float y, int width, int height, int numFrames, double frameDelay) : base(x, y, width, height)
        {
            _numFrames = numFrames;
            _frameDelay = frameDelay;
            _curTime = 0;
            _curFrame = 0;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            // Frames advance only while horizontal speed exceeds 0.5 either way, so a still or
            // slow entity holds its current frame.
            if (_vel.X > 0.5 || _vel.X < -0.5)
            {
                // Adds only the milliseconds part of the elapsed time.
                _curTime += gameTime.ElapsedGameTime.Milliseconds;

                if (_curTime >= _frameDelay)
                {
                    // Leftover time is dropped, not carried over: with a 100 ms delay and 16 ms
                    // updates, seven updates reach 112 and the extra 12 ms is lost.
                    _curTime = 0;
                    _curFrame++;
                    if (_curFrame >= _numFrames) _curFrame = 0; //loop animation
                }
            }
        }

        /// <summary>
        /// Returns the neighbouring tile one step along the axis of _curDirection, for example
        /// (5,3) becomes (6,3) for DIR_RIGHT and (4,3) if _movingLeft is set; an unknown direction
        /// returns the same tile.
        /// </summary>
        protected Utils.IntPoint getForwardTile(Utils.IntPoint tile)
        {
            int newX = tile.X;
            int newY = tile.Y;

            if (_curDirection == Map.DIR_RIGHT)
            {
                if (_movingLeft) newX = tile.X - 1;
                else newX = tile.X + 1;
            }
            else if (_curDirection == Map.DIR_DOWN)
            {
                if (_movingLeft) newY = tile.Y - 1;
                else newY = tile.Y + 1;
            }
            else if (_curDirection == Map.DIR_LEFT)
            {
                if (_movingLeft) newX = tile.X + 1;
                else newX = tile.X - 1;
            }
            else if (_curDirection == Map.DIR_UP)
            {
                if (_movingLeft) newY = tile.Y + 1;
                else newY = tile.Y - 1;
            }

            Utils.IntPoint forwardTile = new Utils.IntPoint(newX, newY);

            return forwardTile;
        }

        /// <summary>
        /// Returns the tile one step to the side of _curDirection, ignoring _movingLeft: DIR_RIGHT
        /// moves to Y - 1, DIR_DOWN to X + 1, DIR_LEFT to Y + 1 and DIR_UP to X - 1.
        /// </summary>
        protected Utils.IntPoint getCurveUpTile(Utils.IntPoint tile)
        {
            int newX = tile.X;
            int newY = tile.Y;

            if (_curDirection == Map.DIR_RIGHT) newY = tile.Y - 1;
            else if (_curDirection == Map.DIR_DOWN) newX = tile.X + 1;
            else if (_curDirection == Map.DIR_LEFT) newY = tile.Y + 1;
            else if (_curDirection == Map.DIR_UP) newX = tile.X - 1;

            Utils.IntPoint forwardTile = new Utils.IntPoint(newX, newY);

            return forwardTile;
        }

        /// <summary>
        /// Gives the rotation in degrees after turning onto a curve up. Each result is a multiple
        /// of 90, and unknown directions give 0.
        /// </summary>
        protected float getCurveUpRotation()
        {
            if (_movingLeft)
            {
                if (_curDirection == Map.DIR_RIGHT) return 90f;
                else if (_curDirection == Map.DIR_DOWN) return 180f;
                else if (_curDirection == Map.DIR_LEFT) return 270f;
                else if (_curDirection == Map.DIR_UP) return 0f;
            }
            else
            {
                if (_curDirection == Map.DIR_RIGHT) return 270f;
                else if (_curDirection == Map.DIR_DOWN) return 0f;
                else if (_curDirection == Map.DIR_LEFT) return 90f;
                else if (_curDirection == Map.DIR_UP) return 180f;

            }

            return 0;
        }

        /// <summary>
        /// Gives the direction after the curve-up turn, a quarter turn from _curDirection whose
        /// sense flips with _movingLeft; 0 is returned for an unknown direction.
        /// </summary>
        protected int getCurveUpDirection()
        {
            if (_movingLeft)
            {
                if (_curDirection == Map.DIR_RIGHT) return Map.DIR_DOWN;
                else if (_curDirection == Map.DIR_DOWN) return Map.DIR_LEFT;
                else if (_curDirection == Map.DIR_LEFT) return Map.DIR_UP;
                else if (_curDirection == Map.DIR_UP) return Map.DIR_RIGHT;
            }
            else
            {
                if (_curDirection == Map.DIR_RIGHT) return Map.DIR_UP;
                else if (_curDirection == Map.DIR_DOWN) return Map.DIR_RIGHT;
                else if (_curDirection == Map.DIR_LEFT) return Map.DIR_DOWN;
                else if (_curDirection == Map.DIR_UP) return Map.DIR_LEFT;

            }

            return 0;
        }

        /// <summary>
        /// The opposite side to getCurveUpTile: DIR_RIGHT moves to Y + 1, DIR_DOWN to X - 1, and so
        /// on.
        /// </summary>
        protected Utils.IntPoint getCurveDownTile(Utils.IntPoint tile)
        {
            int newX = tile.X;
            int newY = tile.Y;

            if (_curDirection == Map.DIR_RIGHT) newY = tile.Y + 1;
            else if (_curDirection == Map.DIR_DOWN) newX = tile.X - 1;
            else if (_curDirection == Map.DIR_LEFT) newY = tile.Y - 1;
            else if (_curDirection == Map.DIR_UP) newX = tile.X + 1;

            Utils.IntPoint forwardTile = new Utils.IntPoint(newX, newY);

            return forwardTile;
        }

        /// <summary>
        /// Same table as getCurveUpRotation with the _movingLeft branches swapped, so moving left
        /// on DIR_RIGHT gives 270 here and 90 there.
        /// </summary>
        protected float getCurveDownRotation()
        {
            if (_movingLeft)
            {
                if (_curDirection == Map.DIR_RIGHT) return 270f;
                else if (_curDirection == Map.DIR_DOWN) return 0f;
                else if (_curDirection == Map.DIR_LEFT) return 90f;
                else if (_curDirection == Map.DIR_UP) return 180f;
            }
            else
            {
                if (_curDirection == Map.DIR_RIGHT) return 90f;
                else if (_curDirection == Map.DIR_DOWN) return 180f;
                else if (_curDirection == Map.DIR_LEFT) return 270f;
                else if (_curDirection == Map.DIR_UP) return 0f;

            }

            return 0;
        }

        /// <summary>
        /// Also getCurveUpDirection with the branches swapped: not moving left on DIR_RIGHT gives
        /// DIR_DOWN here, as moving left does there.
        /// </summary>
        protected int getCurveDownDirection()
        {
            if (_movingLeft)
            {
                if (_curDirection == Map.DIR_RIGHT) return Map.DIR_UP;
                else if (_curDirection == Map.DIR_DOWN) return Map.DIR_RIGHT;
                else if (_curDirection == Map.DIR_LEFT) return Map.DIR_DOWN;
                else if (_curDirection == Map.DIR_UP) return Map.DIR_LEFT;
            }
            else
            {
                if (_curDirection == Map.DIR_RIGHT) return Map.DIR_DOWN;
                else if (_curDirection == Map.DIR_DOWN) return Map.DIR_LEFT;
                else if (_curDirection == Map.DIR_LEFT) return Map.DIR_UP;
                else if (_curDirection == Map.DIR_UP) return Map.DIR_RIGHT;

            }

            return 0;
        }

        /// <summary>
        /// Records the particle's offset from this entity's top-left corner at the moment of
        /// attaching, so it can follow later moves.
        /// </summary>
        public void AttachParticle(Particles.CollisionParticle collisionParticle)
        {
            collisionParticle._attachOffset.X = collisionParticle.X - X;
            collisionParticle._attachOffset.Y = collisionParticle.Y - Y;
            _attachedParticles.Add(collisionParticle);
        }

        /// <summary>
        /// Reapplies the stored offsets. Rotation and flipping are not applied, so particles keep
        /// the same screen offset when the sprite turns.
        /// </summary>
        public override void UpdateAttachedParticlePositions()
        {
            foreach(Particles.CollisionParticle collisionParticle in _attachedParticles)
            {
                collisionParticle.X = X + collisionParticle._attachOffset.X;
                collisionParticle.Y = Y + collisionParticle._attachOffset.Y;
            }
        }

        /// <summary>
        /// Works out the entity's offset and angle relative to this sprite and adds it to the
        /// carried list. A client connected to a remote server returns at once, leaving the
        /// attachment to the server.
        /// </summary>
        public void AttachDynamicEntity(DynamicEntity dynamicEntity)
        {
            if (Network.NetworkUtils.IsConnectedToRemoteServer)
            {
                return;
            }

            if(dynamicEntity is Entities.Items.HeldItems.Throwables.Throwable)
            {
                (dynamicEntity as Entities.Items.HeldItems.Throwables.Throwable)._isColliding = true;
                (dynamicEntity as Entities.Items.HeldItems.Throwables.Throwable)._isAttached = true;
            }
            else if(dynamicEntity is Entities.Items.Weapons.Guns.Projectiles.Arrow)
            {
                (dynamicEntity as Entities.Items.Weapons.Guns.Projectiles.Arrow)._isColliding = true;
                (dynamicEntity as Entities.Items.Weapons.Guns.Projectiles.Arrow)._isAttached = true;
            }

            // Sprite centre, the pivot for both this offset and the later reconstruction.
            Vector2 me = new Vector2(X + Width * 0.5f, Y + Height * 0.5f);
            // Undoing this sprite's rotation gives the position as if the sprite were unrotated;
            // UpdateAttachedDynamicEntities rotates forward by the same angle to get it back.
            Vector2 local = Utils.GeomUtils.rotatePoint(new Vector2(dynamicEntity.X, dynamicEntity.Y), me, -(float)Utils.GeomUtils.DegreeToRadian(_rotationDeg));
            Vector2 diff;

            if (IsFlipped)
            {
                // When flipped, the X offset is mirrored so the stored offset always describes the
                // unflipped sprite.
                diff = new Vector2(me.X - local.X, local.Y - me.Y);
            }
            else
            {
                diff = new Vector2(local.X - me.X, local.Y - me.Y);
            }


            dynamicEntity._diffPos = diff; 

            if (IsFlipped)
            {
                // The mirrored angle is stored so that the flipped formula in
                // UpdateAttachedDynamicEntities turns it back into the rotation the entity had
                // here.
                dynamicEntity._diffAngle = (float)Math.PI / 2 - Utils.GeomUtils.diffAngleDeg(dynamicEntity._rotation, (float)Math.PI / 2 - (float)Utils.GeomUtils.DegreeToRadian(_rotationDeg));
            }
            else
            {
                dynamicEntity._diffAngle = Utils.GeomUtils.diffAngleDeg(dynamicEntity._rotation, (float)Utils.GeomUtils.DegreeToRadian(_rotationDeg));
            }
            // No check for duplicates; attaching the same entity twice adds it twice.
            _attachedDynamicEntities.Add(dynamicEntity);

            //Attach the marker to the dynamic entity too
            dynamicEntity._attachedToDynamicEntity = this;

            if (!Network.NetworkUtils.IsConnectedToRemoteServer && dynamicEntity is Entities.Items.InventoryItem)
            {
                // Sends the computed offset and angle, matching the parameters of
                // AttachItemFromServer.
                Network.SteamNetworkServer.SendItemAttachedToSpriteEntity(dynamicEntity as Entities.Items.InventoryItem, this, dynamicEntity._diffPos, dynamicEntity._diffAngle);
            }
        }

        /// <summary>
        /// Attaches using an offset and angle that were already worked out, with no geometry. It
        /// also clears the throwable or arrow flight flags so the item stops behaving as in flight.
        /// </summary>
        public void AttachItemFromServer(Entities.Items.InventoryItem item, Vector2 diffPos, float diffRot, bool flipped)
        {
            item._attachedToDynamicEntity = this;
            item._diffPos = diffPos;
            item._diffAngle = diffRot;

            if (item is Entities.Items.HeldItems.Throwables.Throwable)
            {
                (item as Entities.Items.HeldItems.Throwables.Throwable)._shot = false;
                (item as Entities.Items.HeldItems.Throwables.Throwable)._thrown = false;
                (item as Entities.Items.HeldItems.Throwables.Throwable)._itsSpinnin = false;
                (item as Entities.Items.HeldItems.Throwables.Throwable)._isColliding = true;
                (item as Entities.Items.HeldItems.Throwables.Throwable)._isAttached = true;
            }
            else if (item is Entities.Items.Weapons.Guns.Projectiles.Arrow)
            {
                (item as Entities.Items.Weapons.Guns.Projectiles.Arrow)._shot = false;
                (item as Entities.Items.Weapons.Guns.Projectiles.Arrow)._isColliding = true;
                (item as Entities.Items.Weapons.Guns.Projectiles.Arrow)._isAttached = true;
            }

            // Flips the item itself, not this entity.
            item.IsFlipped = flipped;


            _attachedDynamicEntities.Add(item);
        }

        /// <summary>
        /// Rebuilds each carried entity's world position and rotation from its stored offset. Call
        /// it after this entity moves or rotates so carried things follow.
        /// </summary>
        public override void UpdateAttachedDynamicEntities()
        {
            Vector2 me = new Vector2(X + (Width * 0.5f), Y + (Height * 0.5f));

            float meRot = (float)Utils.GeomUtils.DegreeToRadian(_rotationDeg);

            foreach (DynamicEntity dynamicEntity in _attachedDynamicEntities)
            {
                Vector2 attachedPos;

                if (IsFlipped)
                {
                    // Mirrors the stored X offset back when flipped. Example, unrotated and
                    // unflipped: centre (100,50) and offset (10,-5) give (110,45); flipped gives
                    // (90,45).
                    attachedPos = new Vector2(me.X - dynamicEntity._diffPos.X, me.Y + dynamicEntity._diffPos.Y);
                }
                else
                {
                    attachedPos = new Vector2(me.X + dynamicEntity._diffPos.X, me.Y + dynamicEntity._diffPos.Y);
                }

                Vector2 newPosition;

                if (IsFlipped)
                {
                    newPosition = Utils.GeomUtils.rotatePoint(attachedPos, me, meRot);
                }
                else
                {
                    newPosition = Utils.GeomUtils.rotatePoint(attachedPos, me, meRot);
                }

                dynamicEntity.X = newPosition.X;
                dynamicEntity.Y = newPosition.Y;

                if (IsFlipped)
                {
                    // Mirrors the angle about the vertical, the inverse of the flipped angle
                    // stored in AttachDynamicEntity.
                    dynamicEntity._rotation = (float)Math.PI - (-meRot + dynamicEntity._diffAngle); //mirror rotation
                    dynamicEntity._displayRot = dynamicEntity._rotation;
                }
                else
                {
                    dynamicEntity._rotation = meRot + dynamicEntity._diffAngle;
                    dynamicEntity._displayRot = dynamicEntity._rotation;
                }
            }
        }

        /// <summary>
        /// Hit test against opaque pixels of the current frame, after undoing rotation and
        /// flipping. Dying entities never collide.
        /// </summary>
        public override bool IsPointColliding(int checkX, int checkY)
        {
            if (Dying) return false;

            //First consider the rotation
            float radians = (float)Utils.GeomUtils.DegreeToRadian(_rotationDeg);

            Vector2 halfAnimation = new Vector2(Width / 2, Height / 2);
            Vector2 center = new Vector2(halfAnimation.X + X, halfAnimation.Y + Y);

            Vector2 checkPos = new Vector2(checkX, checkY);

            //Rotate the check pos point
            Vector2 rotatedPoint = Utils.GeomUtils.rotatePoint(checkPos, center, -radians);

            // Offset of the point from the centre in the sprite's unrotated frame.
            Vector2 checkRotatedPos = new Vector2(rotatedPoint.X - center.X, rotatedPoint.Y - center.Y);

            // Moves the origin to the sprite's top-left. Example: X=100, Y=200, 32x32, no
            // rotation, checking (110,205) gives centre (116,216), offset (-6,-11) and position
            // (10,5).
            Vector2 posInAnimation = new Vector2(checkRotatedPos.X + (Width / 2), checkRotatedPos.Y + (Height / 2));

            // The dictionary indexer throws if the current name is missing or null, and this
            // lookup comes before the bounds check, so even points outside the sprite hit it.
            CompiledSpriteAnimation strippedSpriteAnimation = _compiledSpriteAnimations[_curCompiledSpriteAnimationName];

            Rectangle frameRect = strippedSpriteAnimation.GetCurrentFrameBounds();

            //Pos not in the animation
            if (posInAnimation.X < 0 || posInAnimation.X > Width || posInAnimation.Y < 0 || posInAnimation.Y > Height)
            {
                return false;
            }

            if (IsFlipped)
            {
                // Mirrors X to read the texture the way a flipped sprite is drawn.
                posInAnimation.X = (Width - posInAnimation.X);
            }

            // Adds the frame's origin in the sheet; continuing the example with a frame at (64,0),
            // the texel checked is (74,5).
            int textureX = (int)posInAnimation.X + frameRect.X;
            int textureY = (int)posInAnimation.Y + frameRect.Y;

            if (!Utils.TextureUtils.IsPixelOnTextureTransparent(strippedSpriteAnimation.Texture, textureX, textureY))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
