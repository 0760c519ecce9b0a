/*
 * An energy SMG that fires instant hitscan beams and tracks a heat gauge in place of ammo. Fire
 * casts a ray, damages what it hits, adds heat and starts the muzzle flash and beam fades. Update
 * cools the gun over time, animates those fades and emits overheat particles, while AllowAttack
 * refuses to fire when the gun is overheated, low on energy or outside the settled hold clip.
 * Holding the secondary attack pulls out the heat sink, which cools the gun faster and ignites
 * mobs it touches, and releasing it puts the sink back; keyframe triggers chain these clips and
 * record whether the sink is inserted. The draw methods render the manually drawn bones with
 * heat-driven alpha and show the heat as a percentage in the HUD ammo box.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Particles;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Entities;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI;
namespace SignsOfLife.Entities.Items.HeldItems.Guns.EnergyWeapons
{
    class AcuteBeamRepeater : EnergyWeapon
    {
        private static string _name = "Acute Beam Repeater";
        private static string _gunPath = "Animations/SMGs/acuteBeamRepeater/";
        /// <summary>
        /// Texture dictionary path built from the animation folder; the constructor reads the gun's
        /// atlas texture and every overlay bound from it.
        /// </summary>
        private static string _dictPath = _gunPath + "acuteBeamRepeaterDict";

        /// <summary>
        /// Atlas for every manually drawn part; each TextureBounds below is a source rectangle and
        /// origin within it.
        /// </summary>
        private Texture2D _texture;

        /// <summary>
        /// Bounds for the bones that the animation player draws transparent, so DrawHeldItem can
        /// draw them itself with their own alpha; the hot and overheat variants replace their plain
        /// counterparts.
        /// </summary>
        private TextureBounds _muzzleFlashBounds;
        private TextureBounds _overlayFXBounds;
        private TextureBounds _hotOverlayFXBounds;
        private TextureBounds _ventOverlayFXBounds;
        private TextureBounds _ventHotOverlayFXBounds;
        private TextureBounds _heatSinkBounds;
        private TextureBounds _hotHeatSinkBounds;
        private TextureBounds _slideBounds;

        /// <summary>
        /// Muzzle flash brightness from 0 to 1; Fire sets it to 1 and Update fades it at 20 per
        /// second, so one shot's flash lasts about 50 ms.
        /// </summary>
        private float _muzzleFlashAlpha = 0f;
        /// <summary>
        /// Glow on the filament and vent overlays; it rises toward _heatVal at 5 per second and is
        /// capped at the current heat.
        /// </summary>
        private float _overlayFXAlpha = 0f;
        /// <summary>
        /// Heat from 0 to 1: each shot adds 0.035, Update cools it by 1/16 per second of wall-clock
        /// time, and holding the pulled heat sink removes a further 1/4 per second.
        /// </summary>
        public float _heatVal = 0f;

        /// <summary>
        /// Set by Fire so Update ramps the flash to 1 before fading it; Update clears it once the
        /// flash reaches 1.
        /// </summary>
        private bool _muzzleFlashIncreasing = false;
        /// <summary>
        /// Beam opacity; Fire sets it to 1 and Update fades it at 10 per second, so each beam stays
        /// visible for about 0.1 s.
        /// </summary>
        private float _laserAlpha = 0f;

        /// <summary>
        /// Set when heat would pass 1.0 and cleared once heat drops below 0.25; while set,
        /// AllowAttack refuses to fire and the overlays and HUD use their hot variants.
        /// </summary>
        public bool _overheated = false;
        /// <summary>
        /// Particle id reserved once per instance and passed every frame to
        /// TriggerManagedPersistent for the overheat effect.
        /// </summary>
        private int _pIDOverheat;
        /// <summary>
        /// Static and reassigned by each constructor, so all instances share one effect;
        /// DrawAmmoDisplay changes its ToColor parameter and then puts the old value back.
        /// </summary>
        private static Effect _colorSwapEffect;

        /// <summary>
        /// Flipped only by the heatSinkRemoved and heatSinkReplaced keyframe triggers; while false
        /// the filament and vent glow fades out.
        /// </summary>
        private bool _heatSinkInserted = true;

        public string _gunBoneName = "acuteBeamRepeater_base";

        /// <summary>
        /// Beam ends recorded by Fire and read by DrawEffect until the beam has faded.
        /// </summary>
        private Vector2 _laserStartPoint = Vector2.Zero;
        private Vector2 _laserEndPoint = Vector2.Zero;

        /// <summary>
        /// Wall-clock time of the previous Update; it starts at construction, so a long gap before
        /// or between Update calls cools the gun in one step, clamped at zero.
        /// </summary>
        private DateTime _lastUpdateDateTime = DateTime.Now;

        public AcuteBeamRepeater() : base(_name, "smg_acuteBeamRepeater")
        {
            Name = _name;
            NewInventoryItemType = InventoryItemType.ACUTE_BEAM_REPEATER;
            BulletSpawnOffset = new Vector2(0.0f, 0.0f); //set in Update
            EnergyCostPerShot = 2f;

            _hidesBackArm = true;

            StartHoldAnimation();

            // Hiding these bones leaves the hold animation to draw only the weapon's own bones.
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");

            // These bones stay in the skeleton so their transforms can still be looked up, but the
            // animation player draws them transparent; DrawHeldItem draws them itself with its own
            // alpha and layering.
            _holdAnimationPlayer.AddBoneTextureOverride("acuteBeamRepeater_muzzleFlash", "transparent");
            _holdAnimationPlayer.AddBoneTextureOverride("acuteBeamRepeater_filamentOverlay", "transparent");
            _holdAnimationPlayer.AddBoneTextureOverride("acuteBeamRepeater_heatsink", "transparent");
            _holdAnimationPlayer.AddBoneTextureOverride("acuteBeamRepeater_ventOverlay", "transparent");
            _holdAnimationPlayer.AddBoneTextureOverride("acuteBeamRepeater_slide", "transparent");
            
            TextureDictionary textureDictionary = ContentHandler.getTextureDictionary(_dictPath);

            _texture = textureDictionary.Texture;

            _muzzleFlashBounds = ContentHandler.GetTextureBounds("acuteBeamRepeater_muzzleFlash", textureDictionary);
            _overlayFXBounds = ContentHandler.GetTextureBounds("acuteBeamRepeater_filamentOverlay", textureDictionary);
            _hotOverlayFXBounds = ContentHandler.GetTextureBounds("acuteBeamRepeater_filamentOverheatOverlay", textureDictionary);
            _ventOverlayFXBounds = ContentHandler.GetTextureBounds("acuteBeamRepeater_ventOverlay", textureDictionary);
            _ventHotOverlayFXBounds = ContentHandler.GetTextureBounds("acuteBeamRepeater_ventOverheatOverlay", textureDictionary);
            _heatSinkBounds = ContentHandler.GetTextureBounds("acuteBeamRepeater_heatsink", textureDictionary);
            _hotHeatSinkBounds = ContentHandler.GetTextureBounds("acuteBeamRepeater_heatsink_hot", textureDictionary);
            _slideBounds = ContentHandler.GetTextureBounds("acuteBeamRepeater_slide", textureDictionary);

            this.DisplayHUDAmmo = true;
            // Starting width only; DrawAmmoDisplay recomputes width and height from the icon and
            // text on every call.
            this.AmmoBoxWidth = 65;

            _pIDOverheat = ParticleHandler.GetNextParticleID();
            _colorSwapEffect = ContentHandler.GetEffect("FX/Color");
        }

        public override void DrawAmmoDisplay(SpriteBatch spriteBatch, Vector2 drawPosition, int quantity)
        {
            // Truncates rather than rounds: heat 0.5 shows 50% and 0.999 shows 99%.
            string textToDraw = ((int)(_heatVal * 100f)).ToString() + "%";

            int border = 10;

            Vector2 drawStart = new Vector2(drawPosition.X, drawPosition.Y + border);
            Texture2D symbolTexture = null;
            Rectangle drawRectangle = Rectangle.Empty;

            symbolTexture = ContentHandler.GetTexture(NewHUD.HUDTexturePath);
            drawRectangle = ContentHandler.GetCompiledRectangle(NewHUD.HUDTextureMapMath, "status_ignited");
            Vector2 textSize = ContentHandler.SpriteFontLarge.MeasureString(textToDraw);

            // Width is border, icon, border, text, border; a 16 px icon and 40 px of text give
            // 10+16+10+40+10 = 86. Without an icon only the text and two borders count.
            if (drawRectangle.Width > 0)
                this.AmmoBoxWidth = border + drawRectangle.Width + border + (int)textSize.X + border;
            else
                this.AmmoBoxWidth = border + (int)textSize.X + border;
            // Height fits the taller of icon and text, and both are centred vertically within it.
            int largerHeight = (int)Math.Max(drawRectangle.Height, textSize.Y);
            this.AmmoBoxHeight = border + largerHeight + border;

            int drawX = (int)drawStart.X + border;
            if ((symbolTexture != null) && (drawRectangle != Rectangle.Empty))
            {
                Vector2 symbolDrawPos = new Vector2(drawStart.X + border, drawStart.Y + largerHeight / 2 - drawRectangle.Height / 2);
                spriteBatch.Draw(symbolTexture, symbolDrawPos, drawRectangle, Color.White);
                drawX += drawRectangle.Width + border;
            }

            Vector2 textDrawPos = new Vector2(drawX, (int)(drawPosition.Y + border + largerHeight / 2 - textSize.Y / 2f));

            // While overheated, the text is first drawn four times, offset one pixel on each
            // diagonal, through the colour-swap effect with additive blending and a red target
            // colour; this gives a red outline, and the cyan text is drawn over it.
            if (_overheated)
            {
                // The current batch has to end before a batch with another effect and blend state
                // can begin.
                spriteBatch.End();
                // The effect is shared, so its previous ToColor is saved here and restored after
                // the outline is drawn.
                Vector4 originalColorSwapColor = _colorSwapEffect.Parameters["ToColor"].GetValueVector4();
                _colorSwapEffect.Parameters["ToColor"].SetValue(Color.Red.ToVector4());
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.PointClamp, null, null, _colorSwapEffect);

                Graphics.DrawString(spriteBatch, textToDraw, textDrawPos + new Vector2(-1.0f, -1.0f), DrawStringParams.Create(false, Color.White, ContentHandler.SpriteFontLarge));
                Graphics.DrawString(spriteBatch, textToDraw, textDrawPos + new Vector2(1.0f, 1.0f), DrawStringParams.Create(false, Color.White, ContentHandler.SpriteFontLarge));
                Graphics.DrawString(spriteBatch, textToDraw, textDrawPos + new Vector2(1.0f, -1.0f), DrawStringParams.Create(false, Color.White, ContentHandler.SpriteFontLarge));
                Graphics.DrawString(spriteBatch, textToDraw, textDrawPos + new Vector2(-1.0f, 1.0f), DrawStringParams.Create(false, Color.White, ContentHandler.SpriteFontLarge));

                spriteBatch.End();
                _colorSwapEffect.Parameters["ToColor"].SetValue(originalColorSwapColor);
                // A batch is reopened with default settings so the cyan text below and the
                // caller's later draws have an open batch.
                spriteBatch.Begin();
            }

            Graphics.DrawString(spriteBatch, textToDraw, textDrawPos, DrawStringParams.Create(false, Color.Cyan, ContentHandler.SpriteFontLarge));
        }

        /// <summary>
        /// Handling and recoil are shown as truncated percentages, so a HandlingSpeed of 0.5 gives
        /// Handling: 50%.
        /// </summary>
        public override string GetStatString()
        {
            StringBuilder stats = new StringBuilder();

            stats.Append("Damage: ").Append(MinDamage.ToString() + "-" + MaxDamage.ToString()).Append(Environment.NewLine);

            stats.Append("Energy/Shot: ").Append(EnergyCostPerShot).Append(Environment.NewLine);
            stats.Append("Handling: ").Append((int)(HandlingSpeed * 100)).Append("%").Append(Environment.NewLine);
            stats.Append("Recoil: ").Append((int)(KickVal * 100)).Append("%");

            return stats.ToString();
        }

        /// <summary>
        /// Clips are keyed by name; KeyframeTriggerEvent, SecondaryAttackUpdate,
        /// SecondaryAttackStop and AllowAttack switch between them by these keys.
        /// </summary>
        protected override void LoadAnimations()
        {
            AddAnimation("fire", ContentHandler.GetAnimation(_gunPath + "acuteBeamRepeater_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation(_gunPath + "acuteBeamRepeater_idle"));

            AddAnimation("removeHeatSink", ContentHandler.GetAnimation(_gunPath + "acuteBeamRepeater_heatsinkRemove"));
            AddAnimation("holdHeatSink", ContentHandler.GetAnimation(_gunPath + "acuteBeamRepeater_heatsinkHold"));
            AddAnimation("replaceHeatSink", ContentHandler.GetAnimation(_gunPath + "acuteBeamRepeater_heatsinkReplace"));
        }

        /// <summary>
        /// Chains the clips as each one finishes: fire returns straight to hold, removeHeatSink
        /// blends into holdHeatSink, and replaceHeatSink blends back to hold, each blend over 0.25.
        /// The heat sink triggers inside the remove and replace clips flip _heatSinkInserted, which
        /// drives the overlay fade in Update.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            if (e.TriggerString == "animationComplete")
            {
                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                    _holdAnimationPlayer.StartAnimation("hold", false);

                else if (_holdAnimationPlayer.CurrentAnimation == "removeHeatSink")
                    _holdAnimationPlayer.TransitionToAnimation("holdHeatSink", 0.25f);

                else if (_holdAnimationPlayer.CurrentAnimation == "replaceHeatSink")
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
                
            }
            else if (e.TriggerString == "heatSinkRemoved")
                _heatSinkInserted = false;
            else if (e.TriggerString == "heatSinkReplaced")
                _heatSinkInserted = true;
        }

        /// <summary>
        /// Draw order sets the layering: the heat sink first so the gun body covers it, then the
        /// animated gun, then the muzzle flash and glow overlays, then the slide on top.
        /// </summary>
        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            BoneTransformation bt = _holdAnimationPlayer.BoneTransformations[_holdAnimationPlayer.GetBoneTransformIndex("acuteBeamRepeater_heatsink")];
            spriteBatch.Draw(_texture, bt.Position, _heatSinkBounds.Location, Color.White, bt.Rotation, _heatSinkBounds.Origin, Vector2.One, SpriteEffects.None, 0.0f);
            // The hot heat sink sits over the plain one with alpha equal to heat, so at heat 0.4
            // it shows at 40 percent.
            if (_heatVal > 0)
            {
                bt = _holdAnimationPlayer.BoneTransformations[_holdAnimationPlayer.GetBoneTransformIndex("acuteBeamRepeater_heatsink")];
                spriteBatch.Draw(_texture, bt.Position, _hotHeatSinkBounds.Location, Color.White * _heatVal, bt.Rotation, _hotHeatSinkBounds.Origin, Vector2.One, SpriteEffects.None, 0.0f);

            }

            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);

            //need to draw the muzzleFlashFX and filamentOverlayFX over the weapon now

            if (_muzzleFlashAlpha > 0.0f || _overlayFXAlpha > 0.0f)
            {
                if (_muzzleFlashAlpha > 0.0f)
                {
                    bt = _holdAnimationPlayer.BoneTransformations[_holdAnimationPlayer.GetBoneTransformIndex("acuteBeamRepeater_muzzleFlash")];
                    spriteBatch.Draw(_texture, bt.Position, _muzzleFlashBounds.Location, Color.White* _muzzleFlashAlpha, bt.Rotation, _muzzleFlashBounds.Origin, Vector2.One, SpriteEffects.None, 0.0f);
                }

                if (_overlayFXAlpha > 0.0f)
                {
                    bt = _holdAnimationPlayer.BoneTransformations[_holdAnimationPlayer.GetBoneTransformIndex("acuteBeamRepeater_filamentOverlay")];

                    // When overheated, the overheat textures replace the filament texture at the
                    // same alpha.
                    if (!_overheated)
                        spriteBatch.Draw(_texture, bt.Position, _overlayFXBounds.Location, Color.White * _overlayFXAlpha, bt.Rotation, _overlayFXBounds.Origin, Vector2.One, SpriteEffects.None, 0.0f);
                    else
                        spriteBatch.Draw(_texture, bt.Position, _hotOverlayFXBounds.Location, Color.White * _overlayFXAlpha, bt.Rotation, _hotOverlayFXBounds.Origin, Vector2.One, SpriteEffects.None, 0.0f);


                    // The vent glow shares _overlayFXAlpha with the filament glow and follows the
                    // same overheat swap.
                    bt = _holdAnimationPlayer.BoneTransformations[_holdAnimationPlayer.GetBoneTransformIndex("acuteBeamRepeater_ventOverlay")];
                    if (!_overheated)
                        spriteBatch.Draw(_texture, bt.Position, _ventOverlayFXBounds.Location, Color.White * _overlayFXAlpha, bt.Rotation, _ventOverlayFXBounds.Origin, Vector2.One, SpriteEffects.None, 0.0f);
                    else
                        spriteBatch.Draw(_texture, bt.Position, _ventHotOverlayFXBounds.Location, Color.White * _overlayFXAlpha, bt.Rotation, _ventHotOverlayFXBounds.Origin, Vector2.One, SpriteEffects.None, 0.0f);

                }
            }

            bt = _holdAnimationPlayer.BoneTransformations[_holdAnimationPlayer.GetBoneTransformIndex("acuteBeamRepeater_slide")];
            spriteBatch.Draw(_texture, bt.Position, _slideBounds.Location, Color.White, bt.Rotation, _slideBounds.Origin, Vector2.One, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Opens and closes its own additive batch, so it has to be called while no other batch is
        /// open.
        /// </summary>
        public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawEffect(spriteBatch, playerEntity);

            if (_laserAlpha > 0.0f)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

                float laserWidth = 2.0f;

                //laser
                Graphics.DrawLaser(spriteBatch, _laserStartPoint, _laserEndPoint, Color.Green * _laserAlpha, laserWidth, false);
                // Additive blending stacks the passes: two green passes at width 2 give a bright
                // edge, and white passes at widths 1 and 0.5 brighten the core.
                Graphics.DrawLaser(spriteBatch, _laserStartPoint, _laserEndPoint, Color.Green * _laserAlpha, laserWidth, false);
                Graphics.DrawLaser(spriteBatch, _laserStartPoint, _laserEndPoint, Color.White * _laserAlpha, laserWidth * 0.5f, false);
                Graphics.DrawLaser(spriteBatch, _laserStartPoint, _laserEndPoint, Color.White * _laserAlpha, laserWidth * 0.25f, false);

                spriteBatch.End();
            }
        }        

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // Passive cooling uses the wall clock instead of gameTime, at 1/16 per second: a full
            // gauge empties in 16 s, and a gun locked at 1.0 unlocks after 12 s, when heat passes
            // below 0.25.
            TimeSpan timePassed = DateTime.Now - _lastUpdateDateTime;
            _lastUpdateDateTime = DateTime.Now;

            // The muzzle offset is set on each frame; until the first Update it is zero.
            BulletSpawnOffset = new Vector2(52f, 3f);
            _heatVal -= (float)((timePassed.TotalMilliseconds / 1000.0f) / 16f);

            // 0.25 is the overheat unlock threshold; the second check also clamps heat at zero.
            if (_heatVal < 0.25)
                _overheated = false;
            if (_heatVal < 0f)
            {
                _overheated = false;
                _heatVal = 0f;
            }

            // The flash ramps up at 20 per second until it reaches 1, then fades at the same rate.
            // Fire has already set it to 1, so the next Update clamps it and switches straight to
            // fading.
            if (_muzzleFlashIncreasing)
            {
                _muzzleFlashAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * 20.0);

                if (_muzzleFlashAlpha >= 1.0f)
                {
                    _muzzleFlashAlpha = 1.0f;
                    _muzzleFlashIncreasing = false;
                }
            }
            else
            {
                _muzzleFlashAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * 20.0);

                if (_muzzleFlashAlpha <= 0f)
                    _muzzleFlashAlpha = 0.0f;
            }

            // With the sink inserted the glow rises at 5 per second but never above heat, so it
            // drops along with cooling heat: heat 0.3 and a glow of 0.35 leave the glow at 0.3.
            // With the sink out the glow fades toward zero at 5 per second.
            if (_heatSinkInserted)
            {
                _overlayFXAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 5f;

                if (_overlayFXAlpha > _heatVal)
                    _overlayFXAlpha = _heatVal;
            }
            else
            {
                _overlayFXAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 5f;

                if (_overlayFXAlpha < 0f)
                    _overlayFXAlpha = 0.0f;
            }

            if (_laserAlpha > 0.0f)
            {
                _laserAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 10.0f;
                if (_laserAlpha < 0.0f)
                    _laserAlpha = 0.0f;
            }

            // Requests a DrawEffect call only while a beam is still visible.
            if (_laserAlpha > 0.0f)
                DrawEffectThisFrame = true;

            // While the pulled heat sink is held and heat is above 0.25, each nearby mob at the
            // sink's world position receives a fire status effect; this check runs on every
            // Update, so continued contact applies it again.
            if (_holdAnimationPlayer.CurrentAnimation == "holdHeatSink" && _heatVal > 0.25)
            {
                Vector2 heatSinkLocation = GetGlobalBonePosition(playerEntity, "acuteBeamRepeater_heatsink", new Vector2(0f, 0f));

                // Mobs come from the player's current chunk; with no chunk, no mob is checked.
                if (playerEntity.CurChunk != null)
                {
                    foreach (LivingEntity le in playerEntity.CurChunk.NearbyMobs)
                    {
                        if (le.IsAtPointSemiOptimized(heatSinkLocation))
                        {
                            le.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.FIRE, le, 3000f, 5f, false, false));
                        }
                    }
                }
            }
            // Overheat particles are emitted at the heat sink on every frame while the lock is on.
            if (_overheated && _heatVal > 0.25)
            {
                Vector2 heatSinkLocation = GetGlobalBonePosition(playerEntity, "acuteBeamRepeater_heatsink", new Vector2(0f, 0f));
                ParticleHandler.TriggerManagedPersistent(_pIDOverheat, "ParticleEffects/acute_beam_weapon_overheat", heatSinkLocation + new Vector2(0f,0f), ParticleDepth.UNDER_LIGHTING);
            }
        }

        protected override void PlayFireSoundFX(PlayerEntity playerEntity)
        {
            // The sound plays at the player's centre, not at the muzzle.
            AudioHandler.PlayPositionalSoundFX("acute_beam_repeater_fire", playerEntity.CurGlobalCenter);
        }

        /// <summary>
        /// Hitscan shot: deducts energy, traces a ray of up to 2000 units, deals a flat 10 energy
        /// damage to any living entity and 10 to any static prefab the ray reports, and spawns
        /// impact particles at the end point even when nothing was hit.
        /// </summary>
        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            playerEntity.Energy -= EnergyCostPerShot;

            LivingEntity hitLivingEntity = null;
            StaticPrefab hitStaticPrefab = null;

            _laserStartPoint = bulletSpawnLocation;
            // The ray angle is bulletRotation minus a quarter turn.
            _laserEndPoint = map.GetRayEndPoint(bulletSpawnLocation, bulletRotation - (float)(Math.PI / 2.0), 2000, true, true, true, this._curPlayerEntity, out hitLivingEntity, null, out hitStaticPrefab);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/acute_beam_repeater_impact", _laserEndPoint, ParticleDepth.OVER_LIGHTING);

            if (hitLivingEntity != null)
            {
                hitLivingEntity.DamagedByDirectDamage(playerEntity, 10f, _laserEndPoint, DamageType.ENERGY);
            }
            if (hitStaticPrefab != null)
            {
                hitStaticPrefab.Damage(playerEntity, _laserEndPoint, 10);
            }

            _laserAlpha = 1.0f;

            // From a cold gun with no cooling, 28 shots reach 0.98 and the 29th reaches 1.015,
            // which passes 1.0 and sets the lock until heat falls below 0.25.
            _heatVal += 0.035f;
            
            if (_heatVal > 1.0f)
            {
                _overheated = true;
                _heatVal = 1.0f;
            }

            // The flash starts fully lit; Update clears the flag on its next pass and the fade
            // begins.
            _muzzleFlashIncreasing = true;
            _muzzleFlashAlpha = 1.0f;
        }

        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);
        }

        /// <summary>
        /// Puts the sink back whether the pull-out clip is playing, being blended into, or
        /// finished; from plain hold nothing happens.
        /// </summary>
        public override void SecondaryAttackStop(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStop(playerEntity);

            if (_holdAnimationPlayer.CurrentAnimation == "holdHeatSink" || _holdAnimationPlayer.TransitionAnimation == "holdHeatSink" || _holdAnimationPlayer.CurrentAnimation == "removeHeatSink" || _holdAnimationPlayer.TransitionAnimation == "removeHeatSink")
                _holdAnimationPlayer.TransitionToAnimation("replaceHeatSink", 0.25f);
        }

        /// <summary>
        /// Starts pulling the sink only from a settled hold, so it never interrupts the fire clip
        /// or a running transition. While the sink is held out it cools by 1/4 per second of game
        /// time; if Update also runs each frame, heat falls from 1.0 to 0.25 in about 2.4 s.
        /// </summary>
        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.SecondaryAttackUpdate(gameTime, playerEntity);

            if (!_holdAnimationPlayer.Transitioning && _holdAnimationPlayer.CurrentAnimation == "hold")
                _holdAnimationPlayer.TransitionToAnimation("removeHeatSink", 0.25f);

            if (_holdAnimationPlayer.CurrentAnimation == "holdHeatSink")
            {
                _heatVal -= (float)((gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) / 4.0);

                if (_heatVal < 0.25)
                    _overheated = false;
                if (_heatVal <= 0f)
                {
                    _overheated = false;
                    _heatVal = 0f;
                }
            }
        }

        /// <summary>
        /// Fire is allowed only from the settled hold clip, which also blocks shooting while the
        /// sink is out or the fire clip is still playing, and only with energy for one shot and no
        /// overheat lock.
        /// </summary>
        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            if (_holdAnimationPlayer.CurrentAnimation == "hold" && !_holdAnimationPlayer.Transitioning && playerEntity.Energy >= EnergyCostPerShot && !_overheated)
                return true;
            return false;
        }
    }
}
