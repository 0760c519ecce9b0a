/*
 * Implements bare-handed melee combat: the constructor loads the fist animations and hand texture
 * bounds, shifts the configured collision points so they are measured from the hand texture's
 * origin, and records the base damage range. ClickedSwing and Swing turn input into a weapon
 * action: identifier 0 alternates primary and secondary punches, and identifier 1 chooses a
 * critical or geoguy critical attack. The chosen action runs locally through PerformWeaponAction
 * and is also sent with SteamNetworkClient. PerformWeaponAction charges stamina and starts the
 * attack animation, HitEntity applies knock-up, faceplant, sound and particles on contact, and
 * Update recomputes damage each frame from the worn gloves. The geoguy variant applies only when
 * the player's arms are GeoguyArms and their gloves are GeoguyGloves together.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.XML;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    /// <summary>
    /// Keeps per-instance punch state (which arm punches next and the base damage) on top of the
    /// MeleeWeapon attack machinery.
    /// </summary>
    class Fists : MeleeWeapon
    {

        private static string _itemName = "Fists";
        private static string _heldCollisionBoneTextureName = "man_hand";
        private static string _itemTextureName = "weapon_fist";
        private static string _frontArmCollisionBoneName = "man_hand_front";
        private static string _backArmCollisionBoneName = "man_hand_back";

        /// <summary>
        /// The same dictionary path serves both the compiled texture and the hand bounds lookup, so
        /// the collision bone bounds come from this dictionary.
        /// </summary>
        private static string _textureDictPath = "Animations/Weapons/Melee/Fist/fistDict";

        protected Texture2D _compiledTexture;
        protected TextureDictionary _dict;

        /// <summary>
        /// Starts false, so the first identifier-0 swing is a secondary punch with the back arm,
        /// and punches then alternate.
        /// </summary>
        private bool _leftPunch;

        /// <summary>
        /// Baseline damage read at the end of the constructor; Update derives the live damage from
        /// these each frame, so glove bonuses are recomputed rather than added again every frame.
        /// </summary>
        private float defaultMinDamage;
        private float defaultMaxDamage;

        public Fists() : base(_itemName, _itemTextureName, _frontArmCollisionBoneName)
        {
            Name = _itemName;

            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Weapons/Melee/Fist/punch_idle"));
            AddAnimation("geoguyHold", ContentHandler.GetAnimation("Animations/Weapons/Melee/Fist/punch_idleGeo"));
            AddAnimation("primaryAttack", ContentHandler.GetAnimation("Animations/Weapons/Melee/Fist/punch_leftarm"));
            AddAnimation("secondaryAttack", ContentHandler.GetAnimation("Animations/Weapons/Melee/Fist/punch_rightarm"));
            AddAnimation("criticalAttack", ContentHandler.GetAnimation("Animations/Weapons/Melee/Fist/punch_uppercut"));
            AddAnimation("criticalGeoguyAttack", ContentHandler.GetAnimation("Animations/Weapons/Melee/Fist/punch_haymaker"));

            _dict = ContentHandler.getTextureDictionary(_textureDictPath);
            _compiledTexture = _dict.Texture;

            _collisionBoneTextureBounds = ContentHandler.getTextureBounds(_heldCollisionBoneTextureName, _textureDictPath);


            // Config points are in hand-texture pixels; subtracting the texture origin makes them
            // relative to it, e.g. point (10,4) with origin (8,8) becomes (2,-4).
            MeleeWeaponData mwd = Config.GetMeleeWeaponConfigData(_itemName);
            Vector2 origin = _collisionBoneTextureBounds.Origin;
            List<Vector2> po = mwd.CollisionPoints;
            List<Vector2> np = new List<Vector2>();
            foreach (Vector2 v in po)
            {
                np.Add(new Vector2(v.X - origin.X, v.Y - origin.Y));
            }
            CollisionPoints = np;

            HasWarTime = false;

            // The plain idle starts first; if a current player entity is already set and wears
            // both Geoguy pieces, the geoguy idle replaces it.
            _holdAnimationPlayer.StartAnimation("hold", false);

            if (_curPlayerEntity != null && (_curPlayerEntity.Equipment.Arms is GeoguyArms) && (_curPlayerEntity.Equipment.Gloves is GeoguyGloves))
            {
                _holdAnimationPlayer.StartAnimation("geoguyHold", false);
            }

            _hidesBackArm = true;

            NewInventoryItemType = InventoryItemType.FISTS;

            // Snapshot taken after the base constructor and config setup, so these hold the
            // weapon's configured damage.
            defaultMinDamage = MinDamage;
            defaultMaxDamage = MaxDamage;
        }

        protected override void PlaySwingSound()
        {
            AudioHandler.PlayPositionalSoundFX("swing_fist", _curPlayerEntity.CurGlobalCenter);
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // With gloves, damage becomes fixed: min is the default min plus twice the gloves'
            // flat damage reduction and max equals min, e.g. default min 5 with reduction 3 gives
            // 11 to 11. Without gloves both defaults return.
            if (playerEntity.Equipment.Gloves != null)
            {
                MinDamage = defaultMinDamage + (playerEntity.Equipment.Gloves.DamageReductionFlat * 2);
                MaxDamage = MinDamage;
            }
            else
            {
                MinDamage = defaultMinDamage;
                MaxDamage = defaultMaxDamage;
            }
        }

        /// <summary>
        /// Every case computes stamina cost as the default melee drain times the action's modifier
        /// times the player's melee stamina percent, then subtracts it, e.g. drain 10, modifier
        /// 1.5, percent 0.8 removes 12.
        /// </summary>
        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25f)
        {
            float f = 0.0f;
            switch (weaponAction)
            {
                case WeaponAction.PRIMARY_ATTACK:

                    f = Config.PlayerConfig.StaminaDrainMeleeDefault * PrimaryStaminaModifier;
                    f *= playerEntity.LivingEntityStatusEffects.MeleeStaminaCostPercent;

                    playerEntity.AdjustStamina(-f, true, true);

                    // Primary punches use the front hand bone for collisions and secondary punches
                    // the back hand bone.
                    _curArmCollisionBone = _frontArmCollisionBoneName;

                    CollisionsEnabled = true;
                    PlaySwingSound();
                    // Emptying the stored global collision points makes each swing begin with none
                    // from the previous attack.
                    LastGlobalCollisionPoints.Clear();
                    playerEntity.WarTime = 5000;
                    Attacking = true;
                    _holdAnimationPlayer.TransitionToAnimation("primaryAttack", 0.1f);
                    // Attack animations play scaled by AttackSpeed; StartHoldAnimation sets the
                    // multiplier back to 1.
                    _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                    break;
                case WeaponAction.SECONDARY_ATTACK:

                    f = Config.PlayerConfig.StaminaDrainMeleeDefault * SecondaryStaminaModifier;
                    f *= playerEntity.LivingEntityStatusEffects.MeleeStaminaCostPercent;

                    playerEntity.AdjustStamina(-f, true, true);

                    _curArmCollisionBone = _backArmCollisionBoneName;

                    CollisionsEnabled = true;
                    PlaySwingSound();
                    LastGlobalCollisionPoints.Clear();
                    playerEntity.WarTime = 5000;
                    Attacking = true;
                    _holdAnimationPlayer.TransitionToAnimation("secondaryAttack", 0.1f);
                    _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                    break;
                // Unlike the two punches, the critical cases do not set CollisionsEnabled or play
                // the swing sound here.
                case WeaponAction.CRITICAL_ATTACK:

                    f = Config.PlayerConfig.StaminaDrainMeleeDefault * CriticalStaminaModifier;
                    f *= playerEntity.LivingEntityStatusEffects.MeleeStaminaCostPercent;

                    playerEntity.AdjustStamina(-f, true, true);

                    _curArmCollisionBone = _frontArmCollisionBoneName;

                    // Only a grounded player gets a full-body override, the crouched or standing
                    // uppercut, with the override flag set and a 1500 timeout; airborne criticals
                    // play only the hand animation.
                    if (_curPlayerEntity != null && (_curPlayerEntity.IsOnGround()))
                    {
                        if (_curPlayerEntity.isCrouched)
                        {
                            _curPlayerEntity._animationPlayer.TransitionToAnimation("crouchUppercut", 0.15f);
                        }
                        else
                        {
                            _curPlayerEntity._animationPlayer.TransitionToAnimation("uppercut", 0.15f);
                        }
                        _curPlayerEntity._playingOverrideAnimation = true;
                        playerEntity._overrideTimeout = 1500;
                    }

                    _holdAnimationPlayer.TransitionToAnimation("criticalAttack", 0.1f);

                    LastGlobalCollisionPoints.Clear();
                    playerEntity.WarTime = 5000;
                    Attacking = true;
                    _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                    break;
                // The geoguy critical costs the same as the normal critical, uses the front hand
                // bone and starts no body override.
                case WeaponAction.CRITICAL_GEOGUY_ATTACK:
                    f = Config.PlayerConfig.StaminaDrainMeleeDefault * CriticalStaminaModifier;
                    f *= playerEntity.LivingEntityStatusEffects.MeleeStaminaCostPercent;

                    playerEntity.AdjustStamina(-f, true, true);

                    _curArmCollisionBone = _frontArmCollisionBoneName;

                    _holdAnimationPlayer.TransitionToAnimation("criticalGeoguyAttack", 0.1f);

                    LastGlobalCollisionPoints.Clear();
                    playerEntity.WarTime = 5000;
                    Attacking = true;
                    _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                    break;
            }
        }

        /// <summary>
        /// An attack starts only when none is running, no transition is in progress and an idle
        /// animation is current, so input during a swing is ignored.
        /// </summary>
        protected override void ClickedSwing(PlayerEntity playerEntity, int identifier)
        {
            if (identifier == 0 && !Attacking && !_holdAnimationPlayer.Transitioning)
            {
                if (_holdAnimationPlayer.CurrentAnimation == "hold" || _holdAnimationPlayer.CurrentAnimation == "geoguyHold")
                {
                    if (_leftPunch)
                    {
                        PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
                        SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
                    }
                    else
                    {
                        PerformWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
                        SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
                    }
                    // The arm toggles only after a punch has started, so blocked input does not
                    // skip an arm.
                    _leftPunch = !_leftPunch;
                }
            }
            else if (identifier == 1 && !Attacking && !_holdAnimationPlayer.Transitioning)
            {
                if (_holdAnimationPlayer.CurrentAnimation == "hold" || _holdAnimationPlayer.CurrentAnimation == "geoguyHold")
                {
                    // Critical input chooses the haymaker when both Geoguy pieces are worn and the
                    // uppercut otherwise.
                    if (_curPlayerEntity != null && (_curPlayerEntity.Equipment.Arms is GeoguyArms) && (_curPlayerEntity.Equipment.Gloves is GeoguyGloves))
                    {
                        PerformWeaponAction(playerEntity, WeaponAction.CRITICAL_GEOGUY_ATTACK);
                        SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.CRITICAL_GEOGUY_ATTACK);
                    }
                    else
                    {
                        PerformWeaponAction(playerEntity, WeaponAction.CRITICAL_ATTACK);
                        SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.CRITICAL_ATTACK);
                    }
                }
            }
        }

        /// <summary>
        /// Repeats the ClickedSwing decision exactly, so changes to the attack selection must be
        /// made in both methods.
        /// </summary>
        protected override void Swing(PlayerEntity playerEntity, int identifier)
        {
            if (identifier == 0 && !Attacking && !_holdAnimationPlayer.Transitioning)
            {
                if (_holdAnimationPlayer.CurrentAnimation == "hold" || _holdAnimationPlayer.CurrentAnimation == "geoguyHold")
                {
                    if (_leftPunch)
                    {
                        PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
                        SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
                    }
                    else
                    {
                        PerformWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
                        SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
                    }
                    _leftPunch = !_leftPunch;
                }
            }
            else if (identifier == 1 && !Attacking && !_holdAnimationPlayer.Transitioning)
            {
                if (_holdAnimationPlayer.CurrentAnimation == "hold" || _holdAnimationPlayer.CurrentAnimation == "geoguyHold")
                {
                    if (_curPlayerEntity != null && (_curPlayerEntity.Equipment.Arms is GeoguyArms) && (_curPlayerEntity.Equipment.Gloves is GeoguyGloves))
                    {
                        PerformWeaponAction(playerEntity, WeaponAction.CRITICAL_GEOGUY_ATTACK);
                        SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.CRITICAL_GEOGUY_ATTACK);
                    }
                    else
                    {
                        PerformWeaponAction(playerEntity, WeaponAction.CRITICAL_ATTACK);
                        SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.CRITICAL_ATTACK);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the base hit handling first, then adds the fist-specific reactions for the
        /// animation that landed the hit.
        /// </summary>
        protected override void HitEntity(LivingEntity livingEntity, Vector2 hitLocation)
        {
            base.HitEntity(livingEntity, hitLocation);

            // A hit during the uppercut launches shoveable targets upward by setting their
            // vertical velocity to -10.
            if (_holdAnimationPlayer.CurrentAnimation == "criticalAttack")
            {
                if (livingEntity._canShoveAround)
                {
                    livingEntity.VelY = -10.0f;
                }
                
            }

            if (livingEntity is PlayerEntity)
            {
                PlayerEntity player = (livingEntity as PlayerEntity);

                // A player struck by the geoguy haymaker, while the attacker still wears both
                // Geoguy pieces, is forced into a faceplant with a disrupt time of 2000.
                if (_curPlayerEntity != null && (_curPlayerEntity.Equipment.Arms is GeoguyArms) && (_curPlayerEntity.Equipment.Gloves is GeoguyGloves))
                {
                    if (_holdAnimationPlayer.CurrentAnimation == "criticalGeoguyAttack")
                    {


                        player._animationPlayer.TransitionToAnimation("faceplant", 0.25f);
                        player.DisruptTime = 2000;
                    }
                }
            }


            // The impact sound plays at the hit location for every hit, whatever the attack.
            AudioHandler.PlayPositionalSoundFX("fist_impact", hitLocation);


            // The geoguy strike particles appear only while both Geoguy pieces are worn.
            if (_curPlayerEntity != null && (_curPlayerEntity.Equipment.Arms is GeoguyArms) && (_curPlayerEntity.Equipment.Gloves is GeoguyGloves))
            {
                ParticleHandler.TriggerManagedOnce("ParticleEffects/geo_fist_strike", hitLocation);
            }
        }

        /// <summary>
        /// Chooses the idle that matches current equipment; with no current player it falls back to
        /// the plain hold.
        /// </summary>
        protected override void TransitionToHoldAnimation(float transitionTime)
        {
            if (_curPlayerEntity != null && (_curPlayerEntity.Equipment.Arms is GeoguyArms) && (_curPlayerEntity.Equipment.Gloves is GeoguyGloves))
            {
                _holdAnimationPlayer.TransitionToAnimation("geoguyHold", transitionTime);
                return;
            }
            _holdAnimationPlayer.TransitionToAnimation("hold", transitionTime);
        }

        /// <summary>
        /// Reads _curPlayerEntity without a null check, so a current player must be set before this
        /// runs; it also resets the play speed left by AttackSpeed.
        /// </summary>
        public override void StartHoldAnimation()
        {
            _holdAnimationPlayer.PlaySpeedMultiplier = 1.0f;
            if ((_curPlayerEntity.Equipment.Arms is GeoguyArms) && (_curPlayerEntity.Equipment.Gloves is GeoguyGloves))
            {
                _holdAnimationPlayer.StartAnimation("geoguyHold", false);
                return;
            }
            _holdAnimationPlayer.StartAnimation("hold", false);
        }

        /// <summary>
        /// Draws nothing for the held item.
        /// </summary>
        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            return;
        }
    }
}
