/*
 * A stackable consumable that plays a self-bandaging animation and, when the animation completes,
 * strips every bleed status effect from the holder and uses up one from the stack. As a held item,
 * PrimaryAttackUpdate starts it for the local player once the idle "hold" animation has settled.
 * From a quick slot, QuickUse sets QuickUsing and QuickUseReleased starts it. Each start is also
 * sent over the network as a primary weapon action, and PerformWeaponAction maps a primary or
 * secondary action to its animation. KeyframeTriggerEvent closes the cycle: back to "hold",
 * QuickUsing cleared, effects removed, and the last bandage taken out of its container and quick
 * slots.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using System;
using Lidgren.Network;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Particles;
using SignsOfLife.Network;
using SignsOfLife.UI;
using ProjectMercury;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid
{
    class Bandage : HeldItem
    {

        private bool _transitioning = false;
        private float _transitionAlpha = 0f;

        private int _holdTime = 0;

        static String _compiledInventoryTexturePath = "SpriteSheets/InventorySpriteSheet";

        private bool _fired = false;
        private bool _selfFired = false;

        /// <summary>
        /// The icon is cut from the shared inventory sprite sheet at spriteBounds; the HUD ammo box
        /// is made 35 wider than the item so the stack count fits.
        /// </summary>
        public Bandage(Rectangle spriteBounds) : base(0, 0, ContentHandler.GetTexture(_compiledInventoryTexturePath), spriteBounds)
        {
            CanGoInQuickSlot = true;
            QuickSlotOverrides = true;
            _hidesBackArm = true;
            _hidesFrontArm = true;
            AlienEnergyCostPerShot = 0;
            Stackable = true;

            DisplayHUDAmmo = true;
            AmmoBoxWidth = Width + 35;
            Category = "Consumable";
            StartHoldAnimation();
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }
        protected override void KeyframeTriggerEvent(object sender, Demina.KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            if (e.TriggerString == "animationComplete")
            {
                // Only the end of a bandaging animation applies the effect, so the healing waits
                // until the full animation has played.
                if (_holdAnimationPlayer.CurrentAnimation == "bandageSelf" || 
                    _holdAnimationPlayer.CurrentAnimation == "bandageOther")
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
                    QuickUsing = false;

                    // With no current player the item still returns to "hold", but no bleed is
                    // removed and nothing is consumed.
                    if (_curPlayerEntity != null)
                    {
                        // Walking backwards keeps RemoveAt from skipping entries: with two BLEED
                        // effects, a forward loop would remove index 0, shift the second to 0 and
                        // step past it.
                        for (int i = _curPlayerEntity._statusEffects.Count - 1; i >= 0; i--)
                        {
                            if (_curPlayerEntity._statusEffects[i].EffectType == StatusEffects.StatusEffectType.BLEED)
                            {
                                _curPlayerEntity._statusEffects.RemoveAt(i);
                            }
                        }

                        // A stack of 3 drops to 2 and returns here; only a stack of 1 goes on to
                        // be removed.
                        if (Amount > 1)
                        {
                            Amount -= 1;
                            return;
                        }
                        if (getContainer() != null)
                        {
                            getContainer().RemoveItem(this, true, -1, false);
                        }
                        // As with the last potion, no quick slot keeps pointing at the used-up bandage.
                        foreach (QuickSlot quickSlot in NewHUD._quickSlots)
                        {
                            if (quickSlot.GetItem() == this)
                            {
                                quickSlot.SetItem(null);
                            }
                        }
                    }
                }
                
            }
        }

        public override void UpdateInInventory(GameTime gameTime)
        {
            base.UpdateInInventory(gameTime);
        }

        public override void UpdateQuickSlot(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.UpdateQuickSlot(gameTime, map, playerEntity);
            // In a quick slot the item is not held, so this update drives the same primary-use
            // logic each frame through _curPlayerEntity.
            PrimaryAttackUpdate(gameTime, _curPlayerEntity);
        }

        protected override void LoadAnimations()
        {
            AddAnimation("hold", ContentHandler.GetAnimation("HeldItems/Bandage/_armBandageIdle"));
            AddAnimation("bandageSelf", ContentHandler.GetAnimation("HeldItems/Bandage/_armBandageSelf"));
            // Starts idle at once so the first use finds "hold" as the current animation.
            _holdAnimationPlayer.StartAnimation("hold", false);
        }
        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            base.DrawHeldItem(spriteBatch);
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStart(playerEntity);
            QuickUsing = false;
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);
            
            // Only the local player starts a use here; other players' uses arrive as network
            // weapon actions.
            if (playerEntity != SpaceGame._playerEntity)
            {
                return;
            }

            // During a quick use this path stays out of the way; the release handler starts the
            // animation instead.
            if (!QuickUsing)
            {
                // Requiring a settled "hold" stops a use already in progress from being restarted
                // on every frame.
                if (_holdAnimationPlayer.CurrentAnimation == "hold" && !_holdAnimationPlayer.Transitioning)
                {

                    SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
                    PlayAnimation(playerEntity);
                }
            }
        }
        private void PlayAnimation(PlayerEntity playerEntity)
        {
            _holdAnimationPlayer.TransitionToAnimation("bandageSelf", 0.25f);
            // Plays the matching body animation on the player alongside the item's own animation.
            playerEntity.OverrideAnimation("bandageSelf", 6500, 0.25f, true, true);
        }


        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);
        }

        /// <summary>
        /// Picks the item's animation for the action, then lets the base class handle the action
        /// itself.
        /// </summary>
        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25F)
        {
            switch (weaponAction)
            {
                case WeaponAction.PRIMARY_ATTACK:
                    _holdAnimationPlayer.TransitionToAnimation("bandageSelf", 0.25f);
                    break;
                case WeaponAction.SECONDARY_ATTACK:
                    _holdAnimationPlayer.TransitionToAnimation("bandageOther", 0.25f);
                    break;
            }
            base.PerformWeaponAction(playerEntity, weaponAction, transitionTime);
        }

        /// <summary>
        /// Left empty so the base class's animation handling doesn't replace the bandaging
        /// animations.
        /// </summary>
        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
        {
        }

        /// <summary>
        /// The bandage can be quick used at any time.
        /// </summary>
        public override bool CanQuickUse()
        {
            return true;
        }

        public override void QuickUse(GameTime gameTime)
        {
            // Each quick press resets the per-use flags and hold counter before the release
            // decides what happens.
            _fired = false;
            _selfFired = false;
            _holdTime = 0;
            if (!QuickUsing)
            {
                QuickUsing = true;
                StartHoldAnimation();
            }
        }

        /// <summary>
        /// Releasing the quick-use key is what actually starts the bandaging, both locally and over
        /// the network.
        /// </summary>
        public override void QuickUseReleased()
        {
            if(!_fired)
            {
                SteamNetworkClient.SendPlayerWeaponAction(SpaceGame._playerEntity, WeaponAction.PRIMARY_ATTACK);
                PlayAnimation(SpaceGame._playerEntity);
                _selfFired = true;
            }
        }
    }
}
