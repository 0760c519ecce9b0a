/*
 * Implements an energy pistol that fires an instant hitscan beam and builds heat instead of
 * consuming ammo. Fire casts a ray, damages whatever it hits, adds heat and resets the
 * muzzle-flash and laser fade values. Update then cools the gun each frame and fades those values
 * back to zero. Holding the secondary attack pulls the heat sink out through a chain of
 * animations, which cools the gun faster and sets nearby mobs on fire. The draw methods read the
 * same heat, overheat and alpha fields to tint the heat sink, the overlays, the beam and the HUD
 * heat readout.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI;
using System;
using System.Text;

namespace SignsOfLife.Entities.Items.HeldItems.Guns.EnergyWeapons
{
    /// <summary>
    /// Heat-managed beam pistol whose firing is blocked while overheated; its animation player
    /// drives both the visuals and the heat-sink state.
    /// </summary>
    class AcuteBeamPistol : EnergyWeapon
    {
        /// <summary>
        /// Sheet shared by every manually drawn part, taken from the pistol texture dictionary
        /// together with the bounds below.
        /// </summary>
        private Texture2D _texture;

        private TextureBounds _muzzleFlashBounds;
        private TextureBounds _overlayFXBounds;
        private TextureBounds _hotOverlayFXBounds;
        private TextureBounds _heatSinkBounds;
        private TextureBounds _hotHeatSinkBounds;
        /// <summary>
        /// Muzzle-flash opacity from 0 to 1; Fire sets it to 1 and Update fades it out.
        /// </summary>
        private float _muzzleFlashAlpha;
        /// <summary>
        /// Opacity of the glow overlay; Update never lets it rise above _heatVal while the heat
        /// sink is inserted.
        /// </summary>
        private float _overlayFXAlpha;
        /// <summary>
        /// Heat from 0 to 1; Fire adds 0.15 per shot and caps it at 1, and both update paths floor
        /// it at 0.
        /// </summary>
        public float _heatVal;

        /// <summary>
        /// Set by Fire; Update clears it once the alpha reaches 1 and then switches to fading.
        /// </summary>
        private bool _muzzleFlashIncreasing;
        private float _laserAlpha;
        /// <summary>
        /// Latched when heat passes 1 and cleared only when heat drops below 0.25, so an overheated
        /// gun stays locked through most of its cooldown.
        /// </summary>
        public bool _overheated;
        /// <summary>
        /// Managed particle id, so the persistent overheat smoke reuses one emitter across frames
        /// rather than spawning a new one.
        /// </summary>
        private int _pIDOverheat;

        private static string _name = "Acute Beam Pistol";
        private static string _gunPath = "Animations/Pistols/acuteBeamPistol/";
        private static string _dictPath = "Animations/Pistols/pistolDict";
        public string _gunBoneName = "acuteBeamPistol_base";
        /// <summary>
        /// Toggled only by the heatSinkRemoved and heatSinkReplaced keyframe triggers, never by
        /// input directly.
        /// </summary>
        private bool _heatSinkInserted = true;
        private Vector2 _laserStartPoint = Vector2.Zero;
        private Vector2 _laserEndPoint = Vector2.Zero;
        /// <summary>
        /// Wall-clock timestamp of the last Update; passive cooling is measured against it rather
        /// than against game time.
        /// </summary>
        private DateTime _lastUpdateDateTime = DateTime.Now;

        /// <summary>
        /// Static, so every instance shares one effect; DrawAmmoDisplay swaps its ToColor parameter
        /// temporarily and restores it afterwards.
        /// </summary>
        private static Effect _colorSwapEffect;

        public AcuteBeamPistol()
            : base(_name, "gun_acute_beam")
        {
            Name = _name;
            NewInventoryItemType = InventoryItemType.ACUTE_BEAM_PISTOL;
            BulletSpawnOffset = new Vector2(0, 0);
            EnergyCostPerShot = 5;
            _hidesBackArm = true;

            // The hold animation has to be started before the hide calls and texture overrides
            // below, which act on its player.
            StartHoldAnimation();
            // Hides the player's arm bones in this skeleton, presumably so the character's own
            // arms are drawn instead.
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
            // These three bones are made transparent in the skeleton because DrawHeldItem draws
            // them by hand with heat- and alpha-dependent tinting.
            _holdAnimationPlayer.AddBoneTextureOverride("acuteBeamPistol_muzzleFlash", "transparent");
            _holdAnimationPlayer.AddBoneTextureOverride("acuteBeamPistol_fxOverlay", "transparent");
            _holdAnimationPlayer.AddBoneTextureOverride("acuteBeamPistol_heatsink", "transparent");


            TextureDictionary textureDictionary = ContentHandler.getTextureDictionary(_dictPath);
            _texture = textureDictionary.Texture;
            _muzzleFlashBounds = ContentHandler.GetTextureBounds("acuteBeamPistol_muzzleFlash", textureDictionary);
            _overlayFXBounds = ContentHandler.GetTextureBounds("acuteBeamPistol_fxOverlay", textureDictionary);
            _hotOverlayFXBounds = ContentHandler.GetTextureBounds("acuteBeamPistol_fxOverheatOverlay", textureDictionary);
            _heatSinkBounds = ContentHandler.GetTextureBounds("acuteBeamPistol_heatsink", textureDictionary);
            _hotHeatSinkBounds = ContentHandler.GetTextureBounds("acuteBeamPistol_heatsink_hot", textureDictionary);

            DisplayHUDAmmo = true;
            AmmoBoxWidth = 65;
            _pIDOverheat = ParticleHandler.GetNextParticleID();

            // Loads the effect again for each new instance, overwriting the shared static.
            _colorSwapEffect = ContentHandler.GetEffect("FX/Color");
        }

        public override void DrawAmmoDisplay(SpriteBatch spriteBatch, Vector2 drawPosition, int quantity)
        {
            // Shows heat as a truncated percentage, e.g. _heatVal 0.378 gives "37%".
            string ammoString = ((int)(_heatVal * 100)) + "%";
            int borderSpace = 10;

            Vector2 pos = new Vector2(drawPosition.X, drawPosition.Y + borderSpace);
            Texture2D icon = null;
            Rectangle iconRect = Rectangle.Empty;

            icon = ContentHandler.GetTexture(NewHUD.HUDTexturePath);
            iconRect = ContentHandler.GetCompiledRectangle(NewHUD.HUDTextureMapMath, "status_ignited");
            Vector2 textSize = ContentHandler.SpriteFontLarge.MeasureString(ammoString);

            // Box width is padding around the icon and the text, e.g. a 20 px icon and 40 px text
            // give 10+20+10+40+10 = 90.
            if (iconRect.Width > 0)
                AmmoBoxWidth = borderSpace + iconRect.Width + borderSpace + (int)textSize.X + borderSpace;
            else
                AmmoBoxWidth = borderSpace + (int)textSize.X + borderSpace;
            // The box height fits whichever is taller, the icon or the text, and both are centred
            // vertically on that height.
            int maxImportantDim = (int)Math.Max(iconRect.Height, textSize.Y);
            AmmoBoxHeight = borderSpace + maxImportantDim + borderSpace;

            int used = (int)pos.X + borderSpace;

            // A missing icon rectangle skips the icon and lets the text start right after the left
            // border.
            if (icon != null && iconRect != Rectangle.Empty)
            {
                Vector2 drawp = new Vector2(pos.X + borderSpace, pos.Y + maxImportantDim / 2 - iconRect.Height / 2);
                spriteBatch.Draw(icon, drawp, iconRect, Color.White);
                used += iconRect.Width + borderSpace;
            }

            Vector2 textPos = new Vector2(used, (int)(drawPosition.Y + borderSpace + maxImportantDim / 2 - textSize.Y / 2));

            Color color = Color.Lerp(Color.LightGreen, Color.Red, _heatVal);
            // When overheated, the string is drawn four times at diagonal one-pixel offsets with
            // the colour-swap effect set to red and additive blending, which forms a red outline
            // behind the cyan text.
            if (_overheated)
            {
                // Assumes the caller's batch is open; it is ended so it can be reopened with the
                // custom effect.
                spriteBatch.End();

                Vector4 oldVal = _colorSwapEffect.Parameters["ToColor"].GetValueVector4();
                _colorSwapEffect.Parameters["ToColor"].SetValue(Color.Red.ToVector4());
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.PointClamp, null, null, _colorSwapEffect);

                Graphics.DrawString(spriteBatch, ammoString, textPos + new Vector2(-1, -1), DrawStringParams.Create(false, Color.White, ContentHandler.SpriteFontLarge));
                Graphics.DrawString(spriteBatch, ammoString, textPos + new Vector2(1, 1), DrawStringParams.Create(false, Color.White, ContentHandler.SpriteFontLarge));
                Graphics.DrawString(spriteBatch, ammoString, textPos + new Vector2(1, -1), DrawStringParams.Create(false, Color.White, ContentHandler.SpriteFontLarge));
                Graphics.DrawString(spriteBatch, ammoString, textPos + new Vector2(-1, 1), DrawStringParams.Create(false, Color.White, ContentHandler.SpriteFontLarge));

                // Restores the shared effect parameter, then reopens the batch with default
                // settings so the caller can keep drawing into it.
                spriteBatch.End();

                _colorSwapEffect.Parameters["ToColor"].SetValue(oldVal);
                spriteBatch.Begin();
            }

            Graphics.DrawString(spriteBatch, ammoString, textPos, DrawStringParams.Create(false, Color.Cyan, ContentHandler.SpriteFontLarge));
        }

        public override string GetStatString()
        {
            StringBuilder sb = new StringBuilder();
            // Builds the four-line tooltip; handling and recoil factors are shown as whole
            // percentages, so 0.85 reads as "85%".
            sb.Append("Damage: ").Append(MinDamage.ToString() + "-" + MaxDamage.ToString()).Append(Environment.NewLine);
            sb.Append("Energy/Shot: ").Append(EnergyCostPerShot).Append(Environment.NewLine);
            sb.Append("Handling: ").Append((int)(HandlingSpeed * 100) + "%").Append(Environment.NewLine);
            sb.Append("Recoil: ").Append((int)(KickVal * 100) + "%");
            return sb.ToString();
        }

        protected override void LoadAnimations()
        {
            // These animation names are the keys compared against CurrentAnimation in the keyframe
            // handler, the update paths and AllowAttack.
            AddAnimation("fire", ContentHandler.GetAnimation(_gunPath + "acuteBeamPistol_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation(_gunPath + "acuteBeamPistol_idle"));
            AddAnimation("removeHeatSink", ContentHandler.GetAnimation(_gunPath + "acuteBeamPistol_heatsinkRemove"));
            AddAnimation("holdHeatSink", ContentHandler.GetAnimation(_gunPath + "acuteBeamPistol_heatsinkHold"));
            AddAnimation("replaceHeatSink", ContentHandler.GetAnimation(_gunPath + "acuteBeamPistol_heatsinkReplace"));
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            // Chains one-shot animations: fire and replaceHeatSink return to hold, and
            // removeHeatSink settles into holdHeatSink, the looping pose where extra cooling
            // applies.
            if (e.TriggerString == "animationComplete")
            {
                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    _holdAnimationPlayer.StartAnimation("hold", false);
                }
                else if (_holdAnimationPlayer.CurrentAnimation == "removeHeatSink")
                {
                    _holdAnimationPlayer.StartAnimation("holdHeatSink", false);
                }
                else if (_holdAnimationPlayer.CurrentAnimation == "replaceHeatSink")
                {
                    _holdAnimationPlayer.StartAnimation("hold", false);
                }
            }
            else if (e.TriggerString == "heatSinkRemoved")
            {
                _heatSinkInserted = false;

            }
            else if (e.TriggerString == "heatSinkReplaced")
            {
                _heatSinkInserted = true;
            }
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // The heat sink is drawn before the skeleton so the gun body covers it, using that
            // bone's animated position and rotation.
            BoneTransformation bt = _holdAnimationPlayer.BoneTransformations[_holdAnimationPlayer.GetBoneTransformIndex("acuteBeamPistol_heatsink")];

            spriteBatch.Draw(_texture, bt.Position, _heatSinkBounds.Location, Color.White, bt.Rotation, _heatSinkBounds.Origin, Vector2.One, SpriteEffects.None, 0);
            // Overlays a hot version whose opacity equals heat, so a gun at 0.5 heat shows the hot
            // sink at half strength.
            if (_heatVal > 0)
            {
                BoneTransformation bt2 = _holdAnimationPlayer.BoneTransformations[_holdAnimationPlayer.GetBoneTransformIndex("acuteBeamPistol_heatsink")];

                spriteBatch.Draw(_texture, bt2.Position, _hotHeatSinkBounds.Location, Color.White * _heatVal, bt2.Rotation, _hotHeatSinkBounds.Origin, Vector2.One, SpriteEffects.None, 0);
            }

            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);


            // The muzzle flash and glow overlay are drawn after the skeleton so they appear on top
            // of the gun.
            if (_muzzleFlashAlpha > 0 || _overlayFXAlpha > 0)
            {
                if (_muzzleFlashAlpha > 0)
                {
                    BoneTransformation bt2 = _holdAnimationPlayer.BoneTransformations[_holdAnimationPlayer.GetBoneTransformIndex("acuteBeamPistol_muzzleFlash")];

                    spriteBatch.Draw(_texture, bt2.Position, _muzzleFlashBounds.Location, Color.White * _muzzleFlashAlpha, bt2.Rotation, _muzzleFlashBounds.Origin, Vector2.One, SpriteEffects.None, 0);
                }

                if (_overlayFXAlpha > 0)
                {
                    BoneTransformation bt3 = _holdAnimationPlayer.BoneTransformations[_holdAnimationPlayer.GetBoneTransformIndex("acuteBeamPistol_fxOverlay")];

                    // The overheated state swaps in a different overlay texture but keeps the same
                    // fading alpha.
                    if (!_overheated)
                    {
                        spriteBatch.Draw(_texture, bt3.Position, _overlayFXBounds.Location, Color.White * _overlayFXAlpha, bt3.Rotation, _overlayFXBounds.Origin, Vector2.One, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(_texture, bt3.Position, _hotOverlayFXBounds.Location, Color.White * _overlayFXAlpha, bt3.Rotation, _hotOverlayFXBounds.Origin, Vector2.One, SpriteEffects.None, 0);
                    }
                }
            }
        }

        public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawEffect(spriteBatch, playerEntity);

            // Drawn only while the beam is still fading; Update sets DrawEffectThisFrame for the
            // same condition.
            if (_laserAlpha > 0)
            {
                // Opens its own additive batch, so the caller must not have a batch open when it
                // calls this.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

                float width = 2;

                // Two green passes at full width add up to a brighter glow, then thinner white
                // passes at 1 and 0.5 px form a bright core.
                Graphics.DrawLaser(spriteBatch, _laserStartPoint, _laserEndPoint, Color.Green * _laserAlpha, width);
                Graphics.DrawLaser(spriteBatch, _laserStartPoint, _laserEndPoint, Color.Green * _laserAlpha, width);
                Graphics.DrawLaser(spriteBatch, _laserStartPoint, _laserEndPoint, Color.White * _laserAlpha, width * 0.5f);
                Graphics.DrawLaser(spriteBatch, _laserStartPoint, _laserEndPoint, Color.White * _laserAlpha, width * 0.25f);


                spriteBatch.End();
            }
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // Elapsed real time since the previous call, so passive cooling follows the wall clock
            // regardless of the game's elapsed time.
            TimeSpan timeDelta = DateTime.Now - _lastUpdateDateTime;
            _lastUpdateDateTime = DateTime.Now;

            // Overrides the zero offset set in the constructor on every frame, before any shot is
            // spawned.
            BulletSpawnOffset = new Vector2(52, 3);

            // Passive cooling of 1/16 per second, so going from full heat down to the 0.25 unlock
            // takes 0.75 × 16 = 12 seconds.
            _heatVal -= (float)(timeDelta.TotalMilliseconds / 1000d) / 16;

            if (_heatVal < 0.25)
                _overheated = false;

            if (_heatVal < 0)
            {
                _overheated = false;
                _heatVal = 0;
            }

            // The flash rises at 20 per second and falls at 20 per second; since Fire already sets
            // it to 1, it is clamped and reversed on the first frame, then fades out in about 0.05
            // s.
            if (_muzzleFlashIncreasing)
            {
                _muzzleFlashAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d * 20);
                if (_muzzleFlashAlpha >= 1)
                {
                    _muzzleFlashAlpha = 1;
                    _muzzleFlashIncreasing = false;
                }
            }
            else
            {
                _muzzleFlashAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d * 20);
                if (_muzzleFlashAlpha <= 0)
                    _muzzleFlashAlpha = 0;
            }

            // With the sink inserted, the glow rises at 5 per second but is capped at the current
            // heat; with the sink out, it fades at the same rate toward zero.
            if (_heatSinkInserted)
            {
                _overlayFXAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * 5;
                if (_overlayFXAlpha > _heatVal)
                    _overlayFXAlpha = _heatVal;
            }
            else
            {
                _overlayFXAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * 5;
                if (_overlayFXAlpha < 0)
                    _overlayFXAlpha = 0;
            }

            if (_laserAlpha > 0)
            {
                // The beam fades at 10 per second, so it stays visible for about 0.1 s after each
                // shot.
                _laserAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * 10;
                if (_laserAlpha < 0)
                    _laserAlpha = 0;
            }

            if (_laserAlpha > 0)
                DrawEffectThisFrame = true;

            // Overheat smoke is only emitted above 0.25 heat, the same threshold where the
            // overheated flag is cleared.
            if (_overheated && _heatVal > 0.25)
            {
                Vector2 vector = GetGlobalBonePosition(playerEntity, "acuteBeamPistol_heatsink", Vector2.Zero);
                ParticleHandler.TriggerManagedPersistent(_pIDOverheat, "ParticleEffects/acute_beam_weapon_overheat", vector, ParticleDepth.UNDER_LIGHTING);
            }

            // A hot heat sink held out above 0.25 heat sets on fire any nearby mob in the player's
            // current chunk whose body contains the sink's world position.
            if (_holdAnimationPlayer.CurrentAnimation == "holdHeatSink" && _heatVal > 0.25)
            {
                Vector2 bonePos = GetGlobalBonePosition(playerEntity, "acuteBeamPistol_heatsink", Vector2.Zero);
                if (playerEntity.CurChunk != null)
                    foreach (LivingEntity le in playerEntity.CurChunk.NearbyMobs)
                        if (le.IsAtPointSemiOptimized(bonePos))
                            le.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.FIRE, le, 3000, 5, false));
            }
        }

        protected override void PlayFireSoundFX(PlayerEntity playerEntity)
        {
            AudioHandler.PlayPositionalSoundFX("acute_beam_pistol_fire", playerEntity.CurGlobalCenter, 0);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // Energy is charged here without a check; AllowAttack is what guarantees there is
            // enough.
            playerEntity.Energy -= EnergyCostPerShot;

            LivingEntity le = null;
            StaticPrefab sp = null;
            _laserStartPoint = bulletSpawnLocation;
            // Casts up to 2000 units along the aim angle minus a quarter turn, excluding the
            // current player, and returns the first living entity and static prefab it hits.
            _laserEndPoint = map.GetRayEndPoint(bulletSpawnLocation, bulletRotation - (float)Math.PI / 2, 2000, true, true, true, _curPlayerEntity, out le, null, out sp);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/acute_beam_pistol_impact", _laserEndPoint, ParticleDepth.OVER_LIGHTING);

            // The base damage of 10 is scaled by the gun's modifier, doubled for shot type 1.
            float modifier = GunDamageModifier;
            if (shotType == 1)
                modifier *= 2;
            // Truncated to an int, e.g. a modifier of 1.25 gives 12 for a normal shot and 25 for
            // shot type 1.
            int damage = (int)(10 * modifier);

            if (le != null)
                le.DamagedByDirectDamage((DynamicEntity)playerEntity, damage, _laserEndPoint, DamageType.ENERGY);

            if (sp != null)
                sp.Damage(playerEntity, _laserEndPoint, damage);

            // Restarts the beam and glow fades in Update, and keeps the beam drawn in DrawEffect
            // until it fades.
            _laserAlpha = 1;

            // Starting cold and ignoring cooling, the seventh shot reaches 1.05, which triggers
            // overheat and clamps heat to 1.
            _heatVal += 0.15f;

            if (_heatVal > 1)
            {
                _overheated = true;
                _heatVal = 1;
            }


            _muzzleFlashIncreasing = true;
            _muzzleFlashAlpha = 1;
        }

        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);
        }

        public override void SecondaryAttackStop(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStop(playerEntity);

            // Releasing the secondary attack during any heat-sink-out state, current or
            // transitioning, blends into replaceHeatSink, which returns to hold after it finishes.
            if (_holdAnimationPlayer.CurrentAnimation == "holdHeatSink" || _holdAnimationPlayer.TransitionAnimation == "holdHeatSink" || _holdAnimationPlayer.CurrentAnimation == "removeHeatSink" || _holdAnimationPlayer.TransitionAnimation == "removeHeatSink")
                _holdAnimationPlayer.TransitionToAnimation("replaceHeatSink", 0.25f);
        }

        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.SecondaryAttackUpdate(gameTime, playerEntity);

            // Holding the secondary attack from the idle pose starts pulling the sink; the
            // transition guard stops this from restarting every frame.
            if (!_holdAnimationPlayer.Transitioning && _holdAnimationPlayer.CurrentAnimation == "hold")
                _holdAnimationPlayer.TransitionToAnimation("removeHeatSink", 0.25f);

            if (_holdAnimationPlayer.CurrentAnimation == "holdHeatSink")
            {
                // Active venting cools at 1/4 per second in addition to the passive 1/16 from
                // Update, so from full heat it reaches the 0.25 unlock after about 0.75 / 0.3125 =
                // 2.4 s.
                _heatVal -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) / 4;
                if (_heatVal < 0.25)
                    _overheated = false;

                if (_heatVal <= 0)
                {
                    _overheated = false;
                    _heatVal = 0;
                }
            }
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // Firing requires the idle pose with no blend in progress, enough energy for one shot,
            // and no overheat, which also blocks shooting while the heat sink is out.
            if (_holdAnimationPlayer.CurrentAnimation == "hold" && !_holdAnimationPlayer.Transitioning && playerEntity.Energy >= EnergyCostPerShot && !_overheated)
                return true;

            return false;
        }
    }
}
