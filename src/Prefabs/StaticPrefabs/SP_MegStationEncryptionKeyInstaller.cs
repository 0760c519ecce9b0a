/*
 * Runs a one-time station that installs the encryption key on the local player. Right-clicking
 * while the key flag is unset and the state is idle sends the player to the station; Reached
 * mounts the player, and 300 ms later Update starts the "upgrade" animation and opens a 3000 ms
 * cover window. During that window DrawOver redraws the tool, arm and top in a later pass than
 * Draw. Keyframe triggers from the animation either set the key flag and hide the tool
 * ("install"), or start a flash that fades overlay textures and a light in and out and fires one
 * particle effect ("fxTrigger").
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Entities;
using SignsOfLife.Particles;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_MegStationEncryptionKeyInstaller : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[4,3];
        private static string _textureDictionaryPath = "Animations/Prefabs/StaticPrefabs/MegStation/megStationDict";
        
        /// <summary>
        /// Texture names for the sprites drawn by hand in Draw and DrawOver, each paired with the
        /// bone whose position places it.
        /// </summary>
        private static string _topTextureName =     "meg_station_top_middlesection_hackUpgrade";
        private static string _topBoneName =        "meg_station_top";

        private static string _armTextureName =     "meg_station_arm_hackUpgrade";
        private static string _armBoneName =        "meg_station_arm";

        private static string _megTextureName =     "meg_station_tool_hackUpgrade";
        private static string _megBoneName =        "meg_station_tool";

        private static string _baseOverlayTextureName = "meg_station_base_hackUpgrade_overlay";
        private static string _topOverlayTextureName =  "meg_station_top_hackUpgrade_overlay";
        private static string _baseBoneName =           "meg_station_base";

        /// <summary>
        /// Ms left between the player being reached and the upgrade animation starting; 0 means no
        /// start is pending.
        /// </summary>
        private int _curDelayTillAnim;
        private int _maxDelayTillAnim = 300;

        private TextureBounds _topTextureBounds;
        private TextureBounds _armTextureBounds;
        private TextureBounds _megTextureBounds;

        private TextureBounds _baseOverlayTextureBounds;
        private TextureBounds _topOverlayTextureBounds;

        private Texture2D _texture;

        /// <summary>
        /// _brighten is true while the flash is rising; _brightenAlpha climbs from 0 to 1 and falls
        /// back, scaling the overlays and the light.
        /// </summary>
        private bool _brighten = false;
        private float _brightenAlpha = 0;

        /// <summary>
        /// Countdown to the flash particle effect; it fires once when it crosses zero and then
        /// stays at or below zero until the next fxTrigger.
        /// </summary>
        private int _timeTillParticleTriggerMS = 0;
        /// <summary>
        /// Cleared by the "install" trigger, after which the hand-drawn tool sprite is no longer
        /// shown.
        /// </summary>
        private bool _drawMEGTool = true;

        /// <summary>
        /// Ms left in which DrawOver draws the top, arm and tool; set to 3000 when the upgrade
        /// animation starts.
        /// </summary>
        private int _coverTime = 0;

        public SP_MegStationEncryptionKeyInstaller() :
            base("MEG Station Encryption Key Installer", _tileData, StaticPrefabType.MEG_STATION_INSTALLER)
        {
            AnimationPlayer.AddAnimation("idle", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/MegStation/meg_station_idle"));
            AnimationPlayer.AddAnimation("upgrade", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/MegStation/meg_station_upgradePlayer"));

            AnimationPlayer.StartAnimation("idle");
            State = "idle";

            _animationOffset.X = 48;
            _animationOffset.Y = 98;
            _cutOutBounds = false;

            UseAnimationOffsetLeft = new Vector2(-15, 0);
            UseAnimationOffsetRight = new Vector2(75, 0);

            _density = 128;

            TextureDictionary dict = ContentHandler.getTextureDictionary(_textureDictionaryPath);

            _texture = dict.Texture;
            _topTextureBounds = dict.TextureCollection[_topTextureName];
            _armTextureBounds = dict.TextureCollection[_armTextureName];
            _megTextureBounds = dict.TextureCollection[_megTextureName];

            _baseOverlayTextureBounds = dict.TextureCollection[_baseOverlayTextureName];
            _topOverlayTextureBounds  = dict.TextureCollection[_topOverlayTextureName];

            // The tool bone's texture is swapped for "mostlyTransparent" so the rig's own tool
            // doesn't show; the tool is drawn by hand from _megTextureBounds at the bone position,
            // which lets _drawMEGTool hide it. The other three bones use their hackUpgrade
            // textures.
            AnimationPlayer.AddBoneTextureOverride(_megBoneName, "mostlyTransparent");
            AnimationPlayer.AddBoneTextureOverride("meg_station_base", "meg_station_base_hackUpgrade");
            AnimationPlayer.AddBoneTextureOverride("meg_station_top", "meg_station_top_hackUpgrade");
            AnimationPlayer.AddBoneTextureOverride("meg_station_arm", "meg_station_arm_hackUpgrade");

            HasCursorOverride = true;

            Description = "This is a MEG tool install station.";
            CodexCategory = "Human Technology";
        }

        /// <summary>
        /// USE is offered only when the point is in the simple bounds, the player has neither flag,
        /// the state is "idle" and the precise hit test passes; the cheap bounds test runs before
        /// the slow one.
        /// </summary>
        public override CursorType GetCursorOverrideAtPoint(Vector2 globalPoint)
        {
            if (IsWithinSimpleBounds(globalPoint))
            {
                if (!SpaceGame._playerEntity.GetFlagValue("HAS_DOWNLOADED_ENCRYPTION_KEY") && !SpaceGame._playerEntity.GetFlagValue("HASSCANLASER"))
                {
                    if (State == "idle")
                    {
                        if (IsAtPointPreciseSlow(globalPoint))
                        {
                            return CursorType.USE;
                        }
                    }
                }
            }

            return CursorType.NULL;
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // These timers use ElapsedGameTime.Milliseconds, the whole-millisecond part of the
            // frame time.
            if (_coverTime > 0)
            {
                _coverTime -= gameTime.ElapsedGameTime.Milliseconds;
                if (_coverTime <= 0)
                {
                    _coverTime = 0;
                }
            }

            // When the delay runs out, the cover window opens and "upgrade" restarts directly on
            // the animation player, with State left unchanged.
            if (_curDelayTillAnim > 0)
            {
                _curDelayTillAnim -= gameTime.ElapsedGameTime.Milliseconds;
                if (_curDelayTillAnim <= 0)
                {
                    _curDelayTillAnim = 0;
                    _coverTime = 3000;
                    _animationPlayer.StartAnimation("upgrade",true);
                }
            }

            if (_brighten)
            {
                // Alpha rises at 12 per second, so from 0 it reaches 1 after about 84 ms, about
                // five frames at 60 per second, then falls back at the same rate.
                _brightenAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 12.0f;
                if (_brightenAlpha >= 1)
                {
                    _brighten = false;
                }
            }
            else if (_brightenAlpha > 0.0f)
            {
                _brightenAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f * 12.0f);

                if (_brightenAlpha <= 0)
                {
                    _brightenAlpha = 0;
                }
            }

            if (_brightenAlpha > 0)
            {
                // The light radius scales with the flash, up to 8 at full alpha.
                Map.LightRadiusSimple(new Vector2((X + Width / 2), (Y + Height / 2)), 8 * _brightenAlpha);
            }

            if (_timeTillParticleTriggerMS > 0)
            {
                _timeTillParticleTriggerMS -= gameTime.ElapsedGameTime.Milliseconds;
                if (_timeTillParticleTriggerMS <= 0)
                {
                    // The effect is placed 40 units below the centre and drawn over the lighting.
                    ParticleHandler.TriggerManagedOnce(@"ParticleEffects/meg_station_flashFX", GlobalCenter + new Vector2(0, 40), ParticleDepth.OVER_LIGHTING);
                }
            }
        }


        /// <summary>
        /// Only a player starts use: the player is mounted with "useMEGStation" and 3000, and the
        /// 300 ms countdown to the animation is armed.
        /// </summary>
        public override void Reached(Entity entity)
        {
            if (entity is PlayerEntity)
            {
                ((PlayerEntity)entity).MountStaticPrefab(this, "useMEGStation", true , 3000);
                _curDelayTillAnim = _maxDelayTillAnim;
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            // The constructor sets _cutOutBounds false, so the scissor steps below run only if it
            // is set true elsewhere; when they do, the device's scissor rectangle is saved and
            // restored around the draws.
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null, _scissorRasterizerState, null, transformMatrix);

            Rectangle _oldRectangle = spriteBatch.GraphicsDevice.ScissorRectangle;
            if (_cutOutBounds)
            {
                HandleScissorRect(spriteBatch);
            }

            _animationPlayer.Draw(ref spriteBatch, Color.White, new Vector2(Position.X + _animationOffset.X,
                                                                     Position.Y + _animationOffset.Y));

            // Until the install trigger, the tool is drawn by hand at its bone position in place
            // of the transparent rig texture.
            if (_drawMEGTool)
            {
                int megBoneIndex = _animationPlayer.GetBoneTransformIndex(_megBoneName);
                BoneTransformation megTransform = _animationPlayer.BoneTransformations[megBoneIndex];
                spriteBatch.Draw(_texture, new Vector2(X + _animationOffset.X + megTransform.Position.X, Y + _animationOffset.Y + megTransform.Position.Y), _megTextureBounds.Location, Color.White, 0, _megTextureBounds.Origin, 1, SpriteEffects.None, 0);
            }

            // The base overlay fades in and out with the flash alpha.
            if (_brightenAlpha > 0)
            {
                int baseBoneIndex = _animationPlayer.GetBoneTransformIndex(_baseBoneName);
                BoneTransformation baseTransform = _animationPlayer.BoneTransformations[baseBoneIndex];
                spriteBatch.Draw(_texture, new Vector2(X + _animationOffset.X + baseTransform.Position.X, Y + _animationOffset.Y + baseTransform.Position.Y), _baseOverlayTextureBounds.Location, Color.White * _brightenAlpha, 0, _baseOverlayTextureBounds.Origin, 1, SpriteEffects.None, 0);
            }

            if (_cutOutBounds)
            {
                spriteBatch.GraphicsDevice.ScissorRectangle = _oldRectangle;
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Draws only the rig, tinted, at the given screen coordinates, with none of the hand-drawn
        /// sprites.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);
            _animationPlayer.Draw(ref spriteBatch, color, new Vector2(screenX + _animationOffset.X, screenY + _animationOffset.Y));
            spriteBatch.End();
        }

        /// <summary>
        /// After the base pass, and only in the cover window, draws the tool, arm, top and top
        /// overlay in that order, so the top ends up over the arm and the arm over the tool.
        /// </summary>
        public override void DrawOver(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            base.DrawOver(spriteBatch, transformMatrix);
            if (_coverTime > 0)
            {
                // Separate deferred batch with the transform matrix passed in Draw.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);
                int topBoneIndex = _animationPlayer.GetBoneTransformIndex(_topBoneName);
                BoneTransformation topTransform = _animationPlayer.BoneTransformations[topBoneIndex];

                int armBoneIndex = _animationPlayer.GetBoneTransformIndex(_armBoneName);
                BoneTransformation armTransform = _animationPlayer.BoneTransformations[armBoneIndex];

                if (_drawMEGTool)
                {
                    int megBoneIndex = _animationPlayer.GetBoneTransformIndex(_megBoneName);
                    BoneTransformation megTransform = _animationPlayer.BoneTransformations[megBoneIndex];

                    spriteBatch.Draw(_texture, new Vector2(X + _animationOffset.X + megTransform.Position.X, Y + _animationOffset.Y + megTransform.Position.Y), _megTextureBounds.Location, Color.White, 0, _megTextureBounds.Origin, 1, SpriteEffects.None, 0);
                }

                spriteBatch.Draw(_texture, new Vector2(X + _animationOffset.X + armTransform.Position.X, Y + _animationOffset.Y + armTransform.Position.Y), _armTextureBounds.Location, Color.White, 0, _armTextureBounds.Origin, 1, SpriteEffects.None, 0);

                spriteBatch.Draw(_texture, new Vector2(X + _animationOffset.X + topTransform.Position.X, Y + _animationOffset.Y + topTransform.Position.Y), _topTextureBounds.Location, Color.White, 0, _topTextureBounds.Origin, 1, SpriteEffects.None, 0);

                if (_brightenAlpha > 0)
                {
                    spriteBatch.Draw(_texture, new Vector2(X + _animationOffset.X + topTransform.Position.X, Y + _animationOffset.Y + topTransform.Position.Y), _topOverlayTextureBounds.Location, Color.White * _brightenAlpha, 0, _topOverlayTextureBounds.Origin, 1, SpriteEffects.None, 0);
                }

                spriteBatch.End();
            }
        }

        /// <summary>
        /// Setting "upgrade" blends in over 0.25, unlike the direct restart in Update; states other
        /// than "idle" and "upgrade" only change State.
        /// </summary>
        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            State = state;

            switch (state)
            {
                case "idle":
                    AnimationPlayer.StartAnimation("idle");
                    break;
                case "upgrade":
                    AnimationPlayer.TransitionToAnimation("upgrade", 0.25f);
                    break;
            }

            base.SetState(state, networkUpdate, alternateID);
        }

        /// <summary>
        /// "install" marks the key as downloaded on the local player, hides the tool, plays
        /// dialogue 460 and adds the HACKING help entry; "fxTrigger" restarts the flash from zero
        /// and schedules the particle 50 ms later.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "install")
            {
                SpaceGame._playerEntity.SetFlagValue("HAS_DOWNLOADED_ENCRYPTION_KEY", true);
                _drawMEGTool = false;
                SpaceGame._playerEntity.AIEntity.SayDialogue(460);
                SpaceGame._hud._helpMenu.AddEntry("HACKING", true);
            }
            else if (e.TriggerString == "fxTrigger")
            {
                _brighten = true;
                _brightenAlpha = 0;
                _timeTillParticleTriggerMS = 50;
            }
        }


        /// <summary>
        /// Only the key flag and the idle state are checked here; the player walks to the station
        /// and holsters any held item, and Reached continues the sequence on arrival.
        /// </summary>
        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            if (!SpaceGame._playerEntity.GetFlagValue("HAS_DOWNLOADED_ENCRYPTION_KEY"))
            {
                if (State == "idle")
                {
                    SpaceGame._playerEntity.MoveToStaticPrefab(this);

                    if (SpaceGame._playerEntity.HeldItem != null)
                    {
                        SpaceGame._playerEntity.holster();
                    }
                }
            }
        }

    }
}
