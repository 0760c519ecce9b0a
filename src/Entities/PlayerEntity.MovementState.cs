/*
 * Per-frame player logic: input and status effects become movement, facing, stamina and animation
 * changes, and equipment effects follow their buttons. Stat limits and energy regen come from the
 * player config plus status-effect modifiers and the equipped battery, while a stomach burst is
 * sent over the network and then played locally. The facing routines for the local and remote
 * player compute _turned, which means facing against the movement Direction; HandleState reads it
 * to pick backpedal run speeds. Press-and-hold equipment uses "was down" fields to detect edges
 * between frames, and timers such as DisruptTime and the stamina timers link these routines.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using ProjectMercury;
using ProjectMercury.Renderers;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Items.Consumables;
using SignsOfLife.Entities.Items.Consumables.Potions;
using SignsOfLife.Entities.Items.HeldItems.Consumables.Potions;
using SignsOfLife.Entities.Items.HeldItems.Melee;
using SignsOfLife.Entities.Items.HeldItems.Melee.Shields;
using SignsOfLife.Entities.Items.Tools;
using SignsOfLife.Entities.Items.Weapons.Melee;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Steam;
using SignsOfLife.Tiles;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using System;
using System.Linq;
using SignsOfLife.Entities.Items.HeldItems;
using Color = Microsoft.Xna.Framework.Color;
using EmitterBlendMode = ProjectMercury.Renderers.EmitterBlendMode;
using GameInput = SignsOfLife.GameInput;

namespace SignsOfLife.Entities
{
    partial class PlayerEntity : RiggedEntity, IDisposable
    {
        /// <summary>
        /// Runs only while _stomachBurst is set, and pins the tendril animation to the stomach bone
        /// each frame. It mirrors the scale by facing, offsets the position from the bone and
        /// copies the bone's rotation before advancing the animator.
        /// </summary>
        public void HandleParasiticTendrils(GameTime gameTime)
        {
            if (_stomachBurst)
            {
                // Facing and scale sign are tied: flipped gives x scale +1 and unflipped gives -1.
                if (IsFlipped == true)
                    _tendrilAnimator.Scale = new Vector2(1, 1);
                else
                    _tendrilAnimator.Scale = new Vector2(-1, 1);


                _tendrilAnimator.Position = GetGlobalBonePosition("man_stomach", new Vector2(-5, 0));

                int boneIndex = _animationPlayer.GetBoneTransformIndex("man_stomach");
                // A missing bone gives an index outside the array, so the range check skips the
                // rotation copy, and the animator keeps whatever rotation it had last.
                if (boneIndex >= 0 && boneIndex < _animationPlayer.BoneTransformations.Length)
                {
                    Demina.BoneTransformation boneTransformation = _animationPlayer.BoneTransformations[boneIndex];
                    _tendrilAnimator.Rotation = boneTransformation.Rotation;
                    // The bone rotation is negated when unflipped to match the -1 x scale set
                    // above; otherwise the tendrils would turn against the body.
                    if(IsFlipped == false) {
                        _tendrilAnimator.Rotation *= -1;
                    }
                
                }
                // The animator is given elapsed time in milliseconds as a float.
                _tendrilAnimator.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
            }
        }

        /// <summary>
        /// Extra regen a charged battery provides, clamped so it is never negative. Example:
        /// powered 5/s and base 3/s give 2/s; base 6/s against powered 5/s gives 0.
        /// </summary>
        public float GetBatteryDrainRate() {
            return Math.Max(XML.Config.PlayerConfig.BasePoweredEnergyRegenPerSecond -
                            XML.Config.PlayerConfig.BaseEnergyRegenPerSecond, 0);
        }

        /// <summary>
        /// The powered rate applies only when the battery is a NewBattery with charge above zero.
        /// Any other battery type, or no battery (the is check is false for null), gets the base
        /// rate.
        /// </summary>
        public float GetBaseEnergyRegenRate() {
            if (this.Equipment.Battery is NewBattery &&
                (this.Equipment.Battery as NewBattery).BatteryCharge > 0)
            {
                return XML.Config.PlayerConfig.BasePoweredEnergyRegenPerSecond;
            }
            else {
                return XML.Config.PlayerConfig.BaseEnergyRegenPerSecond;
            }
        }

        public float GetAdditionalEnergyRegenRate()
        {
            return LivingEntityStatusEffects.EnergyRegenAdditive;
        }

        /// <summary>
        /// Sum of the battery-dependent base rate and the additive status-effect bonus, e.g. 3 +
        /// 1.5 = 4.5 per second.
        /// </summary>
        public float GetTotalEnergyRegenRate()
        {
            return GetBaseEnergyRegenRate() + GetAdditionalEnergyRegenRate();
        }

        /// <summary>
        /// Checks status-effect side effects each call: stacked fullness triggers a stomach burst,
        /// and high parasite growth drives a random jiggle timer.
        /// </summary>
        private void UpdateAdditionalStatusEffectBehavior(GameTime gameTime) {
       
            //Calculate number of "Ridiculously Full" buffs a player has.
            int ridiculouslyFullCount = 0;
            foreach (StatusEffect effect in _statusEffects) {
                if (effect.EffectType == StatusEffectType.RIDICULOUSLY_FULL) {
                    ridiculouslyFullCount++;
                }
            }

            //Make a mega burp if there are more than 1 ridiculously full
            //potions
            if (ridiculouslyFullCount > 1) {
                InitiateStomachBurst();
            }

            // Above 0.9 growth the jiggle delay counts down by elapsed milliseconds, and on about
            // 2% of calls it is reset.
            if (this.LivingEntityStatusEffects._parasiteGrowthLevel > 0.9)
            {
                if (_jiggleDelayMS > 0) {
                    _jiggleDelayMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
                }

                if (MathUtils.random.NextDouble() < 0.02) {
                    // NextDouble is in [0, 1), so the new delay falls in [100, 200) ms.
                    this._jiggleDelayMS = MathUtils.random.NextDouble() * 100 + 100;
                }

            }         
        }

        /// <summary>
        /// Handler for behaviors received from the network; only STOMACH_BURST has an effect, and
        /// it plays locally without being sent on again.
        /// </summary>
        public void ReceivedPlayerBehavior(LivingEntityBehavior behavior)
        {
            if (behavior == LivingEntityBehavior.STOMACH_BURST)
            {
                DoStomachBurst();
            }
        }

        /// <summary>
        /// Local trigger: the behavior is sent to other clients first, then played on this one, so
        /// every client runs the same burst animation.
        /// </summary>
        public void InitiateStomachBurst()
        {
            SteamNetworkClient.SendPlayerBehavior(this, LivingEntityBehavior.STOMACH_BURST);
            DoStomachBurst();
        }

        public void ReceivedStomachBurst()
        {
            DoStomachBurst();
        }

        /// <summary>
        /// Forces the burst death animation with a 0.25 transition and marks it as an override,
        /// which blocks facing changes in HandleRealPlayer and keeps DisruptTime raised in
        /// HandleState.
        /// </summary>
        private void DoStomachBurst()
        {
            this._animationPlayer.TransitionToAnimation("dieStomachBurst", 0.25f);
            this._playingOverrideAnimation = true;
            this._overrideTimeout = 10000;
        }

        /// <summary>
        /// Recomputes maximums and base regen rates from config plus current status-effect
        /// modifiers; current values are not clamped here when a maximum drops.
        /// </summary>
        void UpdateConfigValues()
        {
            float timeResourcePlus = 0;

            MaxHealth = XML.Config.PlayerConfig.BaseHealth + this.LivingEntityStatusEffects.MaxHealthMod;

            MaxEnergy = XML.Config.PlayerConfig.BaseEnergy + this.LivingEntityStatusEffects.MaxEnergyMod + timeResourcePlus;
            BaseEnergyRegenRatePerSecond = XML.Config.PlayerConfig.BaseEnergyRegenPerSecond;

            MaxStamina = XML.Config.PlayerConfig.BaseStamina + this.LivingEntityStatusEffects.MaxStaminaMod;
            BaseStaminaRegenRatePerSecond = XML.Config.PlayerConfig.BaseStaminaRegenPerSecond;
            BaseShieldStaminaRegenRatePerSecond = XML.Config.PlayerConfig.BaseShieldStaminaRegenPerSecond;

            // Alien energy capacity grows with EarnedAlienEnergy, not with status effects.
            MaxAlienEnergy = XML.Config.PlayerConfig.BaseAlienEnergy + EarnedAlienEnergy;

            MinJumpHeight = XML.Config.PlayerConfig.BaseMinJumpHeight;
            JumpHeight = XML.Config.PlayerConfig.BaseMaxJumpHeight;
        }

        public bool IsXeniteInfused() {
            return LivingEntityStatusEffects.XeniteInfused;
        }

        /// <summary>
        /// While sitting, the player is glued to the mount each frame instead of using normal
        /// movement; every other state defers to the base class.
        /// </summary>
        protected override void HandleMovementState(GameTime gameTime, Map map, Vector2 curLoc)
        {
            if (MovementState == MovementState.SITTING) {


                // Losing the mount while sitting stands the player up and skips the positioning
                // below.
                if (EntityMountedOn == null) {
                    Stand();
                    return;
                }

                float desiredX;
                // The mount's use offset is measured from whichever side it faces. Example
                // flipped: mount X 200, width 60, offset 10, player width 40 gives 200 + 60 - 10 -
                // 40 = 210, so the player's right edge sits 10 in from the mount's right edge.
                if (EntityMountedOn.IsFlipped) {
                    desiredX = (EntityMountedOn.X + EntityMountedOn.Width - EntityMountedOn.UseAnimationOffset.X) - this.Width;
                }
                else {
                    desiredX = EntityMountedOn.X + EntityMountedOn.UseAnimationOffset.X;
                }

                // The seated player faces the opposite way from the mount's flip flag.
                this.IsFlipped = !EntityMountedOn.IsFlipped;

                this.X = desiredX;
                // Display coordinates are snapped along with the real ones so the drawn position
                // does not lag behind the seat.
                this.DisplayX = desiredX;
                // Aligns bottom edges: a mount at Y 100 and height 40 with a player height of 110
                // gives Y = 100 - 70 = 30, so both bottoms are at 140.
                this.Y = EntityMountedOn.Y - (this.Height - EntityMountedOn.Height);
                this.DisplayY = this.Y;
                this.VelX = 0;
                this.VelY = 0;
            }
            else {
                base.HandleMovementState(gameTime, map, curLoc);
            }
        }

        void UpdateChatLines(GameTime gameTime) {
            // Iterates backwards so RemoveAt does not shift unvisited lines and skip one.
            for (int i = ChatLines.Count - 1; i >= 0; i--)
            {
                PlayerChatLine line = ChatLines[i];
                // Each line is told whether the HUD is taking chat input, then dropped once its
                // time runs out.
                line.Update(gameTime, SpaceGame._hud.TakingChatInput);
                if (line.TimeRemaining <= 0)
                {
                    ChatLines.RemoveAt(i);
                    continue;
                }
            }
        }

        /// <summary>
        /// Marks a player stale when no position update has arrived from a remote server for
        /// NETWORK_RELEVANCE_SECONDS.
        /// </summary>
        void HandleNetworkRelevance()
        {
            // Without a remote server every player is relevant, and the timestamp is refreshed so
            // the gap starts at zero if a connection begins later.
            if (NetworkUtils.IsConnectedToRemoteServer == false) {
                this.LastSpatialUpdateFromServerTicks = SpaceGame._ticks;
                this.IsRelevantNetworked = true;
                return;
            }

            // The tick difference goes into TimeSpan's 100-nanosecond tick constructor before
            // TotalSeconds is compared.
            TimeSpan timeSinceLastPositionMessage = new TimeSpan(SpaceGame._ticks - this.LastSpatialUpdateFromServerTicks);
            if (timeSinceLastPositionMessage.TotalSeconds > NETWORK_RELEVANCE_SECONDS)
            {
                // The log line is written only on the transition to irrelevant, not every frame
                // after.
                if (this.IsRelevantNetworked)
                {
                    Logger.Echo("Player: " + Steamworks.SteamFriends.GetFriendPersonaName(this.SteamID) + " no longer relevant");
                }

                this.IsRelevantNetworked = false;
            }
            else
            {
                if (this.IsRelevantNetworked == false)
                {
                    // On becoming relevant again the drawn position jumps to the current one
                    // instead of gliding from where it went stale.
                    this.DisplayPos = this.Pos;
                    Logger.Echo("Player: " + Steamworks.SteamFriends.GetFriendPersonaName(this.SteamID) + " now relevant");
                }

                this.IsRelevantNetworked = true;
            }
        }

        /// <summary>
        /// Centres the screen rectangle on the player, then grows a buffer rectangle by 500 on each
        /// side. Example: width 1920 gives a buffer width of 2920 starting 500 left of the screen
        /// edge.
        /// </summary>
        public void UpdateScreenBounds() {
            this.ScreenBounds.X = (int)(this.CurGlobalCenter.X - (this.ScreenBounds.Width / 2));
            this.ScreenBounds.Y = (int)(this.CurGlobalCenter.Y - (this.ScreenBounds.Height / 2));
            this.ScreenBoundsWithBuffer.X = this.ScreenBounds.X - 500;
            this.ScreenBoundsWithBuffer.Y = this.ScreenBounds.Y - 500;
            this.ScreenBoundsWithBuffer.Width = this.ScreenBounds.Width + 1000;
            this.ScreenBoundsWithBuffer.Height = this.ScreenBounds.Height + 1000;
        }

        /// <summary>
        /// Vertical animation offsets per gender; both differ by 53 between standing and crouched,
        /// the same 53 that HandleState uses when testing whether a crouched player has room to
        /// stand.
        /// </summary>
        void SetCrouchOffset(bool crouch) {

            if (_playerGender == PlayerGender.MALE)
            {
                if (crouch)
                {
                    _animationOffsetY = 3;
                }
                else
                {
                    _animationOffsetY = 56;
                }
            }
            else
            {
                if (crouch)
                {
                    _animationOffsetY = 0;
                }
                else
                {
                    _animationOffsetY = 53;
                }
            }
        }

        /// <summary>
        /// Points every active bone-name field at the male bone names; other code looks up bones
        /// through these active fields.
        /// </summary>
        public void UpdateBoneNames(PlayerGender animationGender) {

            _headBoneName = _maleHeadBoneName;
            _backThighBoneName = _maleBackThighBoneName;
            _backLowerLegBoneName = _maleBackLowerLegBoneName;
            _pelvisBoneName = _malePelvisBoneName;
            _backBoneName = _maleBackBoneName;
            _frontThighBoneName = _maleFrontThighBoneName;
            _frontLowerLegBoneName = _maleFrontLowerLegBoneName;
            _backUpperArmBoneName = _maleBackUpperArmBoneName;
            _backForearmBoneName = _maleBackForearmBoneName;
            _frontUpperArmBoneName = _maleFrontUpperArmBoneName;
            _frontForearmBoneName = _maleFrontForearmBoneName;
            _ribcageBoneName = _maleRibcageBoneName;
            _stomachBoneName = _maleStomachBoneName;
            _neckBoneName = _maleNeckBoneName;
            _backFootBoneName = _maleBackFootBoneName;
            _frontFootBoneName = _maleFrontFootBoneName;
            _backHandBoneName = _maleBackHandBoneName;
            _frontHandBoneName = _maleFrontHandBoneName;
        }

        void UpdateNewAnimationSystem(GameTime gameTime) {
          
        }

        /// <summary>
        /// Base damage handling runs first; shield stamina cost and flinch animations apply only
        /// under the old animation system.
        /// </summary>
        public override void Damaged(float damage, Vector2 collisionPoint, Demina.Bone bone)
        {
            base.Damaged(damage, collisionPoint, bone);

            if (_newAnimationSystem == false)
            {
                Shield shield = GetUsingShield();
                // Blocking costs stamina only when the rig was actually hit. Example: damage 20,
                // DamageModifier 2, cost percent 1 and multiplier 1.5 give 20 / 2 * 1 * 1.5 = 15
                // stamina, and half grace applies if that empties it.
                if (shield != null && shield.IsBlocking() && this._justHitRig)
                {
                    shield.PlayHit(collisionPoint);

                    float damageAfterShield = damage / shield.DamageModifier;
                    damageAfterShield *= LivingEntityStatusEffects.MeleeStaminaCostPercent;

                    // Zero or negative damage costs no stamina even while blocking.
                    if(damage > 0)
                        AdjustStamina((-damageAfterShield) * shield.StaminaBlockCostMultiplier, true, true, true);
                }

                // A block from combat idle plays the shield flinch; otherwise a plain flinch needs
                // more than 5 damage, no override animation, no transition in progress and not
                // already flinching.
                if (shield != null && shield.IsBlocking() && this._animationPlayer.CurrentAnimation == "combatIdle" && this._justHitRig)
                {
                    this._animationPlayer.TransitionToAnimation("shieldFlinch", 1 / 8f);
                }
                else if (!_playingOverrideAnimation && this._animationPlayer.Transitioning == false && this._animationPlayer.CurrentAnimation != "flinch"
                    && damage > 5)
                {
                    this._animationPlayer.TransitionToAnimation("flinch", 1 / 8f);
                }
            }
        }

        public override void DamagedByEntity(DynamicEntity entityDamager)
        {
            base.DamagedByEntity(entityDamager);

            // Every pet is retargeted at the attacker, replacing whatever target it had.
            foreach (LivingEntity pet in this.Pets)
            {
                pet.Target = entityDamager;
            }
        }

        /// <summary>
        /// The wrist light button acts as both toggle and momentary switch: pressing toggles at
        /// once, and releasing after 200 ms or more toggles back if the light is on. A 100 ms tap
        /// therefore leaves it on, while a 500 ms hold turns it off on release.
        /// </summary>
        void HandleWristLight(GameTime gameTime, Map map)
        {
            if (HoldingLight)
            {
                if (_wasHoldingLight == false)
                {
                    _wasHoldingLight = true;
                    AudioHandler.PlayPositionalSoundFX("ArrowButton", CurGlobalCenter);
                    NewHUD.ToggleLight();
                }
                // Hold time accumulates only while held and is reset on release.
                _holdingLightTime += gameTime.ElapsedGameTime.TotalMilliseconds;
            }
            else
            {
                if (_wasHoldingLight && _holdingLightTime >= 200 && NewHUD.IsLightOn())
                {
                    AudioHandler.PlayPositionalSoundFX("ArrowButton", CurGlobalCenter);
                    NewHUD.ToggleLight();
                }
                _holdingLightTime = 0;
                _wasHoldingLight = false;
            }

            // Light is emitted each frame from _laserGlobalCenter while the toggled-on flag is
            // set.
            if (_lightToggledOn)
            {
                _wristLight.EmitLight(gameTime, this, _laserGlobalCenter);
            }
        }

        /// <summary>
        /// The grab laser only updates or stops when the button was already down last frame;
        /// nothing runs on the frame it is first pressed.
        /// </summary>
        void HandleGrabLaser(GameTime gameTime, Map map)
        {
            if (SpaceGame._playerEntity._grabLaser == null)
                return;

            if (_wasMiddleMouseButtonDown)
            {
                if (MiddleMouseDown)
                {                   
                    _grabLaser.PrimaryAttackUpdate(gameTime, this);
                }
                else
                {
                    _grabLaser.PrimaryAttackStop(this);
                }
            }

            // Stores this frame's button state for the next frame's edge check.
            _wasMiddleMouseButtonDown = MiddleMouseDown;
        }

        /// <summary>
        /// Full edge handling for the grapple: start on press, update while held, stop on release.
        /// </summary>
        void HandleGrappleLaser(GameTime gameTime, Map map) {

            if (SpaceGame._playerEntity._grappleLaser == null)
                return;

            if (_wasGrappleButtonDown)
            {
                if (GrappleButtonDown)
                {
                    _grappleLaser.PrimaryAttackUpdate(gameTime, this);
                }
                else
                {
                    _grappleLaser.PrimaryAttackStop(this);
                }
            }
            else
            {
                if (GrappleButtonDown) {
                    _grappleLaser.PrimaryAttackStart(this);
                }
            }

            // Stores this frame's button state so the next frame can tell press, hold and release
            // apart.
            _wasGrappleButtonDown = GrappleButtonDown;
        }

        void HandleWristScanner(GameTime gameTime, Map map)
        {
            // The ore scan emits every frame the button is held, provided a scanner exists.
            if (HoldingOreScan)
            {
                if (_wristScanner != null)
                    _wristScanner.EmitMineralScanner(gameTime, this);
            }

            if (HoldingMap)
            {
                _wasHoldingMap = true;
                _holdingScannerTime += gameTime.ElapsedGameTime.TotalMilliseconds;
            }
            else
            {
                // Releasing the map button after a hold of 200 ms or more turns the map off;
                // shorter taps leave _mapToggledOn as it was.
                if (_wasHoldingMap && _holdingScannerTime >= 200)
                {
                    _mapToggledOn = false;
                }
                _holdingScannerTime = 0;
                _wasHoldingMap = false;
            }
        }
   
        void UpdateInventoryItems(GameTime gameTime)
        {
            // Backwards iteration lets dead items be removed by index without skipping the next
            // one.
            for (int i = this._inventory.Contents.Count - 1; i >= 0; i--)
            {
                InventoryItem item = this._inventory.Contents[i];
                item.UpdateInInventory(gameTime);

                if (item.IsDead)
                {
                    this._inventory.RemoveFromContentsSafe(item, i);
                    continue;
                }
            }
        }

        /// <summary>
        /// Counts the war and combo-failure timers down by frame time, clamping at zero, and clears
        /// Downed once disruption has ended.
        /// </summary>
        protected override void HandleTimers(GameTime gameTime) {
            base.HandleTimers(gameTime);

            if (WarTime > 0)
            {
                // TimeSpan.Milliseconds is only the 0–999 millisecond component, which matches the
                // full elapsed time for frames shorter than a second.
                WarTime -= gameTime.ElapsedGameTime.Milliseconds;
                if (WarTime < 0)
                {
                    WarTime = 0;
                }
            }

            if (ComboFailureTime > 0)
            {
                ComboFailureTime -= gameTime.ElapsedGameTime.Milliseconds;
                if (ComboFailureTime < 0)
                {
                    ComboFailureTime = 0;
                }
            }

            if (this.DisruptTime <= 0)
            {
                this.Downed = false;
            }
        }

        /// <summary>
        /// Mounted players ignore move-to-entity requests.
        /// </summary>
        public override void MoveToEntityDynamic(Entity targetEntity)
        {
            if (this.IsMounted == true) return;
          
            base.MoveToEntityDynamic(targetEntity);
        }

        /// <summary>
        /// Mounted players ignore move-to-prefab requests.
        /// </summary>
        public override void MoveToStaticPrefab(StaticPrefab staticPrefab)
        {
            if (this.IsMounted == true) return;
        
            base.MoveToStaticPrefab(staticPrefab);
        }

        /// <summary>
        /// Picks the local player's facing and whether it is turned against its movement, then
        /// derives IsFlipped. The switch and turn flags are cleared first so they describe this
        /// frame only.
        /// </summary>
        void HandleRealPlayer() {
            this._switchedSides = false;
            this._turned = false;

            Vector2 mousePos = new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);

            // Facing is frozen while dying, mounted, in a vehicle, rolling, disrupted or playing
            // an override animation.
            if (Dying == false && IsMounted == false && _playingOverrideAnimation == false && CurVehicle == null && DisruptTime <= 0 && this._rolling == false)
            {
                // During automatic movement to an entity, facing follows horizontal velocity, and
                // zero velocity keeps the old facing. This branch does not set _switchedSides.
                if (MovementState == MovementState.MOVE_TO_ENTITY_DYNAMIC)
                {
                    if (VelX < 0)
                    {
                        FacingLeft = true;
                        _turned = true;

                        // _turned ends true only when facing left while Direction is 1, i.e. the
                        // player backpedals.
                        if (_direction != 1)
                        {
                            _turned = false;
                        }
                    }
                    else if (VelX > 0)
                    {
                        FacingLeft = false;
                        if (_direction == -1)
                        {
                            _turned = true;
                        }
                    }
                }
                else if (GameInput.ControlState == ControlState.MOUSE_AND_KEYBOARD)
                {
                    // With mouse and keyboard, facing follows which half of the screen the cursor
                    // is in, using screen pixels.
                    if (mousePos.X < SpaceGame.SCREEN_WIDTH / 2)
                    {
                        if (!_facingLeft)
                        {
                            _switchedSides = true;
                        }
                        FacingLeft = true;
                        _turned = true;

                        if (_direction != 1)
                        {
                            _turned = false;
                        }
                    }
                    else
                    {
                        if (_facingLeft)
                        {
                            _switchedSides = true;
                        }
                        FacingLeft = false;
                        if (_direction == -1)
                        {
                            _turned = true;
                        }
                    }
                }
                else
                {
                    Steamworks.ControllerAnalogActionData_t aimActionData = SteamHandler.GetAnalogActionDataByBindableAction(BindableAction.AIM);
                    
                    // With a controller, an idle aim stick makes facing follow velocity; standing
                    // still returns early, keeping the facing and leaving _justFlipped untouched.
                    if (GameInput.MovedAimRecently <= 0)
                    {              
                        if (Math.Abs(VelX) > 0)
                        {
                            if (VelX < 0)
                            {
                                if (!_facingLeft)
                                {
                                    _switchedSides = true;
                                }
                                FacingLeft = true;
                                _turned = true;

                                if (_direction != 1)
                                {
                                    _turned = false;
                                }
                            }
                            else
                            {
                                if (_facingLeft)
                                {
                                    _switchedSides = true;
                                }
                                FacingLeft = false;
                                if (_direction == -1)
                                {
                                    _turned = true;
                                }
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else if (aimActionData.x < SteamHandler._aimOrigin.X)
                    {
                        if (!_facingLeft)
                        {
                            _switchedSides = true;
                        }
                        FacingLeft = true;
                        _turned = true;

                        if (_direction != 1)
                        {
                            _turned = false;
                        }
                    }
                    else if (aimActionData.x > SteamHandler._aimOrigin.X)
                    {
                        if (_facingLeft)
                        {
                            _switchedSides = true;
                        }
                        FacingLeft = false;
                        if (_direction == -1)
                        {
                            _turned = true;
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                this._justFlipped = false;
                bool oldIsFlipped = IsFlipped;
                // IsFlipped starts from Direction and is inverted when turned, so it ends equal to
                // facing left. Example: Direction 1 and facing left set _turned, giving false,
                // then true.
                IsFlipped = this.Direction == -1;

                if (this._turned)
                {
                    IsFlipped = !IsFlipped;
                }

                // _justFlipped is set only on the frame IsFlipped actually changes.
                if (oldIsFlipped != IsFlipped)
                {
                    this._justFlipped = true;
                }
            }
        }

        /// <summary>
        /// Remote players get the same turned and flip rule, driven by FacingLeft and Direction
        /// instead of local input.
        /// </summary>
        void HandleRemotePlayer()
        {
            bool oldTurned = this._turned;

            _turned = false;

            Vector2 mousePos = new Vector2(GlobalMouseX, GlobalMouseY);

            if (Dying == false && IsMounted == false && _playingOverrideAnimation == false)
            {
                if (FacingLeft)
                {
                    if (_direction == 1)
                    {
                        _turned = true;
                    }
                    else
                    {
                        _turned = false;
                    }
                }
                else
                {

                    if (_direction == -1)
                    {
                        _turned = true;
                    }
                }

                IsFlipped = this.Direction == -1;

                if (this._turned)
                {
                    IsFlipped = !IsFlipped;
                }

                // When the turned state changes, head and held-item rotations jump straight to
                // their targets instead of keeping values from the old facing.
                if (oldTurned != this._turned)
                {
                    HoldRotation = DestHoldRotation;
                    HeadRotation = DestHeadRotation;
                }
            }
        }

        /// <summary>
        /// Exhausted while the exhaust timer is still above zero.
        /// </summary>
        public bool IsExhausted()
        {
            if (_staminaExhaustTimeMS > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// In regen delay while the delay timer is still above zero.
        /// </summary>
        public bool IsInStaminaRegenDelay()
        {
            if (_staminaRegenDelayTimeMS > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies a stamina change, clamps it to 0..MaxStamina, and may start exhaustion and a
        /// regen delay.
        /// </summary>
        public void AdjustStamina(float staminaAdjustment, bool canTriggerExhaust = true, bool canTriggerRegenDelay = true, bool giveHalfGrace = false)
        {
            // The pre-change value is kept for the half-grace test.
            float _curStaminaCopy = _curStamina;

            _curStamina += staminaAdjustment;

            // Exhaustion can start only when the change would take stamina below zero.
            if (_curStamina < 0)
            {
                _curStamina = 0;

                
                float absStaminaAdjustment = -staminaAdjustment;
                // half of stamina adjustment amount is greater than the remaining stamina,
                //  so give the player some grace for running out of stamina
                bool shouldGiveExhaust = true;

                // With half grace, a cost only exhausts if half of it exceeds what was left.
                // Example: 30 stamina and cost 50 gives 25 ≤ 30, so stamina is 0 with no
                // exhaustion; a cost of 70 gives 35 > 30 and exhausts.
                if (giveHalfGrace)
                {
                    shouldGiveExhaust = false;

                    if (absStaminaAdjustment / 2 > _curStaminaCopy)
                    {
                        shouldGiveExhaust = true;
                    }
                }

                if (canTriggerExhaust & shouldGiveExhaust)
                {
                    _staminaExhaustTimeMS = XML.Config.PlayerConfig.StaminaExhaustTimeMS;
                }
            }

            // The regen delay restarts on any call that allows it, including gains, not only on
            // costs.
            if (canTriggerRegenDelay)
            {
                _staminaRegenDelayTimeMS = XML.Config.PlayerConfig.StaminaConsumptionRegenDelayMS;
            }

            // The maximum is clamped last, so gains cannot overfill stamina.
            if (_curStamina > MaxStamina)
            {
                _curStamina = MaxStamina;
            }
        }

        /// <summary>
        /// Turns this frame's input flags into movement: Direction, isMoving, isRunning, isCrouched
        /// and Speed, or ghost and grav-lift velocity. It also sets the attack flags and holds
        /// DisruptTime during override animations.
        /// </summary>
        public void HandleState()
        {
            // Cleared every call so only this frame's input sets them.
            isMoving = false;
            isRunning = false;

            if (MovingLeft || MovingRight)
            {
                // A movement key while mounted stands the player up unless BlockStand is set, and
                // gives no Direction that frame.
                if (IsMounted)
                {
                    if (!BlockStand)
                    {
                        this.Stand();
                    }
                }
                else
                {
                    if (MovingLeft)
                    {
                        Direction = -1;
                        isMoving = true;
                    }
                    // With both keys held, the right check runs second, so Direction ends at 1.
                    if (MovingRight)
                    {
                        Direction = 1;
                        isMoving = true;
                    }
                }
            }
            else
            {
                isMoving = false;
            }

            if (HeldItem is MeleeWeapon)
            {
                MeleeWeapon heldMeleeWeapon = HeldItem as MeleeWeapon;
                // A melee weapon that blocks movement stops walking on the ground while its hold
                // animation is anything other than "hold" or the default idle.
                if (heldMeleeWeapon.BlocksMovementWhileAttacking && heldMeleeWeapon.GetHoldAnimationPlayer().CurrentAnimation != "hold" &&
                    heldMeleeWeapon.GetHoldAnimationPlayer().CurrentAnimation != _defaultIdleString && IsOnGround())
                {
                    isMoving = false;
                }
            }

            Tile tileStandingOn = GetTileStandingOn();

            // Ghost mode skips physics: velocity is zeroed and X/Y move directly, then Moved is
            // called.
            if (GhostModeEnabled)
            {
                VelX = 0;
                VelY = 0;

                // The multiplier starts at 2, tripling for run and again for space, up to 18.
                // Example: speed 100, 16 ms, run and space give 0.016 * 100 * 18 = 28.8 units.
                float mod = 2;

                if (HoldingRun) {
                    mod *= 3;
                }

                if (HoldingSpace) {
                    mod *= 3;
                }

                if (HoldingClimb)
                {
                    Y -= (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * _ghostVerticalSpeed * mod);
                }
                if (HoldingDown)
                {
                    Y += (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * _ghostVerticalSpeed * mod);
                }
                // Horizontal ghost movement also uses the vertical speed, so both axes move at the
                // same rate.
                if (MovingLeft)
                {
                    X -= (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * _ghostVerticalSpeed * mod);
                }
                if (MovingRight)
                {
                    X += (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * _ghostVerticalSpeed * mod);
                }

                Moved(_map, true);
            }
            else {

                // Grav-lift motion applies when a lift is at the player's centre and the player is
                // over air or holding climb or space.
                if (Map.IsGravLiftAtPoint(this.CurGlobalCenter) && (tileStandingOn.IsAir() || HoldingClimb || HoldingSpace) )
                {
                    
                    float pushForce = 8;
                    float dampingForce = 12;

                    if (HoldingSpace || HoldingClimb)
                    {
                        // Up input with Down held brakes the vertical lift velocity toward zero
                        // instead of pushing.
                        if (HoldingDown)
                        {
                            //Move to 0
                            if (_gravLiftVel.Y > 0)
                            {
                                // Each braking step subtracts dampingForce * seconds and clamps at
                                // zero to avoid overshoot. Example: 0.1 with damping 12 over 16 ms
                                // would reach -0.092, so it stops at 0.
                                _gravLiftVel.Y -= (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * dampingForce);
                                if (_gravLiftVel.Y < 0)
                                {
                                    _gravLiftVel.Y = 0;
                                }
                            }

                            if (_gravLiftVel.Y < 0)
                            {
                                _gravLiftVel.Y += (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * dampingForce);
                                if (_gravLiftVel.Y > 0)
                                {
                                    _gravLiftVel.Y = 0;
                                }
                            }
                        }
                        else
                        {
                            // Up input accelerates upward by pushForce per second; VelY is set
                            // non-zero so the zero-velocity reset below does not wipe the lift
                            // speed.
                            _gravLiftVel.Y -= (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * pushForce);
                            VelY = -5.0f;
                        }
                    }
                    else if (HoldingDown)
                    {
                        // Down alone accelerates downward in the same way, with a positive VelY.
                        _gravLiftVel.Y += (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * pushForce);
                        VelY = 5.0f;
                    }
                    else
                    {
                        //Move to 0
                        if (_gravLiftVel.Y > 0)
                        {
                            _gravLiftVel.Y -= (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * dampingForce);
                            if (_gravLiftVel.Y < 0)
                            {
                                _gravLiftVel.Y = 0;
                            }
                        }

                        if (_gravLiftVel.Y < 0)
                        {
                            _gravLiftVel.Y += (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * dampingForce);
                            if (_gravLiftVel.Y > 0)
                            {
                                _gravLiftVel.Y = 0;
                            }
                        }

                    }

                    // Left and right together cancel, braking horizontal lift velocity toward
                    // zero.
                    if (MovingLeft && MovingRight)
                    {
                        if (_gravLiftVel.X > 0)
                        {
                            _gravLiftVel.X -= (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * dampingForce);
                            if (_gravLiftVel.X < 0)
                            {
                                _gravLiftVel.X = 0;
                            }
                        }

                        if (_gravLiftVel.X < 0)
                        {
                            _gravLiftVel.X += (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * dampingForce);
                            if (_gravLiftVel.X > 0)
                            {
                                _gravLiftVel.X = 0;
                            }
                        }
                    }
                    else if (MovingLeft)
                    {
                        _gravLiftVel.X -= (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * pushForce);
                        VelX = -5.0f;
                    }
                    else if (MovingRight)
                    {
                        _gravLiftVel.X += (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * pushForce);
                        VelX = 5.0f;
                    }
                    else {
                        if (_gravLiftVel.X > 0)
                        {
                            _gravLiftVel.X -= (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * dampingForce);
                            if (_gravLiftVel.X < 0)
                            {
                                _gravLiftVel.X = 0;
                            }
                        }

                        if (_gravLiftVel.X < 0)
                        {
                            _gravLiftVel.X += (float)((SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000) * dampingForce);
                            if (_gravLiftVel.X > 0)
                            {
                                _gravLiftVel.X = 0;
                            }
                        }
                    }

                    // Whenever VelY is exactly zero at this point, the vertical lift velocity is
                    // cleared.
                    if (VelY == 0)
                    {
                        _gravLiftVel.Y = 0;
                    }

                    if (VelX == 0)
                    {
                        _gravLiftVel.X = 0;
                    }

                    // Lift velocity replaces the entity velocity outright.
                    VelX = _gravLiftVel.X;
                    VelY = _gravLiftVel.Y;
                }
                else {
                    // Leaving the lift drops its stored velocity, so re-entering starts from rest.
                    _gravLiftVel = Vector2.Zero;

                    if (RecentlyOnGround())
                    {
                        _canJump = true;
                    }

                    if (!IsMounted && !_playingOverrideAnimation)
                    {
                        // Jump
                        if (HoldingSpace && this._rolling == false)
                        {

                            _wasHoldingSpace = true;

                            // Jumping needs no disruption and recent ground contact; holding space
                            // calls Jump whenever both hold.
                            if (DisruptTime <= 0)
                            {
                                if (RecentlyOnGround())
                                {
                                    _canJump = false;
                                    this.Jump();
                                    SendStateUpdate = true;
                                }
                            }
                        }
                        else
                        {
                            bool allowSpaceShortenJump = true;
                            if (this.Equipment.Back is XenoidDoubleJumpBackpack && (this.Equipment.Back as XenoidDoubleJumpBackpack)._doubleJumpAvailable == false)
                            {
                                allowSpaceShortenJump = false;
                            }

                            // Releasing space caps upward speed at MinJumpHeight, so short taps
                            // give short jumps. Example: VelY -12 with MinJumpHeight 6 becomes -6.
                            // This is skipped while a double-jump backpack has its double jump
                            // spent.
                            if (allowSpaceShortenJump && _wasHoldingSpace && VelY < -MinJumpHeight)
                            {
                                VelY = -MinJumpHeight;
                            }

                        }

                        bool canRun = true;

                        // Per-frame run cost = status percent * drain per second * seconds.
                        // Example: 1 * 20 * 0.016 = 0.32 stamina.
                        float runStaminaCost = LivingEntityStatusEffects.MovementStaminaCostPercent * XML.Config.PlayerConfig.StaminaDrainPerSecond_Run * (float)(SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000);
                        if (IsExhausted())
                        {                           
                            canRun = false;
                        }

                        if (Stamina <= 0)
                        {
                            canRun = false;
                        }

                        //RUN
                        if (canRun && (HoldingRun && !isCrouched))
                        {

                            // Stamina is drained only while a movement key is held. Running can
                            // cause exhaustion but does not restart the regen delay.
                            if (MovingLeft || MovingRight)
                            {
                                AdjustStamina(-runStaminaCost, true, false);
                            }

                              isRunning = true;

                            if (_turned)
                            {
                                // Backpedalling uses the slower run speeds. Encumbrance states
                                // other than NORMAL and HEAVY leave Speed unchanged.
                                switch (this.Equipment.EncumberedState)
                                {
                                    case EncumberedState.NORMAL:
                                        Speed = BACKPEDAL_RUN_SPEED;
                                        break;
                                    case EncumberedState.HEAVY:
                                        Speed = HEAVY_BACKPEDAL_RUN_SPEED;
                                        break;
                                }
                            }
                            else
                            {
                                switch (this.Equipment.EncumberedState)
                                {
                                    case EncumberedState.NORMAL:
                                        Speed = RUN_SPEED;
                                        break;
                                    case EncumberedState.HEAVY:
                                        Speed = HEAVY_RUN_SPEED;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Rolling counts as running; in the air Speed keeps its previous
                            // value.
                            if (_rolling)
                            {
                                isRunning = true;
                            }
                            else if (_isOnGround)
                            {
                                isRunning = false;
                                if (!IsExhausted())
                                {
                                    Speed = WALK_SPEED;
                                }
                                else
                                {
                                    Speed = EXHAUSTED_WALK_SPEED;
                                }
                            }                   
                        }

                        // Crouching needs ground contact, no roll, and no jump or jump-start
                        // animation current or transitioning in.
                        if (HoldingCrouch && !_rolling && IsOnGround()
                            && _animationPlayer.CurrentAnimation != "jump" && _animationPlayer.TransitionAnimation != "jump" &&
                            _animationPlayer.CurrentAnimation != "jumpBegin" && _animationPlayer.TransitionAnimation != "jumpBegin")
                        {
                            isCrouched = true;
                            Speed = CROUCH_WALK_SPEED;

                            Vector2 testLocation = new Vector2(X, Y);
                        }
                        else
                        {
                            // Standing up needs room: the body must fit 53 units higher and not be
                            // in the crouching dismount animation; otherwise the player stays
                            // crouched.
                            Vector2 snapLocation = new Vector2(X, Y - 53);
                            if (Physics.CanEntityFit(snapLocation, _map, Width, Height, this) && _animationPlayer.CurrentAnimation != "ladderCrouchingDismountAbove")
                            {
                                isCrouched = false;
                                if (isRunning)
                                {
                                    if (_turned)
                                    {
                                        switch (this.Equipment.EncumberedState)
                                        {
                                            case EncumberedState.NORMAL:
                                                Speed = BACKPEDAL_RUN_SPEED;
                                                break;
                                            case EncumberedState.HEAVY:
                                                Speed = HEAVY_BACKPEDAL_RUN_SPEED;
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        switch (this.Equipment.EncumberedState)
                                        {
                                            case EncumberedState.NORMAL:
                                                Speed = RUN_SPEED;
                                                break;
                                            case EncumberedState.HEAVY:
                                                Speed = HEAVY_RUN_SPEED;
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (_isOnGround)
                                    {
                                        if (!IsExhausted())
                                        {
                                            Speed = WALK_SPEED;
                                        }
                                        else
                                        {
                                            Speed = EXHAUSTED_WALK_SPEED;
                                        }
                                    }
                                }
                            }
                        }

                        // Crouching overrides any run or walk speed set above.
                        if (isCrouched)
                        {
                            Speed = CROUCH_WALK_SPEED;
                        }

                        Shield shield = GetUsingShield();

                        // A blocking shield or a combat-walk item overrides every other speed
                        // because it is checked last.
                        if ((shield != null && shield.IsBlocking()) ||
                             (HeldItem != null && HeldItem.UsingCombatWalk == true))
                        {
                            Speed = COMBAT_WALK_SPEED;
                        }
                    }
                }
            }

            // Attack flags are set only when an item is held and are cleared as soon as the button
            // is released.
            if (LeftMouseDown)
            {
                if (_heldItem != null)
                    _attacking = true;
            }
            else
            {
                _attacking = false;
            }

            if (RightMouseDown)
            {
                if (_heldItem != null)
                    _attackingAlternate = true;
            }
            else
            {
                _attackingAlternate = false;
            }

            // Keeping DisruptTime at 100 during an override animation blocks jumping here and
            // facing changes in HandleRealPlayer, and stops HandleTimers from clearing Downed.
            if (_playingOverrideAnimation) {
                DisruptTime = 100;

            }

        }
    }
}
