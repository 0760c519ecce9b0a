/*
 * Base melee shield built on a bone-animated rig from one shared shield dictionary. Variants
 * differ only in sprites, which they get by mapping each default wooden texture bound to a
 * replacement bound, both in DrawHeldItem and in the player's AdditionalRig. Holding secondary
 * raises the shield: SecondaryAttackUpdate starts "raise", installs the rig and sets _holding each
 * frame, KeyframeTriggerEvent chains completed animations, and HandleAnimations lowers the shield
 * and drops the rig once _holding went unset. Primary attack plays a networked bash whose
 * collision window comes from keyframe triggers, and each hit knocks the target back and plays
 * block effects.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Melee.Shields
{
    using Demina;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using SignsOfLife.Audio;
    using SignsOfLife.Entities.HeldItems;
    using SignsOfLife.Entities.Items.Weapons.Guns;
    using SignsOfLife.Entities.Items.Weapons.Melee;
    using SignsOfLife.Maps;
    using SignsOfLife.Network;
    using SignsOfLife.Particles;
    using SignsOfLife.Utils;
    using SignsOfLife.XML;
    using System;
    using System.Collections.Generic;

    class Shield : MeleeWeapon
    {
        /// <summary>
        /// Sprite sheet from the shield dictionary. DrawHeldItem cuts every shield and straps
        /// region out of this one texture, whether it is a default or a replacement.
        /// </summary>
        protected Texture2D _animationTexture;
        protected TextureDictionary _animationDictionary;

        /// <summary>
        /// Default of 0.1, which each variant overwrites after the base constructor runs. It is
        /// exposed through DamageModifier.
        /// </summary>
        protected float _damageModifier = 0.1f;

        /// <summary>
        /// Per-frame latch: SecondaryAttackUpdate sets it, and HandleAnimations reads it and then
        /// clears it. The shield therefore stays raised only while the secondary update keeps
        /// running between HandleAnimations calls.
        /// </summary>
        private bool _holding = false;

        // Tell the game what textures to replace
        private string _defaultShieldTextureName = "shield_wooden";
        private string _defaultShieldTurn1TextureName = "shield_wooden_turn1";
        private string _defaultShieldTurn2TextureName = "shield_wooden_turn2";
        private string _defaultShieldSideTextureName = "shield_wooden_side";
        private string _defaultShieldStrapsTexturName = "shield_straps_wooden";

        // Get the texture bounds for the textures you want to replace
        private TextureBounds _defaultShieldTextureBounds;
        private TextureBounds _defaultShieldTurn1TextureBounds;
        private TextureBounds _defaultShieldTurn2TextureBounds;
        private TextureBounds _defaultShieldSideTextureBounds;
        private TextureBounds _defaultShieldStrapsTextureBounds;

        // Tell the game what textures are going to be the replacement
        private string _replaceShieldTextureName;
        private string _replaceShieldTurn1TextureName;
        private string _replaceShieldTurn2TextureName;
        private string _replaceShieldSideTextureName;
        private string _replaceShieldStrapsTextureName;

        // Get the texture bounds for the replacement textures
        private TextureBounds _replaceShieldTextureBounds;
        private TextureBounds _replaceShieldTurn1TextureBounds;
        private TextureBounds _replaceShieldTurn2TextureBounds;
        private TextureBounds _replaceShieldSideTextureBounds;
        private TextureBounds _replaceShieldStrapsTextureBounds;

        // Shield Sets
        private string _setString;

        // Dictionary for replacement textures
        public Dictionary<TextureBounds, TextureBounds> _textureBoundReplacementDict = new Dictionary<TextureBounds, TextureBounds>();

        private static string _compiledInventoryTexturePath = "SpriteSheets/InventorySpriteSheet";
        /// <summary>
        /// Every texture bound and the animation sheet in this class come from this one dictionary,
        /// including the replacement sprite names each variant passes in.
        /// </summary>
        private static string _heldItemDictPath = "Animations/Shields/shieldDict";

        /// <summary>
        /// Bones are looked up by name on every draw. The shield bone shares its name with the
        /// default shield sprite and with the collision texture.
        /// </summary>
        private static string _shieldBoneName = "shield_wooden";
        private static string _strapsBoneName = "shield_straps_front";

        private static string _heldCollisionBoneTextureName = "shield_wooden";

        private bool _blocking = false;
        public float StaminaBlockCostMultiplier = 1;

        /// <summary>
        /// The base constructor receives "shield_wooden" whatever the variant, and the replacement
        /// mapping below is what reskins it. Subclass constructors run after this one and overwrite
        /// the item type, damage modifier and weight.
        /// </summary>
        public Shield(string itemName, string shieldItemSpriteName, string shieldTextureName, string shieldTurn1TextureName, string shieldTurn2TextureName, string shieldSideTextureName, string shieldStrapsTextureName) : base(itemName, shieldItemSpriteName, "shield_wooden")
        {
            this.Name = itemName;
            this.Category = "Shield";

            // Replacement textures
            this._replaceShieldTextureName = shieldTextureName;
            this._replaceShieldTurn1TextureName = shieldTurn1TextureName;
            this._replaceShieldTurn2TextureName = shieldTurn2TextureName;
            this._replaceShieldSideTextureName = shieldSideTextureName;
            this._replaceShieldStrapsTextureName = shieldStrapsTextureName;

            // Default textures
            this._defaultShieldTextureBounds = ContentHandler.getTextureBounds(this._defaultShieldTextureName, Shield._heldItemDictPath);
            this._defaultShieldTurn1TextureBounds = ContentHandler.getTextureBounds(this._defaultShieldTurn1TextureName, Shield._heldItemDictPath);
            this._defaultShieldTurn2TextureBounds = ContentHandler.getTextureBounds(this._defaultShieldTurn2TextureName, Shield._heldItemDictPath);
            this._defaultShieldSideTextureBounds = ContentHandler.getTextureBounds(this._defaultShieldSideTextureName, Shield._heldItemDictPath);
            this._defaultShieldStrapsTextureBounds = ContentHandler.getTextureBounds(this._defaultShieldStrapsTexturName, Shield._heldItemDictPath);

            // Replacement textures
            this._replaceShieldTextureBounds = ContentHandler.getTextureBounds(shieldTextureName, Shield._heldItemDictPath);
            this._replaceShieldTurn1TextureBounds = ContentHandler.getTextureBounds(shieldTurn1TextureName, Shield._heldItemDictPath);
            this._replaceShieldTurn2TextureBounds = ContentHandler.getTextureBounds(shieldTurn2TextureName, Shield._heldItemDictPath);
            this._replaceShieldSideTextureBounds = ContentHandler.getTextureBounds(shieldSideTextureName, Shield._heldItemDictPath);
            this._replaceShieldStrapsTextureBounds = ContentHandler.getTextureBounds(shieldStrapsTextureName, Shield._heldItemDictPath);

            // Add all replacement textures
            this._textureBoundReplacementDict.Add(this._defaultShieldTextureBounds, this._replaceShieldTextureBounds);
            // Dictionary.Add throws on a repeated key, so the five default bounds must compare
            // unequal. Replacement values may repeat, as when a variant passes the same sprite for
            // two slots.
            this._textureBoundReplacementDict.Add(this._defaultShieldTurn1TextureBounds, this._replaceShieldTurn1TextureBounds);
            this._textureBoundReplacementDict.Add(this._defaultShieldTurn2TextureBounds, this._replaceShieldTurn2TextureBounds);
            this._textureBoundReplacementDict.Add(this._defaultShieldSideTextureBounds, this._replaceShieldSideTextureBounds);
            this._textureBoundReplacementDict.Add(this._defaultShieldStrapsTextureBounds, this._replaceShieldStrapsTextureBounds);

            // Placeholder type until a subclass replaces it. PlayHit picks the wood sound only for
            // this type.
            this.NewInventoryItemType = InventoryItemType.WOODEN_SHIELD;
            this._inFrontOfPlayer = false;
            this._hidesBackArm = true;
            this._hidesFrontArm = false;

            this._animationDictionary = ContentHandler.getTextureDictionary(_heldItemDictPath);
            this._animationTexture = this._animationDictionary.Texture;

            this.CanGoInQuickSlot = false;

            this.StartHoldAnimation();

            // Hides the origin and arm bones of the shield's own rig. The same seven names are
            // also passed to AdditionalRig in SecondaryAttackUpdate.
            this.hide("origin");
            this.hide("man_upperarm_front");
            this.hide("man_forearm_front");
            this.hide("man_upperarm_back");
            this.hide("man_forearm_back");
            this.hide("man_hand_front");
            this.hide("man_hand_back");

            this._collisionBoneTextureBounds = ContentHandler.getTextureBounds(_heldCollisionBoneTextureName, _heldItemDictPath);

            // Config is keyed by item name, so each variant's display name selects its description
            // and collision points.
            MeleeWeaponData thisConfig = Config.GetMeleeWeaponConfigData(itemName);

            this.Description = thisConfig.Description;

            Vector2 collisionBoneOrigin = this._collisionBoneTextureBounds.Origin;

            List<Vector2> originalCollisionPoints = thisConfig.CollisionPoints;

            List<Vector2> midCollisionPoints = new List<Vector2>();

            // Shifts each config point by the collision texture's origin. For example, point (40,
            // 20) with origin (16, 16) becomes (24, 4).
            foreach (Vector2 temp in originalCollisionPoints)
                midCollisionPoints.Add(new Vector2(temp.X - collisionBoneOrigin.X, temp.Y - collisionBoneOrigin.Y));

            this.CollisionPoints = midCollisionPoints;

            this.HasWarTime = false;
            this.BlocksProjectiles = true;
        }

        /// <summary>
        /// Returns the index in the first animation, in _animations order, whose texture list holds
        /// equal bounds, or -1 when none does. The index is meaningful only within that animation's
        /// texture list.
        /// </summary>
        private int FindTextureIndex(TextureBounds textureBounds)
        {
            foreach (Animation animation in _animations)
            {
                int textureCount = animation.Textures.Count;
                for (int i = 0; i < textureCount; i++)
                    if (animation.Textures[i].TextureBounds.Equals(textureBounds))
                        return i;
            }

            return -1;
        }

        public Vector2 GetBlockCenter(PlayerEntity playerEntity)
        {
            // World position of the shield bone with no offset, computed for the given player
            // rather than the stored holder.
            return GetGlobalBonePosition(playerEntity, "shield_wooden", Vector2.Zero);
        }

        public float GetShieldRange()
        {
            // Fixed at 64 for every variant.
            return 64;
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            // State machine driven by rig triggers. A finished "raise" holds in "raisedIdle", a
            // finished "lower" returns to "hold", and a finished "hit" or "bash" blends back to
            // "raisedIdle" over 0.125. Finishing "hold" or "raisedIdle" changes nothing. The
            // collision triggers bracket the active part of an attack, and no base handler is
            // called.
            if (e.TriggerString == "animationComplete")
            {
                if (this._holdAnimationPlayer.CurrentAnimation == "raise")
                {
                    this._holdAnimationPlayer.StartAnimation("raisedIdle", false);
                }
                else
                {
                    if (this._holdAnimationPlayer.CurrentAnimation == "lower")
                    {
                        // Speed is reset to 1 on each return path, so a multiplier changed during
                        // one state does not carry into the next.
                        this._holdAnimationPlayer.PlaySpeedMultiplier = 1;
                        this._holdAnimationPlayer.StartAnimation("hold", false);
                    }
                    else
                        if (this._holdAnimationPlayer.CurrentAnimation == "hit")
                    {
                        this._holdAnimationPlayer.PlaySpeedMultiplier = 1;
                        this._holdAnimationPlayer.TransitionToAnimation("raisedIdle", 0.125f);
                    }
                    else
                            if (this._holdAnimationPlayer.CurrentAnimation == "bash")
                    {
                        this._holdAnimationPlayer.PlaySpeedMultiplier = 1;
                        this._holdAnimationPlayer.TransitionToAnimation("raisedIdle", 0.125f);
                    }
            }
        }
            else if (e.TriggerString == "enableCollisions")
            {
                // Collisions and the swing sound start together at this keyframe, and collisions
                // stay on until "disableCollisions".
                this.CollisionsEnabled = true;
                this.PlaySwingSound();
        }
            else if (e.TriggerString == "disableCollisions")
            {
                this.CollisionsEnabled = false;
        }
            else if (e.TriggerString == "attackStart")
        {
            this.AttackPosture = true;
        }
        }

        protected override void HitEntity(LivingEntity livingEntity, Vector2 hitLocation)
        {
            // After base hit handling, pushes the target away from the holder. The direction runs
            // from the holder's center to the hit point, and a magnitude of 15 is added to the
            // target's current velocity, so repeated hits stack. PlayHit then restarts the
            // shield's "hit" animation.
            base.HitEntity(livingEntity, hitLocation);

            // Knockback
            Vector2 knockbackDir = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(_curPlayerEntity.CurGlobalCenter.X, _curPlayerEntity.CurGlobalCenter.Y, hitLocation.X, hitLocation.Y));

            livingEntity.Velocity += knockbackDir * 15.0f;

            // Particles
            this.PlayHit(hitLocation);
        }

        public override void Equipped(PlayerEntity playerEntity)
        {
            base.Equipped(playerEntity);

            // Restarts the hold animation on every equip and records the holder that the drawing,
            // quick-slot and bash code later read from _curPlayerEntity.
            this.StartHoldAnimation();

            this._curPlayerEntity = playerEntity;
        }

        public override void Unequipped()
        {
            base.Unequipped();

            // Drops the raised-shield rig that SecondaryAttackUpdate installs, using the holder
            // stored at equip time.
            this._curPlayerEntity._heldItemRig = null;
        }

        public override void UpdateQuickSlot(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.UpdateQuickSlot(gameTime, map, playerEntity);

            // Runs the primary update for the holder stored at equip time rather than the
            // playerEntity argument. PrimaryAttackUpdate still bashes only if that holder's
            // HeldItem is this shield.
            this.PrimaryAttackUpdate(gameTime, this._curPlayerEntity);
        }

        protected override void LoadAnimations()
        {
            // These six names are the states that the trigger, update and hit methods switch
            // between. Renaming one here requires the same change in those string checks.
            this.AddAnimation("hold", ContentHandler.GetAnimation("Animations/Shields/shield_idle"));
            this.AddAnimation("raise", ContentHandler.GetAnimation("Animations/Shields/shield_raise"));
            this.AddAnimation("raisedIdle", ContentHandler.GetAnimation("Animations/Shields/shield_raised_idle"));
            this.AddAnimation("lower", ContentHandler.GetAnimation("Animations/Shields/shield_lower"));
            this.AddAnimation("hit", ContentHandler.GetAnimation("Animations/Shields/shield_hit"));
            this.AddAnimation("bash", ContentHandler.GetAnimation("Animations/Shields/shield_bash"));
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
        }

        public override void StartHoldAnimation()
        {
            base.StartHoldAnimation();

            // Resets speed so that a multiplier changed in another state does not carry into the
            // hold loop.
            this._holdAnimationPlayer.PlaySpeedMultiplier = 1;
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // The straps bone is found by its own name, but both bones draw from the same shield
            // sheet.
            int shieldBoneIndex = this._holdAnimationPlayer.GetBoneTransformIndex(_shieldBoneName);
            BoneTransformation shieldTransformation = this._holdAnimationPlayer.BoneTransformations[shieldBoneIndex];

            int shieldStrapsBoneIndex = this._holdAnimationPlayer.GetBoneTransformIndex(_strapsBoneName);
            BoneTransformation shieldStrapsTransformation = this._holdAnimationPlayer.BoneTransformations[shieldStrapsBoneIndex];

            int shieldGunBoneIndex = this._holdAnimationPlayer.GetBoneTransformIndex(_shieldBoneName);

            Animation animation = this._holdAnimationPlayer.Animations[this._holdAnimationPlayer.CurrentAnimation];
            int keyframeIndex = this._holdAnimationPlayer.CurrentKeyframeIndex;
            Keyframe keyframe = animation.Keyframes[keyframeIndex];

            // Keyframe bones are indexed with the transformation index, so both lists must keep
            // the same bone order.
            Bone shieldBone = (Bone)keyframe.Bones[shieldBoneIndex];

            Bone shieldStrapsBone = (Bone)keyframe.Bones[shieldStrapsBoneIndex];

            // Bounds come from the current keyframe, so turn and side frames show whichever
            // default sprite that frame names.
            TextureBounds shieldBoneTextureBounds = animation.Textures[shieldBone.TextureIndex].TextureBounds;
            TextureBounds shieldStrapsBoneTextureBounds = animation.Textures[shieldStrapsBone.TextureIndex].TextureBounds;

            // Switch the textures
            if (shieldBoneTextureBounds.Equals(this._defaultShieldTextureBounds))
            {
                shieldBoneTextureBounds = this._replaceShieldTextureBounds;
            }
            else
            if (shieldBoneTextureBounds.Equals(this._defaultShieldTurn1TextureBounds))
            {
                shieldBoneTextureBounds = this._replaceShieldTurn1TextureBounds;
            }
            else
            if (shieldBoneTextureBounds.Equals(this._defaultShieldTurn2TextureBounds))
            {
                shieldBoneTextureBounds = this._replaceShieldTurn2TextureBounds;
            }
            else
            if (shieldBoneTextureBounds.Equals(this._defaultShieldSideTextureBounds))
            {
                shieldBoneTextureBounds = this._replaceShieldSideTextureBounds;
            }
            else
            if (shieldBoneTextureBounds.Equals(this._defaultShieldStrapsTextureBounds))
            {
                shieldBoneTextureBounds = this._replaceShieldStrapsTextureBounds;
            }

            // Flips are applied as negative scale because the draw call passes SpriteEffects.None.
            // For example, scale (1, 1) with a horizontal flip becomes (-1, 1).
            Vector2 shieldScale = shieldTransformation.Scale;
            if (shieldBone.TextureFlipHorizontal)
                shieldScale.X *= -1;
            if (shieldBone.TextureFlipVertical)
                shieldScale.Y *= -1;




            // Same lookup for the straps bone. All five defaults are checked for either bone, and
            // bounds matching none of them are drawn unchanged.
            if (shieldStrapsBoneTextureBounds.Equals(this._defaultShieldTextureBounds))
            {
                shieldStrapsBoneTextureBounds = this._replaceShieldTextureBounds;
            }
            else
            if (shieldStrapsBoneTextureBounds.Equals(this._defaultShieldTurn1TextureBounds))
            {
                shieldStrapsBoneTextureBounds = this._replaceShieldTurn1TextureBounds;
            }
            else
            if (shieldStrapsBoneTextureBounds.Equals(this._defaultShieldTurn2TextureBounds))
            {
                shieldStrapsBoneTextureBounds = this._replaceShieldTurn2TextureBounds;
            }
            else
            if (shieldStrapsBoneTextureBounds.Equals(this._defaultShieldSideTextureBounds))
            {
                shieldStrapsBoneTextureBounds = this._replaceShieldSideTextureBounds;
            }
            else
            if (shieldStrapsBoneTextureBounds.Equals(this._defaultShieldStrapsTextureBounds))
            {
                shieldStrapsBoneTextureBounds = this._replaceShieldStrapsTextureBounds;
            }

            Vector2 shieldStrapsScale = shieldStrapsTransformation.Scale;
            if (shieldStrapsBone.TextureFlipHorizontal)
                shieldStrapsScale.X *= -1;
            if (shieldStrapsBone.TextureFlipVertical)
                shieldStrapsScale.Y *= -1;

            // Draw order is shield, then the holder's back arm, then straps, so the arm appears
            // over the shield and under its straps.
            spriteBatch.Draw(this._animationTexture, new Vector2(shieldTransformation.Position.X, shieldTransformation.Position.Y), new Rectangle?(shieldBoneTextureBounds.Location), Color.White, shieldTransformation.Rotation, shieldBoneTextureBounds.Origin, shieldScale, SpriteEffects.None, 0.0f);

            // Without a holder the back arm is skipped, but both shield sprites still draw.
            if (this._curPlayerEntity != null)
                this._curPlayerEntity.DrawEquippedBackArm(spriteBatch, this);

            spriteBatch.Draw(this._animationTexture, new Vector2(shieldStrapsTransformation.Position.X, shieldStrapsTransformation.Position.Y), new Rectangle?(shieldStrapsBoneTextureBounds.Location), Color.White, shieldStrapsTransformation.Rotation, shieldStrapsBoneTextureBounds.Origin, shieldStrapsScale, SpriteEffects.None, 0.0f);
        }

        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.SecondaryAttackUpdate(gameTime, playerEntity);

            // The shield raises only from a settled "hold". While it is raising, raised, hit or
            // bashing, repeated calls only refresh the latch and the rig.
            if (this._holdAnimationPlayer.CurrentAnimation == "hold" && !this._holdAnimationPlayer.Transitioning)
            {
                this._holdAnimationPlayer.StartAnimation("raise", false);
                this._holdAnimationPlayer.PlaySpeedMultiplier = 1;

                this._blocking = true;
            }

            this._holding = true;

            Map map = playerEntity._map;

            float rotation = playerEntity.HoldRotation;

            // In quick use that is not displaying, PointRotation replaces HoldRotation as the
            // rig's rotation.
            if (this.QuickUsing && !this.QuickDisplaying)
            {
                rotation = (playerEntity.PointRotation);
            }

            // While raised, hits are tested on the shield's own rig first (a block).
            if (playerEntity._heldItemRig == null)
            {
                // The rig is created once and then kept until HandleAnimations clears it. It is
                // given this shield's animation player and the same replacement dictionary
                // instance, so it uses the variant's sprites.
                playerEntity._heldItemRig = new AdditionalRig(playerEntity, playerEntity._frontUpperArmBoneName, this._holdAnimationPlayer, rotation, new string[] { "origin", "man_upperarm_front", "man_forearm_front", "man_upperarm_back", "man_forearm_back", "man_hand_front", "man_hand_back" }, Vector2.Zero);
                playerEntity._heldItemRig._textureBoundReplacementDict = this._textureBoundReplacementDict;
            }
            // Rotation is refreshed on every call while the secondary update runs.
            playerEntity._heldItemRig.SetRotation(rotation);
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);

            // Skips when the player's body rig is already playing or blending into "shieldBash",
            // so a held button does not restart the bash every frame. Only a shield the player is
            // actually holding bashes.
            if (playerEntity.HeldItem == this && playerEntity._animationPlayer.CurrentAnimation != "shieldBash" && playerEntity._animationPlayer.TransitionAnimation != "shieldBash")
            {
                this.PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);

                // The action is applied locally first, then sent to other clients through the
                // Steam network client.
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
        }

        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25f)
        {
            if (weaponAction == WeaponAction.PRIMARY_ATTACK)
            {
                // Clearing the previous collision points keeps an earlier swing's positions out of
                // this bash.
                this.LastGlobalCollisionPoints.Clear();
                this.Attacking = true;

                // The body and shield rigs blend into their bash animations together over 0.25.
                // The shield's "bash" later returns to "raisedIdle" through KeyframeTriggerEvent.
                playerEntity._animationPlayer.TransitionToAnimation("shieldBash", 0.25f);
                this._holdAnimationPlayer.TransitionToAnimation("bash", 0.25f);
                this._curPlayerEntity._playingOverrideAnimation = true;
                // Flags an override animation on the holder, with an override timeout of 1000.
                playerEntity._overrideTimeout = 1000;
            }
        }

        public bool IsBlocking()
        {
            // Returns true regardless of the shield's animation state.
            return true;
        }

        public void PlayHit(Vector2 hitLocation)
        {
            // The same block particle plays for every variant; only the sound depends on the item
            // type.
            ParticleHandler.TriggerManagedOnce("ParticleEffects/shieldBlockVanilla", hitLocation, ParticleDepth.OVER_LIGHTING, 0f);

            // Only WOODEN_SHIELD uses the wood sound, and every other type gets the metal sound.
            if (this.NewInventoryItemType == InventoryItemType.WOODEN_SHIELD)
                AudioHandler.PlayPositionalSoundFX("shield_block_wood", hitLocation, 0);
            else
                AudioHandler.PlayPositionalSoundFX("shield_block_metal", hitLocation, 0);

            // Restarts "hit" from any state, so once it completes, KeyframeTriggerEvent moves to
            // "raisedIdle" even if the shield had been lowered.
            this._holdAnimationPlayer.StartAnimation("hit", false);
        }

        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
        {
            // While the latch is set, nothing lowers. On the first call without it, a shield in
            // "raise", "raisedIdle", "hit" or "bash" that is not mid-transition blends into
            // "lower", which on completion returns to "hold".
            if (!this._holding && !this._holdAnimationPlayer.Transitioning && this._holdAnimationPlayer.CurrentAnimation != "hold" && this._holdAnimationPlayer.CurrentAnimation != "lower")
            {
                this._holdAnimationPlayer.TransitionToAnimation("lower", 0.25f);
            }

            // The rig is dropped on the first call without the latch, even while the lower
            // animation is still playing.
            if (!this._holding)
                playerEntity._heldItemRig = null;

            // Cleared on every call, so SecondaryAttackUpdate must set it again before the next
            // call to keep the shield up.
            this._holding = false;
        }

        public override void QuickToggle()
        {
            // Turning quick use on restarts the hold animation; turning it off leaves the
            // animation as it is.
            if (!this.QuickUsing)
            {
                this.QuickUsing = true;

                this.StartHoldAnimation();
            }
            else
            {
                this.QuickUsing = false;
            }
        }

        /// <summary>
        /// Plain accessor for the variant's damage modifier, with no range check.
        /// </summary>
        public float DamageModifier
        {
            get
            {
                return this._damageModifier;
            }
            set
            {
                this._damageModifier = value;
            }
        }

        /// <summary>
        /// Set name assigned by variants. Those that never assign it keep the default null.
        /// </summary>
        public string SetString
        {
            get
            {
                return this._setString;
            }
            set
            {
                this._setString = value;
            }
        }

        /// <summary>
        /// Read-only view of Weight, which every variant shown sets to 0.
        /// </summary>
        public float Encumbrance
        {
            get
            {
                return this.Weight;
            }
        }
    }
}
