/*
 * Draws the player's rigged skeleton in the world and builds the texture names its skin uses.
 * DrawInWorld decides whether a quick-slot item, the main held item or the bare body draws the
 * figure. It then layers the back-equipment effect, the wrist laser and an additive per-bone glow
 * overlay on top. DrawPlayer draws body parts back to front inside a batch that mirrors X when the
 * player is not flipped, moves to the display position and applies the camera. The shader path
 * redraws the player centred in an off-screen render target, then composites that target to the
 * screen with the current effect. SetSkinColor and the Compile*Texturename methods fill per-part
 * texture-name fields from gender, skin color and the nude flag.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectMercury;
using ProjectMercury.Emitters;
using SignsOfLife;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items;
using System;
using System.Text;

namespace SignsOfLife.Entities
{
    internal partial class PlayerEntity : RiggedEntity, IDisposable
    {
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // An entity that is not relevant on the network draws nothing here: no body, equipment
            // effect, laser or glow.
            if (!IsRelevantNetworked)
            {
                return;
            }
            // The body batches mirror X when the player is not flipped, and a mirror reverses the
            // visible turn of a rotation. Negating the angle in that case keeps the head tilt
            // looking the same either way. For example, 0.3 becomes -0.3 when unflipped.
            var headRotation = HeadRotation;
            if (!(IsFlipped))
            {
                headRotation *= -1;
            }
            // In the bed and med-bay animations the head keeps the rotation from its keyframes
            // instead of the aim-driven one.
            if (((_animationPlayer.CurrentAnimation != "getInBed") && (_animationPlayer.CurrentAnimation != "getOutBed")) && (_animationPlayer.CurrentAnimation != "inBed") && (_animationPlayer.CurrentAnimation != "getInMedBay"))
            {
                // This overwrites the current frame's head bone transform before any body part is
                // drawn. Every draw below that reads this player's bone transforms therefore sees
                // the new angle.
                _animationPlayer.BoneTransformations[_animationPlayer.GetBoneTransformIndex(_headBoneName)].Rotation = headRotation;
            }
            // Despite its name, this is the world draw position (display position plus animation
            // offset), not a scale. Held items receive it as their placement.
            var scaleVector = new Vector2(DisplayX + this._animationOffsetX, DisplayY + this._animationOffsetY);
            // This records whether the quick-slot item has already drawn the figure, so the held
            // item or bare body is not drawn a second time.
            var drawnWollByQuickSlot = false;
            if (_quickSlotHeldItem != null)
            {
                // An overriding quick-slot item always draws the figure. A non-overriding one
                // draws it only when no main item is held; otherwise the main item wins below.
                if (_quickSlotHeldItem.QuickSlotOverrides)
                {
                    _quickSlotHeldItem.DrawHolding(spriteBatch, Vector2.Zero, scaleVector, IsFlipped, _quickSlotHeldItem.GetHoldAnimationPlayer(), this, _manCompiledTexture);
                    drawnWollByQuickSlot = true;
                }
                else
                {
                    if (_heldItem == null)
                    {
                        _quickSlotHeldItem.DrawHolding(spriteBatch, Vector2.Zero, scaleVector, IsFlipped, _quickSlotHeldItem.GetHoldAnimationPlayer(), this, _manCompiledTexture);
                        drawnWollByQuickSlot = true;
                    }
                }
            }
            // The tendrils get their own camera-space batch, drawn before the body so the body
            // sprites land on top of them.
            if (_stomachBurst)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, SpaceGame.GetCamera().get_transformation());
                _tendrilAnimator.Draw(spriteBatch);
                spriteBatch.End();
            }
            // Only one of quick-slot item, held item or bare body draws the figure in a frame.
            if (!drawnWollByQuickSlot)
            {
                if (_heldItem != null)
                {
                    _heldItem.DrawHolding(spriteBatch, Vector2.Zero, scaleVector, IsFlipped, _heldItem.GetHoldAnimationPlayer(), this, _manCompiledTexture);
                }
                else
                {
                    // Vector2.Zero as the screen offset means placement comes only from the
                    // display position and animation offsets. Both arms are drawn when no item is
                    // held.
                    DrawPlayer(spriteBatch, Vector2.Zero, true, true);
                }
            }
            // The back-equipment effect is drawn after the figure, so it appears over the body.
            if (Equipment.Back != null)
                Equipment.Back.DrawEffect(spriteBatch, Vector2.Zero, this);
            DrawWristLaser(spriteBatch);
            // The overlay is drawn only while the percentage is positive. The percentage
            // multiplies Color.White, so 0.5 gives every glow sprite half strength.
            if (_xenolithDeathOverlayPercent > 0)
            {
                // This uses the same mirror, translate and camera matrix as DrawPlayer, but with
                // additive blending so the glow brightens the pixels already drawn. The batch
                // stays open for all the DrawGlowBone calls and closes after the last one.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(Vector2.One.X * (!IsFlipped ? -1 : 1), Vector2.One.Y, 1) * Matrix.CreateTranslation(scaleVector.X, scaleVector.Y, 0) * SpaceGame.GetCamera().get_transformation());
                // With Immediate sorting, later sprites draw over earlier ones, so the order runs
                // from back limbs through torso and head to front limbs. Back and front limbs
                // share the same glow bounds.
                DrawGlowBone(spriteBatch, "man_upperarm_back", _glowUpperArmBounds);
                DrawGlowBone(spriteBatch, "man_forearm_back", _glowForearmBounds);
                DrawGlowBone(spriteBatch, "man_hand_back", _glowHandBounds);
                DrawGlowBone(spriteBatch, "man_thigh_back", _glowThighBounds);
                DrawGlowBone(spriteBatch, "man_lowerleg_back", _glowLowerLegBounds);
                DrawGlowBone(spriteBatch, "man_foot_back", _glowFootBounds);
                DrawGlowBone(spriteBatch, "man_stomach", _glowStomachBounds);
                DrawGlowBone(spriteBatch, "man_neck", _glowNeckBounds);
                DrawGlowBone(spriteBatch, "man_head", _glowHeadBounds);
                DrawGlowBone(spriteBatch, "man_ribcage", _glowRibcageBounds);
                DrawGlowBone(spriteBatch, "man_pelvis", _glowPelvisBounds);
                DrawGlowBone(spriteBatch, "man_thigh_front", _glowThighBounds);
                DrawGlowBone(spriteBatch, "man_lowerleg_front", _glowLowerLegBounds);
                DrawGlowBone(spriteBatch, "man_foot_front", _glowFootBounds);
                DrawGlowBone(spriteBatch, "man_upperarm_front", _glowUpperArmBounds);
                DrawGlowBone(spriteBatch, "man_forearm_front", _glowForearmBounds);
                DrawGlowBone(spriteBatch, "man_hand_front", _glowHandBounds);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// This opens and ends its own camera-space batch, so it must be called while spriteBatch
        /// is not inside Begin. It draws the laser sprite at _laserGlobalCenter, rotated about the
        /// centre of _lastLaserBounds by _curLaserRot; all three are read as they stand.
        /// </summary>
        public void DrawWristLaser(SpriteBatch spriteBatch)
        {
            if (HasMEGTool)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, SpaceGame.GetCamera().get_transformation());
                spriteBatch.Draw(_itemTexture, _laserGlobalCenter, _lastLaserBounds, Color.White, _curLaserRot, new Vector2(_lastLaserBounds.Width / 2, _lastLaserBounds.Height / 2), 1, SpriteEffects.None, 0);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// GetBoneTransformIndex returns -1 for a bone the current animation lacks, and then
        /// nothing is drawn. The position is the bone's transform position with no flip and unit
        /// scale. Placement in the world comes from the caller's batch matrix.
        /// </summary>
        private void DrawGlowBone(SpriteBatch spriteBatch, string boneName, TextureBounds boneGlowBounds)
        {
            var boneGlobalPosSource = GetGlobalBonePosition(boneName, Vector2.Zero);
            var indexX = _animationPlayer.GetBoneTransformIndex(boneName);
            if (indexX > -1)
            {
                var data = _animationPlayer.BoneTransformations[indexX];
                var flipEffects = SpriteEffects.None;
                spriteBatch.Draw(_manCompiledTexture, data.Position, boneGlowBounds.Location, Color.White * _xenolithDeathOverlayPercent, data.Rotation, boneGlowBounds.Origin, Vector2.One, flipEffects, 0.0f);
            }
        }

        /// <summary>
        /// This works only when a shader effect is active. The render target is created on first
        /// use, and again after it has been disposed, at _renderTargetWidth by _renderTargetHeight.
        /// </summary>
        public void DrawShaderPlayerToRenderTarget(SpriteBatch spriteBatch)
        {
            if (_curEffect != null)
            {
                if (_myRenderTarget == null || _myRenderTarget.IsDisposed)
                {
                    _myRenderTarget = new RenderTarget2D(SpaceGame.GetGraphicsDevice(), _renderTargetWidth, _renderTargetHeight);
                }
                // The device is left pointing at this render target afterwards. The caller must
                // set the target back before anything is drawn to the screen.
                SpaceGame.GetGraphicsDevice().SetRenderTarget(_myRenderTarget);
                SpaceGame.GetGraphicsDevice().Clear(Color.Transparent);
                // The real position is saved, and the player is centred in the target for the
                // duration of DrawInWorld. For example, a 200-wide target and a 40-wide player
                // give X = 100 - 20 = 80.
                var tempPos = new Vector2(X, Y);
                X = (_renderTargetWidth / 2) - Width / 2;
                Y = (_renderTargetHeight / 2) - Height / 2;
                // DisplayPos is copied from the temporary position because DrawInWorld places
                // everything from the display position.
                DisplayPos = Pos;
                DrawInWorld(spriteBatch);
                // Only Pos is restored. DisplayPos keeps the centred value until something else
                // updates it.
                Pos = tempPos;
            }
        }

        /// <summary>
        /// This relies on DrawShaderPlayerToRenderTarget having already filled _myRenderTarget
        /// while the same effect was set.
        /// </summary>
        public void DrawRenderTargetToScreen(SpriteBatch spriteBatch)
        {
            if (_curEffect != null)
            {
                // fullPos is the player's centre. rtargPos puts the target's centre on it. For
                // example, X = 500, Width = 40 and a 200-wide target give 500 - 100 + 20 = 420, so
                // the target's centre falls at 520, the player's centre.
                var fullPos = new Vector2(X + Width / 2, Y + Height / 2);
                var rtargPos = new Vector2(X - _myRenderTarget.Width / 2 + Width / 2, Y - _myRenderTarget.Height / 2 + Height / 2);

                // For optical camo, the player's centre is turned into a posOffset shader
                // parameter. With a 1280-wide screen, a 200-wide target and a centre at 640,
                // scalingStuff is 0 and newScalingStuff is 0.5. That makes posOffset 1080 / 1280 ×
                // 0.5 = 0.421875 on that axis. The target must differ in size from the screen,
                // because their difference is a divisor.
                if (_curEffect == Graphics.OpticalCamoFX)
                {
                    var screenBounds = new Vector2(SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT);
                    var texBounds = new Vector2(_myRenderTarget.Width, _myRenderTarget.Height);
                    var scalingStuff = (screenBounds / 2 - fullPos) * texBounds / (screenBounds - texBounds);
                    var newScalingStuff = (fullPos - scalingStuff) / screenBounds ;
                    var posOffset = (screenBounds - texBounds) / screenBounds * newScalingStuff;
                    Graphics.OpticalCamoFX.Parameters["posOffset"].SetValue(posOffset);
                }
                // Unlike the other batches here, this one passes no transformation matrix, so
                // rtargPos is used as given.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, _curEffect);
                spriteBatch.Draw(_myRenderTarget, rtargPos, _myRenderTarget.Bounds, Color.White);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Convenience overload that always opens and ends its own batch.
        /// </summary>
        public void DrawPlayer(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition, bool drawBackArm, bool drawFrontArm)
        {
            DrawPlayer(spriteBatch, screenGameFieldPosition, drawBackArm, drawFrontArm, true);
        }

        /// <summary>
        /// When newSpriteBatch is false, the caller owns an already-open batch. Its matrix, blend
        /// state and effect then apply, and this method neither begins nor ends it.
        /// </summary>
        public void DrawPlayer(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition, bool drawBackArm, bool drawFrontArm, bool newSpriteBatch)
        {
            // With no current animation there is no keyframe to read, so nothing is drawn.
            if (string.IsNullOrEmpty(_animationPlayer.CurrentAnimation))
            {
                return;
            }

            // screenGameFieldPosition is subtracted from the display position. Passing
            // Vector2.Zero leaves pure world coordinates for the camera matrix.
            var pos = new Vector2(DisplayX - screenGameFieldPosition.X + this._animationOffsetX, DisplayY - screenGameFieldPosition.Y + this._animationOffsetY);
            var animation = _animationPlayer.Animations[_animationPlayer.CurrentAnimation];
            // The tendril batch must be begun and ended before the body batch opens, because a
            // SpriteBatch cannot be inside two Begin calls at once. For the same reason, when
            // newSpriteBatch is false and the stomach has burst, spriteBatch must not already be
            // begun.
            if (_stomachBurst)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, SpaceGame.GetCamera().get_transformation());
                _tendrilAnimator.Draw(spriteBatch);
                spriteBatch.End();
            }
            if (newSpriteBatch)
            {
                // The ColorShader's blend and desaturation parameters are reset each time before
                // the body batch starts with that shader.
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
                Graphics.ColorShader.Parameters["desaturation"].SetValue(0.0f);
                // Immediate sorting applies the shader state as set at each draw. The X scale is
                // -1 when the player is not flipped, so the rig is mirrored around its own origin
                // before translation.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, Graphics.ColorShader, Matrix.CreateScale(Vector2.One.X * (!IsFlipped ? -1 : 1), Vector2.One.Y, 1) * Matrix.CreateTranslation(pos.X, pos.Y, 0) * SpaceGame.GetCamera().get_transformation());
            }

            // The backpack base is drawn before the back arm so the arm overlaps it. It is drawn
            // only in the backpack animations when not transitioning, or when transitioning into
            // backpack or backpackExit, and only if the bone exists.
            if (_animationPlayer.CurrentAnimation == "backpack" || _animationPlayer.CurrentAnimation == "backpackEnter" || _animationPlayer.CurrentAnimation == "backpackExit")
            {
                if (!_animationPlayer.Transitioning || _animationPlayer.TransitionAnimation == "backpack" || _animationPlayer.TransitionAnimation == "backpackExit")
                {
                    if (_animationPlayer.GetBoneTransformIndex("man_idleBackpackBase") > -1)
                    {
                        DrawDefaultBone(spriteBatch, _animationPlayer, animation, "man_idleBackpackBase");
                    }
                }
            }
            // Both back arm and back hand can be left out, for callers that draw the arms
            // themselves.
            if (drawBackArm)
            {
                DrawBackArm(spriteBatch, _animationPlayer, animation);
                DrawBackHand(spriteBatch, _animationPlayer, animation);
            }
            // Same conditions as the base, but the flap comes after the back arm so it covers it.
            if (_animationPlayer.CurrentAnimation == "backpack" || _animationPlayer.CurrentAnimation == "backpackEnter" || _animationPlayer.CurrentAnimation == "backpackExit")
            {
                if (!_animationPlayer.Transitioning || _animationPlayer.TransitionAnimation == "backpack" || _animationPlayer.TransitionAnimation == "backpackExit")
                {
                    if (_animationPlayer.GetBoneTransformIndex("man_idleBackpackFlap") > -1)
                    {
                        DrawDefaultBone(spriteBatch, _animationPlayer, animation, "man_idleBackpackFlap");
                    }
                }
            }
            // The remaining layers go back to front: back leg and foot, torso, back, belt, front
            // leg with pelvis, front foot, then head and front arm on top.
            DrawBackLeg(spriteBatch, _animationPlayer, animation);
            DrawBackFoot(spriteBatch, animation);

            DrawTorso(spriteBatch, _animationPlayer, animation);
            DrawBack(spriteBatch, animation);
            DrawBelt(spriteBatch, animation);
            DrawFrontLegAndPelvis(spriteBatch, _animationPlayer, animation);
            DrawFrontFoot(spriteBatch, animation);

            // The head is skipped entirely when _missingHead is set.
            if (!_missingHead)
            {
                DrawHead(spriteBatch, animation);
            }
            if (drawFrontArm)
            {
                DrawFrontArm(spriteBatch, _animationPlayer, animation, false);
                DrawFrontHand(spriteBatch, _animationPlayer, animation);
            }
            // End is called only for a batch this method began, so a caller's batch stays open.
            if (newSpriteBatch)
            {
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Same layering as DrawPlayer, but this opens no batch and draws no tendrils or backpack
        /// bones. The caller must supply an open batch whose matrix places the rig.
        /// </summary>
        public void DrawPlayerAt(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition, bool drawBackArm, bool drawFrontArm)
        {
            if (string.IsNullOrEmpty(_animationPlayer.CurrentAnimation))
            {
                return;
            }
            var animation = _animationPlayer.Animations[_animationPlayer.CurrentAnimation];
            if (drawBackArm)
            {
                DrawBackArm(spriteBatch, _animationPlayer, animation);
                DrawBackHand(spriteBatch, _animationPlayer, animation);
            }
            DrawBackLeg(spriteBatch, _animationPlayer, animation);
            DrawBackFoot(spriteBatch, animation);

            DrawTorso(spriteBatch, _animationPlayer, animation);
            DrawBack(spriteBatch, animation);
            DrawBelt(spriteBatch, animation);
            DrawFrontLegAndPelvis(spriteBatch, _animationPlayer, animation);
            DrawFrontFoot(spriteBatch, animation);

            if (!_missingHead)
            {
                DrawHead(spriteBatch, animation);
            }
            if (drawFrontArm)
            {
                DrawFrontArm(spriteBatch, _animationPlayer, animation, false);
                DrawFrontHand(spriteBatch, _animationPlayer, animation);
            }
        }

        /// <summary>
        /// The arm bones take their transforms from the held item's animation player, so the back
        /// arm follows the item's hold pose. The item's player must have a current animation.
        /// </summary>
        public void DrawEquippedBackArm(SpriteBatch spriteBatch, HeldItem heldItem)
        {
            var animationPlayer = heldItem.GetHoldAnimationPlayer();
            var animation = animationPlayer.Animations[animationPlayer.CurrentAnimation];
            DrawBackArm(spriteBatch, animationPlayer, animation);
            DrawBackHand(spriteBatch, animationPlayer, animation);
        }

        /// <summary>
        /// Mirrors DrawEquippedBackArm for the front arm and hand, passing true as DrawFrontArm's
        /// last argument where DrawPlayer passes false.
        /// </summary>
        public void DrawEquippedFrontArm(SpriteBatch spriteBatch, HeldItem heldItem)
        {
            var animationPlayer = heldItem.GetHoldAnimationPlayer();
            var animation = animationPlayer.Animations[animationPlayer.CurrentAnimation];
            DrawFrontArm(spriteBatch, animationPlayer, animation, true);
            DrawFrontHand(spriteBatch, animationPlayer, animation);
        }

        /// <summary>
        /// Two animation players are involved. Position, rotation, scale and flip flags come from
        /// the passed player and animation. The hidden flag and texture index come from this
        /// player's own _animationPlayer and current animation. The bone must exist in both, since
        /// an index of -1 cannot address the keyframe bones. Flips become negative scale, not
        /// SpriteEffects, so scale (1, 1) with a horizontal flip draws at (-1, 1). A hidden bone is
        /// skipped unless ignoreHidden is true. The source region comes from the player texture
        /// dictionary under the current skin name for the bone.
        /// </summary>
        public void DrawDefaultBone(SpriteBatch spriteBatch, AnimationPlayer animationPlayer, Animation animation, string boneName, bool ignoreHidden = false)
        {
            var indexX = animationPlayer.GetBoneTransformIndex(boneName);
            var setBoneFramesBR = animation.Keyframes[animationPlayer.CurrentKeyframeIndex].Bones[indexX];
            var flipEffectsBR = SpriteEffects.None;
            var scaleVectorBR = animationPlayer.BoneTransformations[indexX].Scale;
            if (setBoneFramesBR.TextureFlipHorizontal)
            {
                scaleVectorBR.X *= -1;
            }
            if (setBoneFramesBR.TextureFlipVertical)
            {
                scaleVectorBR.Y *= -1;
            }
            //draw default bone
            var currentAnimation = _animationPlayer.Animations[_animationPlayer.CurrentAnimation];
            var index = _animationPlayer.GetBoneTransformIndex(boneName);
            var setBoneFrames = currentAnimation.Keyframes[_animationPlayer.CurrentKeyframeIndex].Bones[index];
            if (!ignoreHidden && setBoneFrames.Hidden) { return; };
            var textureIndex = setBoneFrames.TextureIndex;
            var textureBounds = _playerTextureDictionary.TextureCollection[GetCurSkinTextureName(boneName)];

            spriteBatch.Draw(currentAnimation.Textures[textureIndex].Texture, animationPlayer.BoneTransformations[indexX].Position, textureBounds.Location, _drawColor, animationPlayer.BoneTransformations[indexX].Rotation, textureBounds.Origin, scaleVectorBR, flipEffectsBR, 0.0f);
        }

        /// <summary>
        /// Works like DrawDefaultBone, except the caller supplies the texture bounds and the hidden
        /// flag is not checked, so the bone is always drawn.
        /// </summary>
        public void DrawBone(SpriteBatch spriteBatch, AnimationPlayer animationPlayer, Animation animation, string boneName, TextureBounds textureBounds)
        {
            var indexX = animationPlayer.GetBoneTransformIndex(boneName);
            var setBoneFramesBR = animation.Keyframes[animationPlayer.CurrentKeyframeIndex].Bones[indexX];
            var flipEffectsBR = SpriteEffects.None;
            var scaleVectorBR = animationPlayer.BoneTransformations[indexX].Scale;
            if (setBoneFramesBR.TextureFlipHorizontal)
            {
                scaleVectorBR.X *= -1;
            }
            if (setBoneFramesBR.TextureFlipVertical)
            {
                scaleVectorBR.Y *= -1;
            }

            var currentAnimation = _animationPlayer.Animations[_animationPlayer.CurrentAnimation];
            var index = _animationPlayer.GetBoneTransformIndex(boneName);
            var textureIndex = currentAnimation.Keyframes[_animationPlayer.CurrentKeyframeIndex].Bones[index].TextureIndex;

            spriteBatch.Draw(currentAnimation.Textures[textureIndex].Texture, animationPlayer.BoneTransformations[indexX].Position, textureBounds.Location, _drawColor, animationPlayer.BoneTransformations[indexX].Rotation, textureBounds.Origin, scaleVectorBR, flipEffectsBR, 0.0f);
        }

        /// <summary>
        /// The male branch assigns a literal name per color. The female branch sets only the color
        /// component and composes every name from it, so TAN gives names such as female_foot_tan.
        /// The thigh name switches to the thighNude variant when DEFAULT_NUDE is set. A color that
        /// matches no case leaves the male names, or the female color component, as they were.
        /// </summary>
        public void SetSkinColor(SkinColor skinColor)
        {
            SkinColor = skinColor;
            if (_playerGender == PlayerGender.MALE)
            {
                switch (skinColor)
                {
                    case Entities.SkinColor.BROWN:
                        _curHeadTextureName_colorComponent = "brown";
                        _curFootTextureName = "male_foot_brown";
                        _curForearmTextureName = "male_forearm_brown";
                        _curHandTextureName = "male_hand_brown";
                        _curLowerlegTextureName = "male_lowerleg_brown";
                        if (DEFAULT_NUDE)
                            _curThighTextureName = "male_thighNude_brown";
                        else
                            _curThighTextureName = "male_thigh_brown";
                        _curTorsoTextureName = "male_torso_brown";
                        // The neck name is built from the color component just assigned, giving
                        // the same result as a literal name such as male_neck_brown.
                        _curNeckTextureName = "male_neck_" + _curHeadTextureName_colorComponent;
                        _curUpperarmTextureName = "male_upperarm_brown";
                        break;
                    case Entities.SkinColor.DARK:
                        _curHeadTextureName_colorComponent = "dark";
                        _curFootTextureName = "male_foot_dark";
                        _curForearmTextureName = "male_forearm_dark";
                        _curHandTextureName = "male_hand_dark";
                        _curLowerlegTextureName = "male_lowerleg_dark";
                        if (DEFAULT_NUDE)
                            _curThighTextureName = "male_thighNude_dark";
                        else
                            _curThighTextureName = "male_thigh_dark";
                        _curTorsoTextureName = "male_torso_dark";
                        _curNeckTextureName = "male_neck_" + _curHeadTextureName_colorComponent;
                        _curUpperarmTextureName = "male_upperarm_dark";
                        break;
                    case Entities.SkinColor.FAIR:
                        _curHeadTextureName_colorComponent = "fair";
                        _curFootTextureName = "male_foot_fair";
                        _curForearmTextureName = "male_forearm_fair";
                        _curHandTextureName = "male_hand_fair";
                        _curLowerlegTextureName = "male_lowerleg_fair";
                        if (DEFAULT_NUDE)
                            _curThighTextureName = "male_thighNude_fair";
                        else
                            _curThighTextureName = "male_thigh_fair";
                        _curTorsoTextureName = "male_torso_fair";
                        _curNeckTextureName = "male_neck_" + _curHeadTextureName_colorComponent;
                        _curUpperarmTextureName = "male_upperarm_fair";
                        break;
                    case Entities.SkinColor.OCHRE:
                        _curHeadTextureName_colorComponent = "ochre";
                        _curFootTextureName = "male_foot_ochre";
                        _curForearmTextureName = "male_forearm_ochre";
                        _curHandTextureName = "male_hand_ochre";
                        _curLowerlegTextureName = "male_lowerleg_ochre";
                        if (DEFAULT_NUDE)
                            _curThighTextureName = "male_thighNude_ochre";
                        else
                            _curThighTextureName = "male_thigh_ochre";
                        _curTorsoTextureName = "male_torso_ochre";
                        _curNeckTextureName = "male_neck_" + _curHeadTextureName_colorComponent;
                        _curUpperarmTextureName = "male_upperarm_ochre";
                        break;
                    case Entities.SkinColor.PALE:
                        _curHeadTextureName_colorComponent = "pale";
                        _curFootTextureName = "male_foot_pale";
                        _curForearmTextureName = "male_forearm_pale";
                        _curHandTextureName = "male_hand_pale";
                        _curLowerlegTextureName = "male_lowerleg_pale";
                        if (DEFAULT_NUDE)
                            _curThighTextureName = "male_thighNude_pale";
                        else
                            _curThighTextureName = "male_thigh_pale";
                        _curTorsoTextureName = "male_torso_pale";
                        _curNeckTextureName = "male_neck_" + _curHeadTextureName_colorComponent;
                        _curUpperarmTextureName = "male_upperarm_pale";
                        break;
                    case Entities.SkinColor.PINK:
                        _curHeadTextureName_colorComponent = "pink";
                        _curFootTextureName = "male_foot_pink";
                        _curForearmTextureName = "male_forearm_pink";
                        _curHandTextureName = "male_hand_pink";
                        _curLowerlegTextureName = "male_lowerleg_pink";
                        if (DEFAULT_NUDE)
                            _curThighTextureName = "male_thighNude_pink";
                        else
                            _curThighTextureName = "male_thigh_pink";
                        _curTorsoTextureName = "male_torso_pink";
                        _curNeckTextureName = "male_neck_" + _curHeadTextureName_colorComponent;
                        _curUpperarmTextureName = "male_upperarm_pink";
                        break;
                    case Entities.SkinColor.TAN:
                        _curHeadTextureName_colorComponent = "tan";
                        _curFootTextureName = "male_foot_tan";
                        _curForearmTextureName = "male_forearm_tan";
                        _curHandTextureName = "male_hand_tan";
                        _curLowerlegTextureName = "male_lowerleg_tan";
                        if (DEFAULT_NUDE)
                            _curThighTextureName = "male_thighNude_tan";
                        else
                            _curThighTextureName = "male_thigh_tan";
                        _curTorsoTextureName = "male_torso_tan";
                        _curNeckTextureName = "male_neck_" + _curHeadTextureName_colorComponent;
                        _curUpperarmTextureName = "male_upperarm_tan";
                        break;
                    case Entities.SkinColor.YELLOW:
                        _curHeadTextureName_colorComponent = "yellow";
                        _curFootTextureName = "male_foot_yellow";
                        _curForearmTextureName = "male_forearm_yellow";
                        _curHandTextureName = "male_hand_yellow";
                        _curLowerlegTextureName = "male_lowerleg_yellow";
                        if (DEFAULT_NUDE)
                            _curThighTextureName = "male_thighNude_yellow";
                        else
                            _curThighTextureName = "male_thigh_yellow";
                        _curTorsoTextureName = "male_torso_yellow";
                        _curNeckTextureName = "male_neck_" + _curHeadTextureName_colorComponent;
                        _curUpperarmTextureName = "male_upperarm_yellow";
                        break;
                }
            }
            else
            {
                switch (skinColor)
                {
                    case SkinColor.BROWN:
                        _curHeadTextureName_colorComponent = "brown";
                        break;
                    case SkinColor.DARK:
                        _curHeadTextureName_colorComponent = "dark";
                        break;
                    case SkinColor.FAIR:
                        _curHeadTextureName_colorComponent = "fair";
                        break;
                    case SkinColor.OCHRE:
                        _curHeadTextureName_colorComponent = "ochre";
                        break;
                    case SkinColor.PALE:
                        _curHeadTextureName_colorComponent = "pale";
                        break;
                    case SkinColor.PINK:
                        _curHeadTextureName_colorComponent = "pink";
                        break;
                    case SkinColor.TAN:
                        _curHeadTextureName_colorComponent = "tan";
                        break;
                    case SkinColor.YELLOW:
                        _curHeadTextureName_colorComponent = "yellow";
                        break;
                }
                _curFootTextureName = "female_foot_" + _curHeadTextureName_colorComponent;
                _curForearmTextureName = "female_forearm_" + _curHeadTextureName_colorComponent;
                _curHandTextureName = "female_hand_" + _curHeadTextureName_colorComponent;
                _curLowerlegTextureName = "female_lowerleg_" + _curHeadTextureName_colorComponent;
                if (DEFAULT_NUDE)
                    _curThighTextureName = "female_thighNude_" + _curHeadTextureName_colorComponent;
                else
                    _curThighTextureName = "female_thigh_" + _curHeadTextureName_colorComponent;
                _curTorsoTextureName = "female_torso_" + _curHeadTextureName_colorComponent;
                _curNeckTextureName = "female_neck_" + _curHeadTextureName_colorComponent;
                _curUpperarmTextureName = "female_upperarm_" + _curHeadTextureName_colorComponent;
            }

            // These compile steps read _curHeadTextureName_colorComponent, so they must run after
            // the switch has set it.
            CompilePelvisTexturename();
            CompileRibcageTexturename();
            CompileStomachTexturename();
            CompileHeadTextureName();
        }

        /// <summary>
        /// The name is built as gender prefix, then an optional parasite stage, then the skin color
        /// component. Growth above 0.8 selects stageFour only while _jiggleDelayMS is at or below
        /// zero; otherwise the 0.6 test catches it. For example, growth 0.9 with a positive delay
        /// on a pink male gives male_stomach_stageThree_pink. Growth of 0.2 or less, including
        /// values just above zero, adds no stage, as in female_stomach_tan.
        /// </summary>
        public void  CompileStomachTexturename()
        {
            var stomachTexName = new StringBuilder();
            if (_playerGender == PlayerGender.MALE)
            {
                stomachTexName.Append("male_stomach_");
            }
            else
            {
                stomachTexName.Append("female_stomach_");
            }
            if (this.LivingEntityStatusEffects._parasiteGrowthLevel > 0)
            {
                if (this.LivingEntityStatusEffects._parasiteGrowthLevel > 0.8 && _jiggleDelayMS <= 0)
                {
                    stomachTexName.Append("stageFour_");
                }
                else if (this.LivingEntityStatusEffects._parasiteGrowthLevel > 0.6)
                {
                    stomachTexName.Append("stageThree_");
                }
                else if (this.LivingEntityStatusEffects._parasiteGrowthLevel > 0.4)
                {
                    stomachTexName.Append("stageTwo_");
                }
                else if (this.LivingEntityStatusEffects._parasiteGrowthLevel > 0.2)
                {
                    stomachTexName.Append("stageOne_");
                }
            }
            stomachTexName.Append(_curHeadTextureName_colorComponent);
            _curStomachTextureName = stomachTexName.ToString();
        }

        /// <summary>
        /// Male ribcages have no nude variant. A female with DEFAULT_NUDE set gets a name such as
        /// female_ribcageNude_dark.
        /// </summary>
        public void CompileRibcageTexturename()
        {
            var ribcageTexName = new StringBuilder();
            if (_playerGender == PlayerGender.MALE)
            {
                ribcageTexName.Append("male_ribcage_");
            }
            else
            {
                if (DEFAULT_NUDE)
                {
                    ribcageTexName.Append("female_ribcageNude_");
                }
                else
                    ribcageTexName.Append("female_ribcage_");
            }
            ribcageTexName.Append(_curHeadTextureName_colorComponent);
            _curRibcageTextureName = ribcageTexName.ToString();
        }
    }
}
