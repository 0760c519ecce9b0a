/*
 * Runs a respawn station in the world: it opens when a player comes near, lets a nearby player be
 * scanned on right-click, and plays a respawn sequence for each queued player. SetState starts the
 * rig's animations and sets the _open, _animating and _doorsClosed flags, while keyframe triggers
 * from those animations set the printing, door and glow flags that Draw reads to clip the skeleton
 * and muscle sprites and lay door pieces over them. StartRespawn queues, teleports and hides a
 * player; only the head of _respawningPlayers is drawn, shown again and finished, after which the
 * station returns to open and Update starts the next queued respawn. State changes driven by
 * proximity and by finished animations run only when not connected to a remote server, and
 * RespawnerUUID is carried through XML attributes and network serialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Dialogue;
using SignsOfLife.Entities;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Rigged static prefab with five animations (default, opening, open, respawn, scan), plus
    /// extra sprites that Draw places at bone positions.
    /// </summary>
    internal class SP_Respawner : RiggedStaticPrefab
    {
        /// <summary>
        /// Every texture region is looked up once here, so Draw only reads the cached TextureBounds
        /// fields.
        /// </summary>
        public SP_Respawner() : base("Respawner", SP_Respawner._tileData, StaticPrefabType.RESPAWNER)
        {
            AnimationPlayer.AddAnimation("default", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/Respawner/respawner_default"));
            AnimationPlayer.AddAnimation("opening", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/Respawner/respawner_open"));
            AnimationPlayer.AddAnimation("open", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/Respawner/respawner_opened"));
            AnimationPlayer.AddAnimation("respawn", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/Respawner/respawner_respawn"));
            AnimationPlayer.AddAnimation("scan", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/Respawner/respawner_scan"));
            // Starts in the closed default pose, matching State set below.
            AnimationPlayer.StartAnimation("default", false);
            // Added to X and Y for the rig and for every bone-placed sprite in Draw and Update, so
            // bone positions are relative to (X + 48, Y + 150).
            _animationOffset.X = 48f;
            _animationOffset.Y = 150f;
            _cutOutBounds = true;
            State = "default";
            TextureDictionary textureDictionary = ContentHandler.getTextureDictionary(SP_Respawner._textureDictionaryPath);
            _texture = textureDictionary.Texture;
            _scannerTextureBounds = textureDictionary.TextureCollection[SP_Respawner._scannerTextureName];
            _topTextureBounds = textureDictionary.TextureCollection[SP_Respawner._topTextureName];
            _skeletonTextureBounds = textureDictionary.TextureCollection[SP_Respawner._skeletonTextureName];
            _muscleTextureBounds = textureDictionary.TextureCollection[SP_Respawner._muslceTextureName];
            _glowTextureBounds = textureDictionary.TextureCollection[SP_Respawner._glowTextureName];
            _doorCenterLeftBounds = textureDictionary.TextureCollection[SP_Respawner._doorCenterLeftTextureName];
            _doorCenterRightBounds = textureDictionary.TextureCollection[SP_Respawner._doorCenterRightTextureName];
            _doorMidLeftBounds = textureDictionary.TextureCollection[SP_Respawner._doorMidLeftTextureName];
            _doorMidRightBounds = textureDictionary.TextureCollection[SP_Respawner._doorMidRightTextureName];
            _doorLeftBounds = textureDictionary.TextureCollection[SP_Respawner._doorLeftTextureName];
            _doorRightBounds = textureDictionary.TextureCollection[SP_Respawner._doorRightTextureName];
            _bottomBounds = textureDictionary.TextureCollection[SP_Respawner._bottomTextureName];
            _density = 128;
            // Two particle IDs are reserved once per instance, so Update can retrigger the
            // persistent scan and respawn effects each frame under the same IDs.
            _pIDScan = ParticleHandler.GetNextParticleID();
            _pIDRespawn = ParticleHandler.GetNextParticleID();
            HasCursorOverride = true;
            // A fresh UUID for each new instance; ReadXMLAttributes and
            // NetworkDeserializeProperties overwrite it with a saved or received value.
            RespawnerUUID = StringUtils.GetNewUUID();
            Description = "This is a device that will re-create your body, atom by atom, when you are killed.";
            CodexCategory = "Human Technology";
        }

        public override CursorType GetCursorOverrideAtPoint(Vector2 globalPoint)
        {
            // The cheap bounds test runs first, and && skips the precise test when the point is
            // outside the simple bounds.
            if (IsWithinSimpleBounds(globalPoint, 0) && IsAtPointPreciseSlow(globalPoint))
            {
                return CursorType.USE;
            }
            return CursorType.NULL;
        }

        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            // Immediate sort mode sends each Draw call as it is made, so changing ScissorRectangle
            // between calls clips exactly the sprites drawn while it is set.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, StaticPrefab._scissorRasterizerState, null, transformMatrix);
            // Saved before HandleScissorRect narrows the scissor, so the rig can be clipped and
            // the previous rectangle put back afterwards.
            Rectangle scissorRectangle = spriteBatch.GraphicsDevice.ScissorRectangle;
            if (this._cutOutBounds)
            {
                HandleScissorRect(spriteBatch);
            }
            this._animationPlayer.Draw(ref spriteBatch, Color.White, new Vector2((int)Position.X + _animationOffset.X, (int)(Position.Y + _animationOffset.Y)));
            if (this._cutOutBounds)
            {
                spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle;
            }
            // Only the head of the respawn queue is drawn here, and only while it is visible in
            // the respawn or scan state, so it appears above the rig but below the sprites drawn
            // next.
            if (_respawningPlayers.Count > 0)
            {
                PlayerEntity playerEntity = _respawningPlayers[0];
                if (!playerEntity._hidden && (State == "respawn" || State == "scan"))
                {
                    // The batch is ended around DrawInWorld and then begun again with the same
                    // settings, because the player is drawn with the same SpriteBatch.
                    spriteBatch.End();
                    playerEntity.DrawInWorld(spriteBatch);
                    // Makes the player's next ordinary world draw skip, so the player is not drawn
                    // a second time that frame.
                    playerEntity._skipNextDraw = true;
                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, StaticPrefab._scissorRasterizerState, null, transformMatrix);
                }
            }
            // The three print passes are exclusive: skeleton printing wins over muscle printing,
            // which wins over doors closing. The keyframe handler clears the earlier flags when it
            // sets a later one.
            if (_printingSkeleton)
            {
                int boneTransformIndex = _animationPlayer.GetBoneTransformIndex(_scannerBoneName);
                BoneTransformation boneTransformation = _animationPlayer.BoneTransformations[boneTransformIndex];
                // These constants set the clip window: 11 is the left inset from X, 24 the top
                // inset from Y and 76 the width.
                int num = 11;
                int num2 = 24;
                int num3 = 76;
                int y = (int)_scannerTextureBounds.Origin.Y;
                // The height ends at the arm's drawn Y, because the origin term cancels. For
                // example, with origin Y 10 and arm bone Y -100, the top is Y + 34 and the height
                // is 150 - 100 - 10 - 24 = 16, so the bottom is Y + 50. As the arm moves down,
                // more of the skeleton shows.
                int num4 = (int)(Y + _animationOffset.Y + boneTransformation.Position.Y - y) - (int)(Y + num2);
                Rectangle rectangle = new Rectangle((int)(X + num), (int)(Y + num2 + y), num3, num4);
                // ScissorRectangle is in render-target pixels and ignores the SpriteBatch
                // transform matrix, so the world rectangle is converted first.
                rectangle = TransformGlobalRectToScreenRect(rectangle);
                // When the arm is above the window top the height is zero or negative, and the
                // skeleton is skipped rather than set as an invalid scissor.
                if (rectangle.Width > 0 && rectangle.Height > 0)
                {
                    Rectangle scissorRectangle2 = spriteBatch.GraphicsDevice.ScissorRectangle;
                    spriteBatch.GraphicsDevice.ScissorRectangle = rectangle;
                    // Centres the skeleton horizontally and sits its bottom 14 units above the
                    // prefab's bottom; the muscle and doors-closing passes use the same rule.
                    Vector2 position = new Vector2((int)(X + Width / 2 - _skeletonTextureBounds.Location.Width / 2), (int)(Y + Height - _skeletonTextureBounds.Location.Height - 14f));
                    spriteBatch.Draw(_texture, position, new Rectangle?(_skeletonTextureBounds.Location), Color.White);
                    spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle2;
                }
                boneTransformIndex = _animationPlayer.GetBoneTransformIndex(_topBoneName);
                BoneTransformation boneTransformation2 = _animationPlayer.BoneTransformations[boneTransformIndex];
                // The arm and top are drawn after the clipped skeleton, so they cover its revealed
                // edge.
                Vector2 position2 = new Vector2((int)(X + _animationOffset.X + boneTransformation.Position.X), (int)(Y + _animationOffset.Y + boneTransformation.Position.Y));
                spriteBatch.Draw(_texture, position2, new Rectangle?(_scannerTextureBounds.Location), Color.White, 0f, _scannerTextureBounds.Origin, 1f, SpriteEffects.None, 0f);
                Vector2 position3 = new Vector2((int)(X + _animationOffset.X + boneTransformation2.Position.X), (int)(Y + _animationOffset.Y + boneTransformation2.Position.Y));
                spriteBatch.Draw(_texture, position3, new Rectangle?(_topTextureBounds.Location), Color.White, 0f, _topTextureBounds.Origin, 1f, SpriteEffects.None, 0f);
            }
            else if (_printingMuscle)
            {
                // During muscle printing the skeleton is drawn whole, and only the muscle layer on
                // top of it is clipped.
                Vector2 position4 = new Vector2((int)(X + Width / 2 - _skeletonTextureBounds.Location.Width / 2), (int)(Y + Height - _skeletonTextureBounds.Location.Height - 14f));
                spriteBatch.Draw(_texture, position4, new Rectangle?(_skeletonTextureBounds.Location), Color.White);
                int boneTransformIndex2 = _animationPlayer.GetBoneTransformIndex(_scannerBoneName);
                BoneTransformation boneTransformation3 = _animationPlayer.BoneTransformations[boneTransformIndex2];
                int num5 = 11;
                int num6 = 24;
                int num7 = 76;
                int num8 = 122;
                int num9 = (int)(Y + _animationOffset.Y + boneTransformation3.Position.Y);
                // The muscle window runs from the arm's Y down to Y + 146 (24 + 122). For example,
                // with the arm at Y + 100 the height is 46, and as the arm rises more muscle shows
                // from the bottom up.
                int num10 = (int)(Y + num6 + num8) - num9;
                Rectangle rectangle2 = new Rectangle((int)(X + num5), num9, num7, num10);
                rectangle2 = TransformGlobalRectToScreenRect(rectangle2);
                Vector2 drawPosition;
                if (rectangle2.Width > 0 && rectangle2.Height > 0)
                {
                    scissorRectangle = spriteBatch.GraphicsDevice.ScissorRectangle;
                    spriteBatch.GraphicsDevice.ScissorRectangle = rectangle2;
                    drawPosition = new Vector2((int)(X + Width / 2 - _muscleTextureBounds.Location.Width / 2), (int)(Y + Height - _muscleTextureBounds.Location.Height - 14f));
                    spriteBatch.Draw(_texture, drawPosition, new Rectangle?(_muscleTextureBounds.Location), Color.White);
                    spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle;
                }
                boneTransformIndex2 = _animationPlayer.GetBoneTransformIndex(_topBoneName);
                BoneTransformation boneTransformation4 = _animationPlayer.BoneTransformations[boneTransformIndex2];
                drawPosition = new Vector2((int)(X + _animationOffset.X + boneTransformation3.Position.X), (int)(Y + _animationOffset.Y + boneTransformation3.Position.Y));
                spriteBatch.Draw(_texture, drawPosition, new Rectangle?(_scannerTextureBounds.Location), Color.White, 0f, _scannerTextureBounds.Origin, 1f, SpriteEffects.None, 0f);
                drawPosition = new Vector2((int)(X + _animationOffset.X + boneTransformation4.Position.X), (int)(Y + _animationOffset.Y + boneTransformation4.Position.Y));
                spriteBatch.Draw(_texture, drawPosition, new Rectangle?(_topTextureBounds.Location), Color.White, 0f, _topTextureBounds.Origin, 1f, SpriteEffects.None, 0f);
            }
            else if (_doorsClosing)
            {
                // Both bodies are drawn whole but clipped, below, to the gap between the centre
                // doors.
                Vector2 position6 = new Vector2((int)(X + Width / 2 - _skeletonTextureBounds.Location.Width / 2), (int)(Y + Height - _skeletonTextureBounds.Location.Height - 14f));
                Vector2 position7 = new Vector2((int)(X + Width / 2 - _muscleTextureBounds.Location.Width / 2), (int)(Y + Height - _muscleTextureBounds.Location.Height - 14f));
                int boneTransformIndex = _animationPlayer.GetBoneTransformIndex(_doorCenterLeftBoneName);
                BoneTransformation boneTransformation = _animationPlayer.BoneTransformations[boneTransformIndex];
                boneTransformIndex = _animationPlayer.GetBoneTransformIndex(_doorCenterRightBoneName);
                BoneTransformation boneTransformation2 = _animationPlayer.BoneTransformations[boneTransformIndex];
                int num11 = 24;
                int num12 = (int)(Y + num11);
                int num13 = 122;
                // The left edge of the gap is the inner side of the centre-left door: its bone X
                // plus half its width.
                int num14 = (int)(X + _animationOffset.X + boneTransformation.Position.X + _doorCenterLeftBounds.Location.Width / 2);
                // This width goes negative once the inner edges cross, so, as in the other two
                // passes, the size is checked before being set as the scissor rectangle.
                int width = (int)(X + _animationOffset.X + boneTransformation2.Position.X - _doorCenterRightBounds.Location.Width / 2) - num14;
                Rectangle rectangle3 = new Rectangle(num14, num12, width, num13);
                rectangle3 = TransformGlobalRectToScreenRect(rectangle3);
                if (rectangle3.Width > 0 && rectangle3.Height > 0)
                {
                    Rectangle scissorRectangle2 = spriteBatch.GraphicsDevice.ScissorRectangle;
                    spriteBatch.GraphicsDevice.ScissorRectangle = rectangle3;
                    spriteBatch.Draw(_texture, position6, new Rectangle?(_skeletonTextureBounds.Location), Color.White);
                    spriteBatch.Draw(_texture, position7, new Rectangle?(_muscleTextureBounds.Location), Color.White);
                    spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle2;
                }
            }
            // Closes the main batch before the optional scan and closed-door passes, each of which
            // begins its own.
            spriteBatch.End();
            // During a scan the arm and top are drawn again in a later batch, so they appear over
            // the player drawn earlier.
            if (this._animationPlayer.CurrentAnimation == "scan")
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, StaticPrefab._scissorRasterizerState, null, transformMatrix);
                scissorRectangle = spriteBatch.GraphicsDevice.ScissorRectangle;
                if (this._cutOutBounds)
                {
                    HandleScissorRect(spriteBatch);
                }
                int boneTransformIndex2 = _animationPlayer.GetBoneTransformIndex(_scannerBoneName);
                BoneTransformation boneTransformation5 = _animationPlayer.BoneTransformations[boneTransformIndex2];
                boneTransformIndex2 = _animationPlayer.GetBoneTransformIndex(_topBoneName);
                BoneTransformation boneTransformation6 = _animationPlayer.BoneTransformations[boneTransformIndex2];
                Vector2 position8 = new Vector2((int)(X + _animationOffset.X + boneTransformation5.Position.X), (int)(Y + _animationOffset.Y + boneTransformation5.Position.Y));
                spriteBatch.Draw(_texture, position8, new Rectangle?(_scannerTextureBounds.Location), Color.White, 0f, _scannerTextureBounds.Origin, 1f, SpriteEffects.None, 0f);
                Vector2 position9 = new Vector2((int)(X + _animationOffset.X + boneTransformation6.Position.X), (int)(Y + _animationOffset.Y + boneTransformation6.Position.Y));
                spriteBatch.Draw(_texture, position9, new Rectangle?(_topTextureBounds.Location), Color.White, 0f, _topTextureBounds.Origin, 1f, SpriteEffects.None, 0f);
                if (this._cutOutBounds)
                {
                    spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle;
                }
                spriteBatch.End();
            }
            // With the doors shut, every door piece, the top and the base are drawn over the
            // printed body and the hidden-then-shown player.
            if (this._doorsClosed)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, StaticPrefab._scissorRasterizerState, null, transformMatrix);
                scissorRectangle = spriteBatch.GraphicsDevice.ScissorRectangle;
                if (this._cutOutBounds)
                {
                    HandleScissorRect(spriteBatch);
                }
                int boneTransformIndex3 = _animationPlayer.GetBoneTransformIndex(_doorCenterLeftBoneName);
                BoneTransformation boneTransformation7 = _animationPlayer.BoneTransformations[boneTransformIndex3];
                boneTransformIndex3 = _animationPlayer.GetBoneTransformIndex(_doorCenterRightBoneName);
                BoneTransformation boneTransformation8 = _animationPlayer.BoneTransformations[boneTransformIndex3];
                boneTransformIndex3 = _animationPlayer.GetBoneTransformIndex(_doorMidLeftBoneName);
                BoneTransformation boneTransformation9 = _animationPlayer.BoneTransformations[boneTransformIndex3];
                boneTransformIndex3 = _animationPlayer.GetBoneTransformIndex(_doorMidRightBoneName);
                BoneTransformation boneTransformation10 = _animationPlayer.BoneTransformations[boneTransformIndex3];
                boneTransformIndex3 = _animationPlayer.GetBoneTransformIndex(_doorLeftBoneName);
                BoneTransformation boneTransformation11 = _animationPlayer.BoneTransformations[boneTransformIndex3];
                boneTransformIndex3 = _animationPlayer.GetBoneTransformIndex(_doorRightBoneName);
                BoneTransformation boneTransformation12 = _animationPlayer.BoneTransformations[boneTransformIndex3];
                boneTransformIndex3 = _animationPlayer.GetBoneTransformIndex(_topBoneName);
                BoneTransformation boneTransformation13 = _animationPlayer.BoneTransformations[boneTransformIndex3];
                boneTransformIndex3 = _animationPlayer.GetBoneTransformIndex(_bottomBoneName);
                BoneTransformation boneTransformation14 = _animationPlayer.BoneTransformations[boneTransformIndex3];
                // Each piece is placed at its bone's position plus the animation offset and drawn
                // about its own origin.
                Vector2 position10 = new Vector2((int)(X + _animationOffset.X + boneTransformation7.Position.X), (int)(Y + _animationOffset.Y + boneTransformation7.Position.Y));
                spriteBatch.Draw(_texture, position10, new Rectangle?(_doorCenterLeftBounds.Location), Color.White, 0f, _doorCenterLeftBounds.Origin, 1f, SpriteEffects.None, 0f);
                Vector2 position11 = new Vector2((int)(X + _animationOffset.X + boneTransformation8.Position.X), (int)(Y + _animationOffset.Y + boneTransformation8.Position.Y));
                spriteBatch.Draw(_texture, position11, new Rectangle?(_doorCenterRightBounds.Location), Color.White, 0f, _doorCenterRightBounds.Origin, 1f, SpriteEffects.None, 0f);
                Vector2 position12 = new Vector2((int)(X + _animationOffset.X + boneTransformation9.Position.X), (int)(Y + _animationOffset.Y + boneTransformation9.Position.Y));
                spriteBatch.Draw(_texture, position12, new Rectangle?(_doorMidLeftBounds.Location), Color.White, 0f, _doorMidLeftBounds.Origin, 1f, SpriteEffects.None, 0f);
                Vector2 position13 = new Vector2((int)(X + _animationOffset.X + boneTransformation10.Position.X), (int)(Y + _animationOffset.Y + boneTransformation10.Position.Y));
                spriteBatch.Draw(_texture, position13, new Rectangle?(_doorMidRightBounds.Location), Color.White, 0f, _doorMidRightBounds.Origin, 1f, SpriteEffects.None, 0f);
                Vector2 position14 = new Vector2((int)(X + _animationOffset.X + boneTransformation11.Position.X), (int)(Y + _animationOffset.Y + boneTransformation11.Position.Y));
                spriteBatch.Draw(_texture, position14, new Rectangle?(_doorLeftBounds.Location), Color.White, 0f, _doorLeftBounds.Origin, 1f, SpriteEffects.None, 0f);
                Vector2 position15 = new Vector2((int)(X + _animationOffset.X + boneTransformation12.Position.X), (int)(Y + _animationOffset.Y + boneTransformation12.Position.Y));
                spriteBatch.Draw(_texture, position15, new Rectangle?(_doorRightBounds.Location), Color.White, 0f, _doorRightBounds.Origin, 1f, SpriteEffects.None, 0f);
                Vector2 position16 = new Vector2((int)(X + _animationOffset.X + boneTransformation13.Position.X), (int)(Y + _animationOffset.Y + boneTransformation13.Position.Y));
                spriteBatch.Draw(_texture, position16, new Rectangle?(_topTextureBounds.Location), Color.White, 0f, _topTextureBounds.Origin, 1f, SpriteEffects.None, 0f);
                Vector2 position17 = new Vector2((int)(X + _animationOffset.X + boneTransformation14.Position.X), (int)(Y + _animationOffset.Y + boneTransformation14.Position.Y));
                spriteBatch.Draw(_texture, position17, new Rectangle?(_bottomBounds.Location), Color.White, 0f, _bottomBounds.Origin, 1f, SpriteEffects.None, 0f);
                if (this._cutOutBounds)
                {
                    // The scissor is restored before the glow, so the glow is not cut by
                    // HandleScissorRect.
                    spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle;
                }
                if (this._doGlowAnimation)
                {
                    // The glow is centred horizontally and sits 5 units above the vertical centre;
                    // its alpha comes from HandleGlowAnimation.
                    spriteBatch.Draw(_texture, new Vector2(X + Width / 2 - _glowTextureBounds.Location.Width / 2, Y + Height / 2 - _glowTextureBounds.Location.Height / 2 - 5f), new Rectangle?(_glowTextureBounds.Location), Color.White * this._glowAlpha);
                }
                spriteBatch.End();
            }
        }

        /// <summary>
        /// An empty override, so this prefab draws nothing in the over layer.
        /// </summary>
        public override void DrawOver(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The arm bone is read once and serves as the emitter position for whichever particle
            // effect runs below.
            int boneTransformIndex = _animationPlayer.GetBoneTransformIndex(_scannerBoneName);
            BoneTransformation boneTransformation = _animationPlayer.BoneTransformations[boneTransformIndex];
            // The scan effect takes precedence, so the print effect only runs when the current
            // animation is not scan.
            if (_animationPlayer.CurrentAnimation == "scan")
            {
                ParticleHandler.TriggerManagedPersistent(_pIDScan, "ParticleEffects/respawner_scan", new Vector2(X + _animationOffset.X + boneTransformation.Position.X, Y + _animationOffset.Y + boneTransformation.Position.Y), ParticleDepth.OVER_LIGHTING, 0f, null, null, null);
            }
            else if (_printEffectActive)
            {
                ParticleHandler.TriggerManagedPersistent(_pIDRespawn, "ParticleEffects/respawner_respawn", new Vector2(X + _animationOffset.X + boneTransformation.Position.X, Y + _animationOffset.Y + boneTransformation.Position.Y), ParticleDepth.OVER_LIGHTING, 0f, null, null, null);
            }
            // The glow advances on every peer, before the remote-client return below.
            this.HandleGlowAnimation(gameTime);
            // A client connected to a remote server stops here, so it never changes state by
            // proximity or queue.
            if (NetworkUtils.IsConnectedToRemoteServer)
            {
                return;
            }
            float num2 = X + Width / 2;
            float num3 = Y + Height / 2;
            // Once the open animation has settled and a player is queued, the next respawn starts.
            // SetState changes State to "respawn", so neither branch below runs this frame.
            if ((_animationPlayer.CurrentAnimation == "open") && !_animationPlayer.Transitioning && (_respawningPlayers.Count > 0))
            {
                SetState("respawn", true);
            }
            if (State == "default")
            {
                bool flag = false;
                // Any single player within _range of the centre is enough to open the doors.
                foreach (PlayerEntity playerEntity2 in Map.Players)
                {
                    if (GeomUtils.isWithin(playerEntity2.CurGlobalCenter.X, playerEntity2.CurGlobalCenter.Y, num2, num3, _range))
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag)
                {
                    SetState("opening", true);
                    return;
                }
            }
            else if (State == "open" && _open && !_animating)
            {
                bool flag2 = false;
                foreach (PlayerEntity playerEntity3 in Map.Players)
                {
                    if (GeomUtils.isWithin(playerEntity3.CurGlobalCenter.X, playerEntity3.CurGlobalCenter.Y, num2, num3, _range))
                    {
                        flag2 = true;
                        break;
                    }
                }
                if (!flag2)
                {
                    SetState("default", true);
                }
            }
        }

        /// <summary>
        /// The glow fades from 0 to 1, holds, then fades back to 0 and stays there until the
        /// respawn's animationComplete keyframe turns it off.
        /// </summary>
        private void HandleGlowAnimation(GameTime gameTime)
        {
            if (!_doGlowAnimation)
            {
                return;
            }
            if (this._glowDelay > 0f)
            {
                // _glowDelay counts down in milliseconds and blocks any change to the alpha until
                // it reaches zero.
                this._glowDelay -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                return;
            }
            if (this._glowIncreasing)
            {
                if (this._glowAlpha < 1f)
                {
                    // The alpha rises 5 per second. At 16.67 ms per frame that is about 0.083 per
                    // frame, so it reaches 1 in about 12 frames (0.2 s).
                    this._glowAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 5f;
                }
                if (this._glowAlpha >= 1f)
                {
                    this._glowAlpha = 1f;
                    this._glowIncreasing = false;
                    this._glowDecreasing = true;
                    // Holds at full brightness for 500 ms before fading out.
                    this._glowDelay = 500f;
                    return;
                }
            }
            else if (this._glowDecreasing)
            {
                if (this._glowAlpha > 0f)
                {
                    this._glowAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 5f;
                }
                if (this._glowAlpha <= 0f)
                {
                    // Both direction flags end false, so the glow stays dark until the sequence
                    // sets _glowIncreasing again.
                    this._glowAlpha = 0f;
                    this._glowIncreasing = false;
                    this._glowDecreasing = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Draws only the rig at the given screen position with the given tint, without the scissor
        /// or any overlay pass.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);
            this._animationPlayer.Draw(ref spriteBatch, color, new Vector2(screenX + _animationOffset.X, screenY + _animationOffset.Y));
            spriteBatch.End();
        }

        /// <summary>
        /// Sets State first, then starts the matching animation and flags, then hands the state to
        /// the base implementation with the networkUpdate flag.
        /// </summary>
        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            State = state;
            switch (state)
            {
                // Only default clears _open, and only open sets it; Update relies on this to close
                // the station.
                case "default":
                    _doorsClosed = false;
                    _animationPlayer.TransitionToAnimation("default", 0.5f);
                    _animating = false;
                    _open = false;
                    break;
                case "opening":
                    _doorsClosed = false;
                    _animationPlayer.TransitionToAnimation("opening", 0.25f);
                    _animating = true;
                    break;
                case "open":
                    _doorsClosed = false;
                    _animationPlayer.TransitionToAnimation("open", 0.25f);
                    _animating = false;
                    _open = true;
                    break;
                case "scan":
                    _doorsClosed = false;
                    _animationPlayer.TransitionToAnimation("scan", 0.25f);
                    _animating = true;
                    break;
                // Respawn leaves _doorsClosed, _animating and _open as they were; its keyframes
                // drive the flags instead.
                case "respawn":
                    _animationPlayer.TransitionToAnimation("respawn", 0.25f);
                    break;
            }
            base.SetState(state, networkUpdate, alternateID);
        }

        /// <summary>
        /// Keyframes from the respawn animation drive the print, door and glow flags in the order
        /// the animation fires them; a second block then handles animationComplete for opening,
        /// scan and respawn.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            // Captured in the first switch so the second block can still reach the player after it
            // has been removed from the queue.
            PlayerEntity completedRespawnPlayer = null;
            if (this._animationPlayer.CurrentAnimation == "respawn")
            {
                string triggerString = e.TriggerString;
                switch (triggerString)
                {
                    case "beginPrintSkeleton":
                        // The print particle effect starts together with skeleton printing and
                        // stops at doorCloseStart.
                        _printingSkeleton = true;
                        _printEffectActive = true;
                        break;
                    case "beginPrintMuscle":
                        _printingSkeleton = false;
                        _printingMuscle = true;
                        break;
                    case "doorCloseStart":
                        _printEffectActive = false;
                        _printingSkeleton = false;
                        _printingMuscle = false;
                        _doorsClosing = true;
                        break;
                    case "doorsClosed":
                        _printingSkeleton = false;
                        _printingMuscle = false;
                        _doorsClosing = false;
                        _doGlowAnimation = true;
                        // The glow starts with no delay, rising at once.
                        _glowDelay = 0f;
                        _glowIncreasing = true;
                        _doorsClosed = true;
                        if (_respawningPlayers.Count > 0)
                        {
                            PlayerEntity playerEntity = _respawningPlayers[0];
                            // The respawned player becomes visible only once the doors hide the
                            // print; the host also sends this to peers.
                            playerEntity._hidden = false;
                            if (!NetworkUtils.IsConnectedToRemoteServer)
                            {
                                SteamNetworkServer.SendPlayerHiddenToPeers(playerEntity, false);
                            }
                        }
                        break;
                    case "doorsOpening":
                        if (_respawningPlayers.Count > 0)
                        {
                            PlayerEntity playerEntity2 = _respawningPlayers[0];
                            // The RESPAWN status effect is added as the doors open, with the
                            // arguments shown.
                            playerEntity2.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.RESPAWN, playerEntity2, 6000f, 1f, true, false));
                        }
                        break;
                    case "animationComplete":
                        _doGlowAnimation = false;
                        _glowIncreasing = false;
                        _doorsClosed = false;
                        if (_respawningPlayers.Count > 0)
                        {
                            PlayerEntity playerEntity3 = _respawningPlayers[0];
                            playerEntity3.SpawnedInSpawner();
                            completedRespawnPlayer = playerEntity3;
                            // Removes the head of the queue, so index 0 becomes the next player
                            // waiting; Update starts that player once the station is open again.
                            _respawningPlayers.RemoveAt(0);
                            if (!NetworkUtils.IsConnectedToRemoteServer)
                            {
                                SteamNetworkServer.SendPlayerFinishedRespawnToPeers(playerEntity3);
                            }
                        }
                        break;
                }
            }
            if (e.TriggerString == "animationComplete")
            {
                if (this._animationPlayer.CurrentAnimation == "opening")
                {
                    if (!NetworkUtils.IsConnectedToRemoteServer)
                    {
                        SetState("open", true);
                    }
                }
                else if (this._animationPlayer.CurrentAnimation == "scan")
                {
                    if (!NetworkUtils.IsConnectedToRemoteServer)
                    {
                        SetState("open", true);
                    }
                    // Ends the scan on the player's side: clears their scanning flag, plays the
                    // step-down animation and forgets them.
                    if (_scanningPlayer != null)
                    {
                        _scanningPlayer._scanning = false;
                        _scanningPlayer._animationPlayer.TransitionToAnimation("respawnerStepDown", 0.25f);
                        _scanningPlayer = null;
                    }
                }
                else if (this._animationPlayer.CurrentAnimation == "respawn")
                {
                    if (completedRespawnPlayer != null)
                    {
                        PlayerEntity playerEntity4 = completedRespawnPlayer;
                        // The first-respawn dialogue plays only for the local player, only once
                        // (the RespawnInfo flag is set at once), and only if the AI entity can be
                        // interrupted.
                        if (playerEntity4 == SpaceGame._playerEntity && !playerEntity4.GetFlagValue("RespawnInfo") && SpaceGame._playerEntity.AIEntity.CanInterrupt())
                        {
                            SpaceGame._playerEntity.SetFlagValue("RespawnInfo", true);
                            DialogueBox dialogueBox = new DialogueBox(Config.GetDialogueData(DialogueTree.AGIS_FIRST_RESPAWN), "AGIS", null);
                            DialogueHandler.AddDialogue(dialogueBox);
                            dialogueBox.SetTargetEntity(playerEntity4);
                            SpaceGame._playerEntity.AIEntity.Say(dialogueBox);
                        }
                    }
                    if (!NetworkUtils.IsConnectedToRemoteServer)
                    {
                        SetState("open", true);
                    }
                }
                // Every animationComplete clears _animating, whichever animation it came from.
                this._animating = false;
            }
        }

        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            // No scan can start while any player is queued to respawn.
            if (_respawningPlayers.Count > 0)
            {
                return;
            }
            // The local player's centre must be less than 30 units from the station's centre
            // horizontally. For example, with the station centre at 148, a player centre between
            // 118 and 178 (exclusive) passes.
            if (State == "open" && !_animating && Math.Abs(SpaceGame._playerEntity.CurGlobalCenter.X - (X + Width / 2)) < 30.0)
            {
                StartScan(SpaceGame._playerEntity);
                // Scans locally at once, then sends the behaviour; remote peers call StartScan
                // through PlayerCausedBehavior, without the distance check.
                SteamNetworkClient.SendPlayerCausedStaticPrefabBehavior(SpaceGame._playerEntity, this, StaticPrefabBehavior.RESPAWNER_SCAN);
            }
        }

        private void StartScan(PlayerEntity playerEntity)
        {
            _scanningPlayer = playerEntity;
            // Holds the player's DisruptTime for the scan; StartRespawn uses 8000 instead.
            playerEntity.DisruptTime = 6000;
            SetState("scan", true);
            playerEntity._animationPlayer.TransitionToAnimation("respawnerStepUp", 0.25f);
            // Registers this player and respawner with the map's SetPlayerRespawnerScan.
            playerEntity._map.SetPlayerRespawnerScan(playerEntity, this);
        }

        /// <summary>
        /// Network entry point for a scan started on another peer.
        /// </summary>
        public override void PlayerCausedBehavior(PlayerEntity playerEntity, StaticPrefabBehavior behavior)
        {
            if (StaticPrefabBehavior.RESPAWNER_SCAN == behavior)
            {
                StartScan(playerEntity);
            }
        }

        public Vector2 GetRespawnPosition(PlayerEntity playerEntity)
        {
            // Centres the player horizontally and stands their feet on the prefab's bottom. For
            // example, with X = 100, Width = 96 and player width 32, the X is 100 + 48 - 16 = 132.
            return new Vector2(X + Width / 2 - playerEntity.Width / 2, Y + Height - playerEntity.Height);
        }

        /// <summary>
        /// Queues the player and starts the respawn; if another player is already queued, only
        /// index 0 is shown and finished, so this one waits its turn.
        /// </summary>
        public void StartRespawn(PlayerEntity playerEntity)
        {
            _respawningPlayers.Add(playerEntity);
            // Same placement as GetRespawnPosition.
            Vector2 location = new Vector2(X + Width / 2 - playerEntity.Width / 2, Y + Height - playerEntity.Height);
            // Vertical velocity and fall time are cleared so the player does not arrive carrying
            // the speed or fall time they had before the teleport.
            playerEntity.VelY = 0f;
            playerEntity._fallingTime = 0f;
            playerEntity.LastVelY = 0f;
            playerEntity._lastVelocity.Y = 0f;
            playerEntity._map.Teleport(playerEntity, location);
            playerEntity.StartAnimation("respawnerStepUp");
            // Kept hidden until the doorsClosed keyframe shows the player again.
            playerEntity._hidden = true;
            playerEntity.DisruptTime = 8000;
            // Faces the player left, with the head level.
            playerEntity.IsFlipped = true;
            playerEntity.Direction = -1;
            playerEntity.HeadRotation = 0f;
            playerEntity.DestHeadRotation = 0f;
            playerEntity.Intangible = true;
            SetState("respawn", true);
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            // The base attributes are written first; RespawnerUUID is added as one more attribute.
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteStartAttribute("RespawnerUUID");
            xmlWriter.WriteString(RespawnerUUID.ToString());
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            // The attribute is optional; when it is absent the UUID from the constructor is kept.
            // Guid.Parse throws on a malformed value.
            if (itemXMLData.Attribute("RespawnerUUID") != null)
            {
                RespawnerUUID = Guid.Parse(itemXMLData.Attribute("RespawnerUUID").Value);
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            // Writes the 16 bytes of the GUID after the base fields; NetworkDeserializeProperties
            // reads them back in the same order.
            outmsg.Write(RespawnerUUID.ToByteArray());
        }

        public override void NetworkDeserializeProperties(BinaryReader binReader)
        {
            base.NetworkDeserializeProperties(binReader);
            // Reads exactly 16 bytes, the size of a GUID's byte array.
            this.RespawnerUUID = new Guid(binReader.ReadBytes(16));
        }

        private Texture2D _texture;

        private TextureBounds _scannerTextureBounds;

        private TextureBounds _topTextureBounds;

        private TextureBounds _skeletonTextureBounds;

        private TextureBounds _muscleTextureBounds;

        private TextureBounds _glowTextureBounds;

        private TextureBounds _doorCenterLeftBounds;

        private TextureBounds _doorCenterRightBounds;

        private TextureBounds _doorMidLeftBounds;

        private TextureBounds _doorMidRightBounds;

        private TextureBounds _doorLeftBounds;

        private TextureBounds _doorRightBounds;

        private TextureBounds _bottomBounds;

        /// <summary>
        /// Set and cleared only by respawn keyframes; Draw reads them to choose which print pass
        /// runs.
        /// </summary>
        private bool _printingSkeleton;

        private bool _printingMuscle;

        private bool _doorsClosing;

        /// <summary>
        /// Turns the glow on at doorsClosed and off at animationComplete; HandleGlowAnimation does
        /// nothing while it is false.
        /// </summary>
        private bool _doGlowAnimation;

        /// <summary>
        /// Milliseconds left before the alpha may change again.
        /// </summary>
        private float _glowDelay;

        private bool _glowIncreasing;

        private bool _glowDecreasing;

        /// <summary>
        /// Kept between 0 and 1 and multiplied into the glow colour.
        /// </summary>
        private float _glowAlpha;

        /// <summary>
        /// Makes Draw lay the door pieces, top and base over everything; set by doorsClosed and
        /// cleared by animationComplete and by most states.
        /// </summary>
        private bool _doorsClosed;

        private int _pIDScan;

        private int _pIDRespawn;

        /// <summary>
        /// Respawn queue: index 0 is the player being printed, drawn and finished; the others wait.
        /// </summary>
        private List<PlayerEntity> _respawningPlayers = new List<PlayerEntity>();

        /// <summary>
        /// The player whose scan is running; cleared when the scan animation completes.
        /// </summary>
        private PlayerEntity _scanningPlayer;

        /// <summary>
        /// Distance from the station's centre that counts as a player being near, for both opening
        /// and closing.
        /// </summary>
        private float _range = 300f;

        /// <summary>
        /// True only after the open state is set and until default; one of Update's conditions for
        /// closing.
        /// </summary>
        private bool _open;

        /// <summary>
        /// True while opening or scanning; cleared by default, open, or any animationComplete
        /// keyframe.
        /// </summary>
        private bool _animating;

        /// <summary>
        /// Makes Update emit the respawn particles; on from beginPrintSkeleton until
        /// doorCloseStart.
        /// </summary>
        private bool _printEffectActive;

        /// <summary>
        /// Identifies this respawner in saved data and in network messages.
        /// </summary>
        public Guid RespawnerUUID;

        private static string _textureDictionaryPath = "Animations/Prefabs/StaticPrefabs/Respawner/respawnerDict";

        private static string _scannerTextureName = "respawner_arm";

        private static string _scannerBoneName = "respawner_arm";

        private static string _topTextureName = "respawner_top";

        private static string _topBoneName = "respawner_top";

        private static string _doorCenterLeftBoneName = "respawner_door_centerleft";

        private static string _doorCenterRightBoneName = "respawner_door_centerright";

        private static string _doorMidLeftBoneName = "respawner_door_midleft";

        private static string _doorMidRightBoneName = "respawner_door_midright";

        private static string _doorLeftBoneName = "respawner_door_left";

        private static string _doorRightBoneName = "respawner_door_right";

        private static string _bottomBoneName = "respawner_base";

        private static string _skeletonTextureName = "human_skeleton";

        private static string _muslceTextureName = "human_musculature";

        private static string _glowTextureName = "respawner_glow";

        private static string _doorCenterLeftTextureName = "respawner_door_centerleft";

        private static string _doorCenterRightTextureName = "respawner_door_centerright";

        private static string _doorMidLeftTextureName = "respawner_door_midleft";

        private static string _doorMidRightTextureName = "respawner_door_midright";

        private static string _doorLeftTextureName = "respawner_door_left";

        private static string _doorRightTextureName = "respawner_door_right";

        private static string _bottomTextureName = "respawner_base";

        /// <summary>
        /// A 5 by 3 array passed to the base constructor as the tile data.
        /// </summary>
        private static int[,] _tileData = new int[5, 3];
    }
}
