/*
 * Defines a cybernetic implant armor item whose appearance is a set of per-bone texture names,
 * with separate male and female variants, serialized through a data contract. Use stages the
 * implant as the next implant for its slot in the HUD's cybernetics window and moves the item into
 * that window. UseEquipArmor instead installs it at once and calls equipPlayer, which registers it
 * in the player's equipment and grants a held item created from a stored UUID; unEquipPlayer takes
 * such items away again. Each frame UpdateEquipped can drive a mid-air double jump from
 * per-instance ground and charge flags. The Draw methods each render one body bone, tinting
 * through the shared color shader and resetting it afterward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Demina;
using log4net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Player;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// Serialized under the contract name CyberneticImplant with an empty namespace; only members
    /// marked DataMember (the texture names and the two UUIDs) belong to the serialized form, so
    /// the plain public flags below are not written with it.
    /// </summary>
    [DataContract(Name = "CyberneticImplant", Namespace = "")]
    internal class CyberneticImplant : ArmorItem
    {
        public bool HideOnPlayer = false;

        /// <summary>
        /// When true, equipPlayer creates a held item from DerivedHeldItemUUID and gives it to the
        /// player, and unEquipPlayer removes every derived held item of that type.
        /// </summary>
        public bool HasDerivedHeldItem = false;

        public bool HasAbility = false;

        public InventoryItemType AbilityHeldItemType = InventoryItemType.ALL;

        public bool Bulky = false;

        /// <summary>
        /// Turns on the mid-air double jump handled in UpdateEquipped; it has no effect unless the
        /// cybernetics window also reports this implant's slot as active.
        /// </summary>
        public bool EnableDoubleJump = false;

        #region Textures
        /// <summary>
        /// Texture names for each body bone, with the female variant chosen whenever the player's
        /// gender is not MALE; EmitDefaultValue false leaves null names out of the serialized data,
        /// and most Draw methods skip a bone whose name is null.
        /// </summary>
        [DataMember(Name = "FrontUpperArmTextureName", EmitDefaultValue = false)]
        public string FrontUpperArmTextureName { get; set; }

        [DataMember(Name = "BackUpperArmTextureName", EmitDefaultValue = false)]
        public string BackUpperArmTextureName { get; set; }

        [DataMember(Name = "FemaleFrontUpperArmTextureName", EmitDefaultValue = false)]
        public string FemaleFrontUpperArmTextureName { get; set; }

        [DataMember(Name = "FemaleBackUpperArmTextureName", EmitDefaultValue = false)]
        public string FemaleBackUpperArmTextureName { get; set; }

        [DataMember(Name = "FrontLowerArmTextureName", EmitDefaultValue = false)]
        public string FrontLowerArmTextureName { get; set; }

        [DataMember(Name = "BackLowerArmTextureName", EmitDefaultValue = false)]
        public string BackLowerArmTextureName { get; set; }

        [DataMember(Name = "FemaleFrontLowerArmTextureName", EmitDefaultValue = false)]
        public string FemaleFrontLowerArmTextureName { get; set; }

        [DataMember(Name = "FemaleBackLowerArmTextureName", EmitDefaultValue = false)]
        public string FemaleBackLowerArmTextureName { get; set; }

        [DataMember(Name = "HandTextureName", EmitDefaultValue = false)]
        public string HandTextureName { get; set; }

        [DataMember(Name = "FemaleHandTextureName", EmitDefaultValue = false)]
        public string FemaleHandTextureName { get; set; }

        [DataMember(Name = "PelvisTextureName", EmitDefaultValue = false)]
        public string PelvisTextureName { get; set; }

        [DataMember(Name = "FrontUpperlegTextureName", EmitDefaultValue = false)]
        public string FrontUpperlegTextureName { get; set; }

        [DataMember(Name = "BackUpperlegTextureName", EmitDefaultValue = false)]
        public string BackUpperlegTextureName { get; set; }

        [DataMember(Name = "FemalePelvisTextureName", EmitDefaultValue = false)]
        public string FemalePelvisTextureName { get; set; }

        [DataMember(Name = "FemaleFrontUpperlegTextureName", EmitDefaultValue = false)]
        public string FemaleFrontUpperlegTextureName { get; set; }

        [DataMember(Name = "FemaleBackUpperlegTextureName", EmitDefaultValue = false)]
        public string FemaleBackUpperlegTextureName { get; set; }

        [DataMember(Name = "FrontLowerlegTextureName", EmitDefaultValue = false)]
        public string FrontLowerlegTextureName { get; set; }

        [DataMember(Name = "BackLowerlegTextureName", EmitDefaultValue = false)]
        public string BackLowerlegTextureName { get; set; }

        [DataMember(Name = "FemaleFrontLowerlegTextureName", EmitDefaultValue = false)]
        public string FemaleFrontLowerlegTextureName { get; set; }

        [DataMember(Name = "FemaleBackLowerlegTextureName", EmitDefaultValue = false)]
        public string FemaleBackLowerlegTextureName { get; set; }

        [DataMember(Name = "FootTextureName", EmitDefaultValue = false)]
        public string FootTextureName { get; set; }

        [DataMember(Name = "FemaleFootTextureName", EmitDefaultValue = false)]
        public string FemaleFootTextureName { get; set; }

        [DataMember(Name = "HeadTextureName", EmitDefaultValue = false)]
        public string HeadTextureName { get; set; }

        [DataMember(Name = "FemaleHeadTextureName", EmitDefaultValue = false)]
        public string FemaleHeadTextureName { get; set; }

        [DataMember(Name = "NeckTextureName", EmitDefaultValue = false)]
        public string NeckTextureName { get; set; }

        [DataMember(Name = "FemaleNeckTextureName", EmitDefaultValue = false)]
        public string FemaleNeckTextureName { get; set; }

        [DataMember(Name = "RibcageTextureName", EmitDefaultValue = false)]
        public string RibcageTextureName { get; set; }

        [DataMember(Name = "StomachTextureName", EmitDefaultValue = false)]
        public string StomachTextureName { get; set; }

        [DataMember(Name = "FemaleRibcageTextureName", EmitDefaultValue = false)]
        public string FemaleRibcageTextureName { get; set; }

        [DataMember(Name = "FemaleStomachTextureName", EmitDefaultValue = false)]
        public string FemaleStomachTextureName { get; set; }

        [DataMember(Name = "SpriteTextureName", EmitDefaultValue = false)]
        public string SpriteTextureName { get; set; }

        [DataMember(Name = "InstallingItemSpriteName", EmitDefaultValue = false)]
        public string InstallingItemSpriteName { get; set; }
        #endregion

        /// <summary>
        /// Unique ID string that equipPlayer turns into a new inventory item and unEquipPlayer
        /// turns into an item type for matching; it is only read when HasDerivedHeldItem is true.
        /// </summary>
        [DataMember(Name = "DerivedHeldItemUUID", EmitDefaultValue = false)]
        public string DerivedHeldItemUUID { get; set; }

        [DataMember(Name = "AbilityHeldItemUUID", EmitDefaultValue = false)]
        public string AbilityHeldItemUUID { get; set; }

        /// <summary>
        /// True while a double jump is available; a double jump spends it and UpdateEquipped
        /// restores it only when the player is on the ground, so at most one double jump happens
        /// per airborne stretch.
        /// </summary>
        private bool _doubleJumpCharged = true;
        private bool _wasHoldingJump = false;
        /// <summary>
        /// Ground state from the previous UpdateEquipped call; it blocks a double jump on the first
        /// airborne frame after leaving the ground.
        /// </summary>
        private bool _wasOnGround = false;

        public CyberneticImplant()
        {
            
        }

        private void ActuallyEquip()
        {
            
        }

        public override void UpdateEquipped(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.UpdateEquipped(gameTime, playerEntity);

            // The double jump is only considered while EnableDoubleJump is set and the HUD's
            // cybernetics window reports this implant's slot as active.
            if (EnableDoubleJump && SpaceGame._hud._cyberneticsWindow.IsSlotActive(EquipSlot))
            {
                // Recharging on the ground happens before the cooldown check, so landing restores
                // the charge even within 100 ms of the last mobility special.
                if (playerEntity.IsOnGround())
                {
                    _doubleJumpCharged = true;
                }

                // Cooldown is measured against LastMobilitySpecialActivatedTime, a timestamp kept
                // on the player rather than on this implant: if it was set 60 ms ago, diff is 60
                // ms and nothing below runs this frame.
                var diff = DateTime.Now - playerEntity.LastMobilitySpecialActivatedTime;
                if (diff.TotalMilliseconds > 100)
                {
                    if (playerEntity.IsOnGround())
                    {
                        _doubleJumpCharged = true;
                    }
                    // Fires only on a fresh press: the jump is held now (HoldingSpace) but the
                    // bound jump key was not down in the previous keyboard state, the player is
                    // airborne this frame and was airborne last frame, and the charge is unused.
                    // Holding the key from the ground jump never triggers it; the key must be
                    // released and pressed again in the air.
                    if (playerEntity.HoldingSpace &&
                        !GameInput._oldKeyboardState.IsKeyDown(KeyBindingsHandler.GetBoundKey(BindableAction.JUMP)) &&
                        !playerEntity.IsOnGround() && !_wasOnGround && _doubleJumpCharged)
                    {
                        // The charge is spent and the cooldown time stamped before the effects
                        // play, so the following 100 ms of frames skip this block and no second
                        // double jump can happen until landing.
                        _doubleJumpCharged = false;
                        playerEntity.ImmediateJump();
                        playerEntity.LastMobilitySpecialActivatedTime = DateTime.Now;
                        PlayParticleTriggers(playerEntity, "DOUBLEJUMP");
                        PlaySoundFXTriggers(playerEntity, "DOUBLEJUMP");
                    }
                }
            }

            // Recorded every frame, even when the double jump is off or the slot is inactive, so
            // the previous-frame ground state is current whenever the ability becomes usable.
            _wasHoldingJump = playerEntity.HoldingSpace;
            _wasOnGround = playerEntity.IsOnGround();
        }

        /// <summary>
        /// Stages this implant as the slot's next implant and moves the item into the cybernetics
        /// window; unlike UseEquipArmor it does not call equipPlayer.
        /// </summary>
        public override void Use(PlayerEntity playerEntity, SignsOfLife.UI.Hud hud, SignsOfLife.Maps.Map map)
        {
            CyberneticsWindow cyberneticsWindow = hud.getCyberneticsWindow();

            Rectangle rect = Rectangle.Empty;
            CyberneticImplant existingImplant = null;

            rect = CyberneticsWindow.GetSlotBounds(EquipSlot);
            existingImplant = CyberneticsWindow.GetNextImplant(playerEntity, EquipSlot);

            // An implant already staged for this slot is displaced: it is cleared from the slot,
            // taken out of the window and handed back to the player's inventory through
            // AddItemRandom.
            if (existingImplant != null)
            {
                CyberneticsWindow.SetNextImplant(playerEntity, null, EquipSlot);
                cyberneticsWindow.RemoveItem(existingImplant, true);
                playerEntity.GetInventory().AddItemRandom(existingImplant);
            }

            CyberneticsWindow.SetNextImplant(playerEntity, this, EquipSlot);

            // Centers the item in the slot rectangle using integer division: a 40-wide slot at X
            // 100 and a 16-wide item give 100 + (20 - 8) = 112.
            LocalX = rect.X + ((rect.Width / 2) - (Width / 2));
            LocalY = rect.Y + ((rect.Height / 2) - (Height / 2));

            // The item leaves its current container only when that container is not the
            // cybernetics window, so an implant already in the window stays there; the Contains
            // check below likewise keeps it from being added twice.
            Container cont = getContainer();
            if (cont != null)
            {
                if (cont is SignsOfLife.UI.Gumps.CyberneticsWindow == false)
                {
                    getContainer().RemoveItem(this, true);
                }
            }

            if (cyberneticsWindow.Contents.Contains(this) == false)
            {
                cyberneticsWindow.AddItem(this);
            }

            // Clears the HUD's hovered item now that this item has moved to the slot.
            hud.HoveringOverItem(null);

            // The HUD changes apply only to the local player: the equipment window switches to its
            // cybernetics view and the player's inventory element is removed from and re-added to
            // the HUD.
            if (playerEntity != null && playerEntity == SpaceGame._playerEntity)
            {
	            SpaceGame._hud._equipWindow.SwitchToCybernetics();
                SpaceGame._hud.RemoveUIElement(playerEntity._inventory);
                SpaceGame._hud.AddUIElement(playerEntity._inventory);
            }
        }

        /// <summary>
        /// Installs this implant immediately at the given bounds rather than staging it, and
        /// finishes by equipping it with network notice.
        /// </summary>
        protected void UseEquipArmor(PlayerEntity playerEntity, SignsOfLife.UI.Hud hud, SignsOfLife.Maps.Map map, CyberneticImplant existingImplant, Rectangle bounds)
        {
            CyberneticsWindow cyberneticsWindow = hud.getCyberneticsWindow();

            // A displaced implant is removed from the window and unequipped without network
            // notice, and goes back to the inventory only when this is the local player.
            if (existingImplant != null)
            {
                cyberneticsWindow.RemoveItem(existingImplant, true);
                existingImplant.unEquipPlayer(playerEntity, false);
                if (playerEntity == SpaceGame._playerEntity)
                {
                    playerEntity.GetInventory().AddItemRandom(existingImplant);
                }
            }

            LocalX = bounds.X + ((bounds.Width / 2) - (Width / 2));
            LocalY = bounds.Y + ((bounds.Height / 2) - (Height / 2));

            if (getContainer() != null)
                getContainer().RemoveItem(this, true);
            cyberneticsWindow.AddItem(this);

            equipPlayer(playerEntity, true);
        }

        /// <summary>
        /// Registers the implant in the player's equipment slot first, then adds the derived held
        /// item if one is configured, and only then runs the base equip logic with the given
        /// network flag.
        /// </summary>
        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.EquipArmor(this, EquipSlot);

            if (HasDerivedHeldItem)
            {
                // A new item is created from the UUID string on each equip; if the result is null
                // or not a HeldItem, the cast yields null and nothing is added.
                var derivedItem = (InventoryItemHandler.GetNewInventoryItemByUniqueIDString(DerivedHeldItemUUID)) as HeldItem;
                if (derivedItem != null)
                {
                    playerEntity.AddDerivedHeldItem(derivedItem);
                }
            }

            base.equipPlayer(playerEntity, notifyNetwork);
        }

        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            if (HasDerivedHeldItem)
            {
                // Matching is by item type, not by instance, so every derived held item of that
                // type is removed, whichever equip added it.
                var itemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID(DerivedHeldItemUUID);
                // Matches are collected first and removed in a second loop, so
                // RemoveDerivedHeldItem is not called while getDerivedWeapons is being enumerated.
                var heldItemsList = new List<HeldItem>();

                foreach (var heldItem in playerEntity.getDerivedWeapons())
                {
                    if (heldItem.NewInventoryItemType == itemType)
                    {
                        heldItemsList.Add(heldItem);
                    }
                }

                if (heldItemsList.Count > 0)
                {
                    foreach (var heldItem in heldItemsList)
                    {
                        playerEntity.RemoveDerivedHeldItem(heldItem);    
                    }
                }
            }

            base.unEquipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Draws this implant's texture on the back upper arm bone; the tint, gender choice and
        /// shader reset below repeat in each Draw method.
        /// </summary>
        public void DrawBackUpperarm(SpriteBatch spriteBatch, PlayerEntity playerEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            // When the implant can be hued and its hue is not transparent, the shared ColorShader
            // gets a solid texture of that color as its blend input and desaturation 1 before the
            // bone is drawn.
            if (CanHue && HueColor != Color.Transparent)
            {
	            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
	            Graphics.ColorShader.Parameters["desaturation"].SetValue(1);
            }

            // Any gender other than MALE uses the female texture; a null name skips the draw for
            // that bone.
            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (BackUpperArmTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backUpperArmBoneName, BackUpperArmTextureName, ref playerEntity);
                }
            }
            else
            {
                if (FemaleBackUpperArmTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backUpperArmBoneName, FemaleBackUpperArmTextureName, ref playerEntity);
                }
            }

            // The shader is reset to a transparent blend and desaturation 0 whether or not a tint
            // was applied, because ColorShader is shared and later draws would otherwise inherit
            // this implant's hue.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
			Graphics.ColorShader.Parameters["desaturation"].SetValue(0);
        }

        public void DrawFrontUpperarm(SpriteBatch spriteBatch, PlayerEntity playerEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
	            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
	            Graphics.ColorShader.Parameters["desaturation"].SetValue(1);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (FrontUpperArmTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontUpperArmBoneName, FrontUpperArmTextureName, ref playerEntity);
                }
            }
            else
            {
                if (FemaleFrontUpperArmTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontUpperArmBoneName, FemaleFrontUpperArmTextureName, ref playerEntity);
                }
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
			Graphics.ColorShader.Parameters["desaturation"].SetValue(0);
        }

        /// <summary>
        /// The forearm and hand methods call DrawBone for either gender without checking the
        /// texture name first.
        /// </summary>
        public void DrawBackForearm(SpriteBatch spriteBatch, PlayerEntity playerEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
	            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
	            Graphics.ColorShader.Parameters["desaturation"].SetValue(1);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
	            DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backForearmBoneName, BackLowerArmTextureName, ref playerEntity);
            }
            else
            {
	            DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backForearmBoneName, FemaleBackLowerArmTextureName, ref playerEntity);
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
			Graphics.ColorShader.Parameters["desaturation"].SetValue(0);
        }

        /// <summary>
        /// Back and front hand share one texture name per gender; only the bone name differs from
        /// DrawFrontGlove.
        /// </summary>
        public void DrawBackGlove(SpriteBatch spriteBatch, PlayerEntity playerEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
	            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
	            Graphics.ColorShader.Parameters["desaturation"].SetValue(1);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
	            DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backHandBoneName, HandTextureName, ref playerEntity);
            }
            else
            {
	            DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backHandBoneName, FemaleHandTextureName, ref playerEntity);
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
			Graphics.ColorShader.Parameters["desaturation"].SetValue(0);
        }

        public void DrawFrontForearm(SpriteBatch spriteBatch, PlayerEntity playerEntity, AnimationPlayer animationPlayer, Animation animation)
        {

            if (CanHue && HueColor != Color.Transparent)
            {
	            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
	            Graphics.ColorShader.Parameters["desaturation"].SetValue(1);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
	            DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontForearmBoneName, FrontLowerArmTextureName, ref playerEntity);
            }
            else
            {
	            DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontForearmBoneName, FemaleFrontLowerArmTextureName, ref playerEntity);
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
			Graphics.ColorShader.Parameters["desaturation"].SetValue(0);
        }

        public void DrawFrontGlove(SpriteBatch spriteBatch, PlayerEntity playerEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
	            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
	            Graphics.ColorShader.Parameters["desaturation"].SetValue(1);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
	            DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontHandBoneName, HandTextureName, ref playerEntity);
            }
            else
            {
	            DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontHandBoneName, FemaleHandTextureName, ref playerEntity);
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
			Graphics.ColorShader.Parameters["desaturation"].SetValue(0);
        }

        /// <summary>
        /// The leg, pelvis and foot methods take no AnimationPlayer argument and pass the player's
        /// own _animationPlayer by reference instead.
        /// </summary>
        public void DrawBackLeg(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
	            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
	            Graphics.ColorShader.Parameters["desaturation"].SetValue(1);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (BackUpperlegTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backThighBoneName, BackUpperlegTextureName, ref playerEntity);
                }
            }
            else
            {
                if (FemaleBackUpperlegTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backThighBoneName, FemaleBackUpperlegTextureName, ref playerEntity);
                }
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
			Graphics.ColorShader.Parameters["desaturation"].SetValue(0);
        }

        public void DrawFrontLeg(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
	            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
	            Graphics.ColorShader.Parameters["desaturation"].SetValue(1);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (FrontUpperlegTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontThighBoneName, FrontUpperlegTextureName, ref playerEntity);
                }
            }
            else
            {
                if (FemaleFrontUpperlegTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontThighBoneName, FemaleFrontUpperlegTextureName, ref playerEntity);
                }
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
			Graphics.ColorShader.Parameters["desaturation"].SetValue(0);
        }

        public void DrawPelvis(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
	            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
	            Graphics.ColorShader.Parameters["desaturation"].SetValue(1);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (PelvisTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._pelvisBoneName, PelvisTextureName, ref playerEntity);
                }
            }
            else
            {
                if (FemalePelvisTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._pelvisBoneName, FemalePelvisTextureName, ref playerEntity);
                }
            }
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
			Graphics.ColorShader.Parameters["desaturation"].SetValue(0);
        }

        public void DrawFrontFoot(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
	            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
	            Graphics.ColorShader.Parameters["desaturation"].SetValue(1);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (FootTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontFootBoneName, FootTextureName, ref playerEntity);
                }
            }
            else
            {
                if (FemaleFootTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontFootBoneName, FemaleFootTextureName, ref playerEntity);
                }
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
			Graphics.ColorShader.Parameters["desaturation"].SetValue(0);
        }

        /// <summary>
        /// Both feet use the same FootTextureName or FemaleFootTextureName; only the bone name
        /// differs from DrawFrontFoot.
        /// </summary>
        public void DrawBackFoot(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
	            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
	            Graphics.ColorShader.Parameters["desaturation"].SetValue(1);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (FootTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backFootBoneName, FootTextureName, ref playerEntity);
                }
            }
            else
            {
                if (FemaleFootTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backFootBoneName, FemaleFootTextureName, ref playerEntity);
                }
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
			Graphics.ColorShader.Parameters["desaturation"].SetValue(0);
        }

        public void DrawFrontLowerLeg(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
	            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
	            Graphics.ColorShader.Parameters["desaturation"].SetValue(1);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (FrontLowerlegTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontLowerLegBoneName, FrontLowerlegTextureName, ref playerEntity);
                }
            }
            else
            {
                if (FemaleFrontLowerlegTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontLowerLegBoneName, FemaleFrontLowerlegTextureName, ref playerEntity);
                }
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
			Graphics.ColorShader.Parameters["desaturation"].SetValue(0);
        }

        public void DrawBackLowerLeg(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
	            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
	            Graphics.ColorShader.Parameters["desaturation"].SetValue(1);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (BackLowerlegTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backLowerLegBoneName, BackLowerlegTextureName, ref playerEntity);
                }
            }
            else
            {
                if (FemaleBackLowerlegTextureName != null)
                {
	                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backLowerLegBoneName, FemaleBackLowerlegTextureName, ref playerEntity);
                }
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
			Graphics.ColorShader.Parameters["desaturation"].SetValue(0);
        }

        /// <summary>
        /// Draws the texture region at DisplayPos, rotated by Rotation about the region's center;
        /// adding the half size to the position offsets the centered origin so an unrotated
        /// sprite's top-left lands on DisplayPos.
        /// </summary>
        public void DrawInstalling(SpriteBatch spriteBatch, Rectangle spriteBounds)
        {
            // Halves use integer division before the float cast: a region 15 pixels wide gives 7,
            // not 7.5.
            float halfWidth = (float)(spriteBounds.Width / 2);
            float halfHeight = (float)(spriteBounds.Height / 2);
            spriteBatch.Draw(Texture, new Vector2(DisplayPos.X + halfWidth, DisplayPos.Y + halfHeight), spriteBounds, Color.White, Rotation, new Vector2(halfWidth, halfHeight), Vector2.One, SpriteEffects.None, 0.0f);
        }
    }
}
