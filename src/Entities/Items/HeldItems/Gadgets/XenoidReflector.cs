/*
 * A quick-slot key gadget that catches enemy magic projectiles near its holder and fires their
 * spells back along the holder's aim. While the primary attack is updated, including on every
 * quick-slot update, it deploys from its resting "hold" animation and reflects each
 * MagicProjectile within 64 units. Keyframe events move deploy on to activeIdle and disengage back
 * to hold, and stopping the attack starts disengage. A reflected projectile is killed on every
 * client, but only the local player recasts its spell and sends the cast over the network.
 */
using System;

using Demina;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    class XenoidReflector : HeldItem
    {
        #region Static Member Variables

        /// <summary>
        /// Shared sprite sheet for the inventory icon; the constructor picks the "xenoid_reflector"
        /// region out of it.
        /// </summary>
        private static String _compiledInventoryTexturePath = "SpriteSheets/InventorySpriteSheet";

        #endregion

        #region Constructors

        public XenoidReflector() : base(0, 0, ContentHandler.GetTexture(_compiledInventoryTexturePath), ContentHandler.GetItemTextureBounds("xenoid_reflector"))
        {
            Name = "Xenoid Reflector";
            Description = "A small portable device used to illuminate an area near the user.";
            Category = "Gadget";

            NewInventoryItemType = InventoryItemType.XENOID_REFLECTOR;
            CanGoInQuickSlot = true;
            QuickSlotToggles = true;
            QuickSlotOverrides = true;
            _hidesFrontArm = true;
            _hidesBackArm = false;
            IsKeyItem = true;
            BlocksProjectiles = true;
            _inFrontOfHand = true;
            StartHoldAnimation();
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        #endregion

        #region Equipment Overrides

        public override void Equipped(PlayerEntity playerEntity)
        {
            // Re-hides only the back-arm bones and does not call base.Equipped.
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_back");
        }


        public override void UpdateQuickSlot(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.UpdateQuickSlot(gameTime, map, playerEntity);

            // Passes _curPlayerEntity rather than the playerEntity argument, so the reflector
            // keeps deploying and reflecting whenever the quick slot is updated.
            PrimaryAttackUpdate(gameTime, _curPlayerEntity);
        }
        #endregion

        #region Helper Functions

        protected override void LoadAnimations()
        {
            AddAnimation("deploy", ContentHandler.GetAnimation("SweetItems/XenoidReflector/xenoid_reflector_deploy"));
            AddAnimation("activeIdle", ContentHandler.GetAnimation("SweetItems/XenoidReflector/xenoid_reflector_activeIdle"));
            AddAnimation("disengage", ContentHandler.GetAnimation("SweetItems/XenoidReflector/xenoid_reflector_disengage"));
            AddAnimation("hold", ContentHandler.GetAnimation("SweetItems/XenoidReflector/xenoid_reflector_inactiveIdle"));
            AddAnimation("reflect", ContentHandler.GetAnimation("SweetItems/XenoidReflector/xenoid_reflector_reflect"));
        }
        /// <summary>
        /// Overridden with an empty body, so the base held-item position calculation does not run
        /// for this item.
        /// </summary>
        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            base.DrawHeldItem(spriteBatch);
            // Draws the item's own hold animation in untinted white with no offset, after the base
            // draw.
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);
            // Chains the animation states: a finished deploy loops activeIdle, and a finished
            // disengage returns to the resting hold loop; other animations ignore completion.
            if (e.TriggerString == "animationComplete")
            {
                if (_holdAnimationPlayer.CurrentAnimation == "deploy")
                {
                    _holdAnimationPlayer.StartAnimation("activeIdle", true);
                }
                else if (_holdAnimationPlayer.CurrentAnimation == "disengage")
                {
                    _holdAnimationPlayer.StartAnimation("hold", true);
                }
            }
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);
            // Deploy starts only from a settled hold, so repeated updates while deploying or
            // active do not restart it.
            if (_holdAnimationPlayer.CurrentAnimation == "hold" && !_holdAnimationPlayer.Transitioning)
            {
                _holdAnimationPlayer.StartAnimation("deploy", true);
            }
            foreach (Projectile p in EntityHandler.GetProjectilesWithin(playerEntity.CurGlobalCenter, 64f))
            {
                // The cast yields null for any projectile that is not magic, and
                // ReflectMagicProjectile's null check then skips it.
                MagicProjectile mp = p as MagicProjectile;
                ReflectMagicProjectile(mp);
            }
        }

        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStop(playerEntity);
            // Disengages over 0.25 unless already resting in hold; a hold that is still being
            // transitioned to counts as not resting.
            if (_holdAnimationPlayer.CurrentAnimation != "hold" || _holdAnimationPlayer.Transitioning)
            {
                _holdAnimationPlayer.TransitionToAnimation("disengage", 0.25f);
            }
        }

        public void ReflectMagicProjectile(MagicProjectile magicProjectile)
        {
            // Projectiles owned by the holder are never reflected.
            if (magicProjectile != null && magicProjectile.Owner != _curPlayerEntity)
            {
                Vector2 globalPos = GetGlobalBonePosition(_curPlayerEntity, "man_forearm_front", Vector2.Zero);
                // The projectile is killed before the owner check below, so every client removes
                // it locally.
                magicProjectile.IsDead = true;
                // Only the local player's instance recasts, so the reflected spell is cast once
                // and then sent to others over the network.
                if (_curPlayerEntity == SpaceGame._playerEntity)
                {
                    float angle = _curPlayerEntity.HoldRotation;
                    // The quick-use aim is used only while quick-using and not displaying;
                    // otherwise the hold rotation is used.
                    if (QuickUsing && !QuickDisplaying)
                    {
                        angle = _curPlayerEntity.PointRotation;
                    }
                    if (!_curPlayerEntity.IsFlipped)
                    {
                        angle -= MathHelper.Pi;
                    }
                    // The radian angle is turned into degrees and rotated by -90 before being made
                    // into a launch direction.
                    Vector2 release = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(angle) - 90d);
                    // The same seed goes to the local cast and to the network message.
                    int randSeed = MathUtils.random.Next();
                    if (magicProjectile.Spell.AttemptCast(_curPlayerEntity.Map, _curPlayerEntity, (globalPos), (release), randSeed, _curPlayerEntity.LivingEntityStatusEffects.SpellDamage))
                    {
                        // SpaceGame._playerEntity is the same entity as _curPlayerEntity inside
                        // this branch, so both calls use one SpellDamage value.
                        SteamNetworkClient.SendPlayerCastSpell(_curPlayerEntity, magicProjectile.Spell, (globalPos), (release), randSeed, SpaceGame._playerEntity.LivingEntityStatusEffects.SpellDamage);
                    }
                }
            }
        }

        /// <summary>
        /// Empty override, so the base animation handling is skipped for this item.
        /// </summary>
        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
        {
        }
        public override void QuickToggle()
        {
            if (!QuickUsing)
            {
                QuickUsing = true;
                // Switching on restarts the resting hold animation, which PrimaryAttackUpdate
                // needs before it will deploy.
                StartHoldAnimation();
            }
            else
            {
                QuickUsing = false;
            }
        }
        #endregion


    }
}
