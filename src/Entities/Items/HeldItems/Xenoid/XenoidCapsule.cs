/*
 * A held gadget that stores one bound spell and casts it when the holder's animation reaches its
 * "fire" keyframe. A quick-slot press starts a hold: releasing before 500 ms sends a primary
 * action and plays "castVanilla", while holding longer sends a secondary action and plays
 * "castSelf", whose direction is turned half a circle. Each successful cast uses up one capsule
 * from the stack, or removes the last one from its quick slot or container. The bound spell's type
 * is saved as an integer for network sync and XML, and loading rebinds the spell and sets the
 * matching inscribed sprite.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLua;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid {
    class XenoidCapsule : HeldItem {

        private static string _compiledInventoryTexturePath = "SpriteSheets/InventorySpriteSheet";

        private static Vector2 _bindIconCenterOffset = new Vector2(17, 20);
        /// <summary>
        /// Icon bounds that take the value of _nextBindIconBounds when a transition finishes.
        /// </summary>
        private Rectangle _bindIconBounds = Rectangle.Empty;
        private Rectangle _nextBindIconBounds = Rectangle.Empty;

        private int _pID;

        /// <summary>
        /// Null until BindSpell runs. While null, the "fire" keyframe casts nothing, and both
        /// serializers write 0.
        /// </summary>
        private Spell _boundSpell;

        /// <summary>
        /// The bounds of the capsule sprite when no spell has been bound.
        /// </summary>
        private Rectangle _baseBounds;

        /// <summary>
        /// True if the capsule is currently transitioning between one spell and another.
        /// </summary>
        private bool _transitioning;

        /// <summary>
        /// Opacity of the capsule while transitioning from one binding to another.
        /// </summary>
        private float _transitionAlpha;

        /// <summary>
        /// One sprite region per spell element. GetBaseBounds picks among them, using _baseBounds
        /// as the fallback.
        /// </summary>
        private Rectangle _inscribedBodyBounds;
        private Rectangle _inscribedChaosBounds;
        private Rectangle _inscribedEnergyBounds;
        private Rectangle _inscribedFlameBounds;
        private Rectangle _inscribedFrostBounds;
        private Rectangle _inscribedMatterBounds;
        private Rectangle _inscribedMindBounds;
        private Rectangle _inscribedSpacetimeBounds;

        /// <summary>
        /// _baseBounds is captured from the plain capsule sprite before any spell is bound. With
        /// AlienEnergyCostPerShot at 0, every energy check reduces to comparing energy with the
        /// negated SpellCost.
        /// </summary>
        public XenoidCapsule()
            : base(0, 0, ContentHandler.GetTexture(_compiledInventoryTexturePath), ContentHandler.GetItemTextureBounds("xenoid_capsule")) {
            this.Name = "Strange Capsule";
            this.Description = "A strange capsule shaped object with a handle, composed of an unknown material.";
            this.Category = "Gadget";
            this._baseBounds = this.SpriteBounds;
            this.NewInventoryItemType = InventoryItemType.XENOID_CAPSULE;

            this.CanGoInQuickSlot = true;
            this.QuickSlotOverrides = true;
            this._hidesBackArm = false;
            this._hidesFrontArm = true;
            this.DisplayHUDAmmo = true;
            this.AmmoBoxWidth = 50;
            this.AlienEnergyCostPerShot = 0;

            _pID = ParticleHandler.GetNextParticleID();

            StartHoldAnimation();

            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");

            _inscribedBodyBounds = ContentHandler.GetItemTextureBounds("xenoid_capsule_inscribed_body");
            _inscribedChaosBounds = ContentHandler.GetItemTextureBounds("xenoid_capsule_inscribed_chaos");
            _inscribedEnergyBounds = ContentHandler.GetItemTextureBounds("xenoid_capsule_inscribed_energy");
            _inscribedFlameBounds = ContentHandler.GetItemTextureBounds("xenoid_capsule_inscribed_flame");
            _inscribedFrostBounds = ContentHandler.GetItemTextureBounds("xenoid_capsule_inscribed_frost");
            _inscribedMatterBounds = ContentHandler.GetItemTextureBounds("xenoid_capsule_inscribed_matter");
            _inscribedMindBounds = ContentHandler.GetItemTextureBounds("xenoid_capsule_inscribed_mind");
            _inscribedSpacetimeBounds = ContentHandler.GetItemTextureBounds("xenoid_capsule_inscribed_spacetime");
        }

        /// <summary>
        /// Milliseconds the quick-use input has been held. It is reset on each QuickUse and only
        /// grows while neither flag below is set.
        /// </summary>
        private int _holdTime;
        /// <summary>
        /// Set once a hold passes 500 ms, which blocks the release handler from also sending a
        /// primary cast.
        /// </summary>
        private bool _fired;
        /// <summary>
        /// Set when a release sends the primary cast, which stops the hold timer so that no second
        /// cast follows.
        /// </summary>
        private bool _selfFired;

        /// <summary>
        /// Handles two triggers. "animationComplete" after either cast returns to "hold" and clears
        /// QuickUsing. "fire" performs the actual cast, but only for the local player and only with
        /// a bound spell.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            if (e.TriggerString == "animationComplete") {
                if (_holdAnimationPlayer.CurrentAnimation == "castVanilla" || _holdAnimationPlayer.CurrentAnimation == "castSelf")
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
                    this.QuickUsing = false;
                }
            }

            if ((_curPlayerEntity != null) && (_curPlayerEntity == SpaceGame._playerEntity) && (e.TriggerString == "fire") && (_boundSpell != null)) {
                Vector2 origin = GetGlobalBonePosition(_curPlayerEntity, "xenite_capsule_core", new Vector2(0, 0));
                float rotation = _curPlayerEntity.HoldRotation;
                // Facing left turns the aim half a circle so that it matches the mirrored sprite.
                if (_curPlayerEntity.FacingLeft) {
                    rotation = rotation + MathHelper.Pi;
                }

                // The self-cast animation reverses the direction again, so it fires opposite to
                // the normal cast.
                if (_holdAnimationPlayer.CurrentAnimation == "castSelf") {
                    rotation += MathHelper.Pi;
                }

                // The final angle is rotation plus a quarter turn (Pi minus Pi/2), converted to a
                // unit vector.
                Vector2 direction = GeomUtils.angleRadToVector(rotation + MathHelper.Pi - 1.5707964f);

                // The origin is moved 10 units along the direction, away from the capsule core
                // bone.
                origin += direction * 10;

                // The same seed goes to the local AttemptCast and to SendPlayerCastSpell, so both
                // sides receive identical randomness.
                int rngSeed = MathUtils.random.Next();

                if (_boundSpell.AttemptCast(_curPlayerEntity.Map, _curPlayerEntity, origin, direction, rngSeed, _curPlayerEntity.LivingEntityStatusEffects.SpellDamage)) {
                    // The item is used up only when the cast succeeds. A stack of 3 drops to 2,
                    // and the last item is cleared from its quick slot (which is also sent over
                    // the network) or removed from its container.
                    if (Amount > 1) {
                        Amount = Amount - 1;
                    }
                    else if (NewHUD.IsInQuickSlot(this)) {
                        foreach (QuickSlot q in NewHUD._quickSlots) {
                            if (q.GetItem() == this) {
                                q.SetItem(null);
                                SteamNetworkClient.SendPlayerSetQuickSlotHeldItem(_curPlayerEntity, null);
                            }
                        }
                    }
                    else if (this.getContainer() != null) {
                        this.getContainer().RemoveItem(this, true);
                    }

                    // The cast is broadcast only after it has succeeded locally.
                    SteamNetworkClient.SendPlayerCastSpell(_curPlayerEntity, _boundSpell, origin, direction, rngSeed, SpaceGame._playerEntity.LivingEntityStatusEffects.SpellDamage);
                }
            }
        }

        /// <summary>
        /// The fade advances by elapsed seconds, so a full transition takes about one second. At 16
        /// ms frames, alpha reaches 1 after about 63 frames, and then the icon and sprite bounds
        /// are swapped in.
        /// </summary>
        public override void UpdateInInventory(GameTime gameTime) {
            base.UpdateInInventory(gameTime);

            if (_transitioning && _transitionAlpha < 1) {
                _transitionAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);
                if (_transitionAlpha >= 1) {
                    _transitionAlpha = 1f;
                    _bindIconBounds = _nextBindIconBounds;
                    SpriteBounds = GetBaseBounds(GetBoundSpell());
                    _transitioning = false;
                }
            }
        }

        /// <summary>
        /// Reads the element directly, so boundSpell must not be null. ELEMENT_HEAT maps to the
        /// flame sprite, and any element not listed returns the unbound capsule sprite.
        /// </summary>
        public Rectangle GetBaseBounds(Spell boundSpell) {
            switch (boundSpell.XeniteSymbolElement) {
                case XeniteSymbol.ELEMENT_BODY:
                    return _inscribedBodyBounds;
                case XeniteSymbol.ELEMENT_CHAOS:
                    return _inscribedChaosBounds;
                case XeniteSymbol.ELEMENT_ENERGY:
                    return _inscribedEnergyBounds;
                case XeniteSymbol.ELEMENT_FROST:
                    return _inscribedFrostBounds;
                case XeniteSymbol.ELEMENT_HEAT:
                    return _inscribedFlameBounds;
                case XeniteSymbol.ELEMENT_MATTER:
                    return _inscribedMatterBounds;
                case XeniteSymbol.ELEMENT_MIND:
                    return _inscribedMindBounds;
                case XeniteSymbol.ELEMENT_SPACETIME:
                    return _inscribedSpacetimeBounds;
            }
            return _baseBounds;
        }

        /// <summary>
        /// Runs the attack logic every quick-slot update, passing the stored _curPlayerEntity
        /// rather than the playerEntity argument.
        /// </summary>
        public override void UpdateQuickSlot(GameTime gameTime, Map map, PlayerEntity playerEntity) {
            base.UpdateQuickSlot(gameTime, map, playerEntity);

            this.PrimaryAttackUpdate(gameTime, this._curPlayerEntity);
        }

        /// <summary>
        /// Registers the three animation names that the attack and keyframe methods compare
        /// against, and starts in "hold".
        /// </summary>
        protected override void LoadAnimations() {
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Xenoid/XeniteCapsule/xenite_capsule_idle"));
            AddAnimation("castVanilla", ContentHandler.GetAnimation("Animations/Xenoid/XeniteCapsule/xenite_capsule_activate"));
            AddAnimation("castSelf", ContentHandler.GetAnimation("Animations/Xenoid/XeniteCapsule/xenite_capsule_activateSelf"));
            _holdAnimationPlayer.StartAnimation("hold", false);
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch) {
            base.DrawHeldItem(spriteBatch);

            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity) {
            base.PrimaryAttackStart(playerEntity);
            QuickUsing = false;
        }
        /// <summary>
        /// Acts only for the local player. While quick-use is held, the timer runs until the 500 ms
        /// threshold. Otherwise an idle, non-transitioning "hold" state starts a primary cast.
        /// </summary>
        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity) {
            base.PrimaryAttackUpdate(gameTime, playerEntity);

            if (playerEntity != SpaceGame._playerEntity)
                return;

            if (QuickUsing) {
                if (!_fired && !_selfFired) {
                    _holdTime += gameTime.ElapsedGameTime.Milliseconds;
                    // Strictly greater than 500. At 16 ms frames this is reached on the 32nd frame
                    // (512 ms).
                    if (_holdTime > 500) {
                        _fired = true;

                        // The check is made after _fired is set, so when energy is too low the
                        // hold ends without a cast and release cannot fire one either.
                        if (playerEntity.AlienEnergy < AlienEnergyCostPerShot - SpaceGame._playerEntity.LivingEntityStatusEffects.SpellCost) {
                            this.QuickUsing = false;
                            return;
                        }

                        SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
                        _holdAnimationPlayer.TransitionToAnimation("castSelf", 0.25f);

                        return;
                    }
                }
            }
            else if (_holdAnimationPlayer.CurrentAnimation == "hold" && !_holdAnimationPlayer.Transitioning) {
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
                _holdAnimationPlayer.TransitionToAnimation("castVanilla", 0.25f);
            }
        }
        /// <summary>
        /// Starts a self cast from an idle, non-transitioning "hold" state, for the local player
        /// only.
        /// </summary>
        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity) {
            base.PrimaryAttackUpdate(gameTime, playerEntity);

            if (playerEntity != SpaceGame._playerEntity)
                return;

            if (_holdAnimationPlayer.CurrentAnimation == "hold" && !_holdAnimationPlayer.Transitioning) {
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
                _holdAnimationPlayer.TransitionToAnimation("castSelf", 0.25f);
            }
        }

        /// <summary>
        /// Plays the cast animation that matches the action, always with a 0.25 s blend, then
        /// passes the action on to the base class.
        /// </summary>
        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25F)
        {
            switch (weaponAction)
            {
                case WeaponAction.PRIMARY_ATTACK:
                    _holdAnimationPlayer.TransitionToAnimation("castVanilla", 0.25F);
                    break;
                case WeaponAction.SECONDARY_ATTACK:
                    _holdAnimationPlayer.TransitionToAnimation("castSelf", 0.25F);
                    break;
            }

            base.PerformWeaponAction(playerEntity, weaponAction, transitionTime);
        }

        /// <summary>
        /// Empty: the capsule's animations change only through the attack, quick-use and keyframe
        /// methods in this class.
        /// </summary>
        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity) {
        }

        /// <summary>
        /// The threshold is the same as in the attack paths. On failure, the HUD energy indicator
        /// pulses for 5000 ms.
        /// </summary>
        public override bool CanQuickUse() {
            if (SpaceGame._playerEntity.AlienEnergy >= AlienEnergyCostPerShot - SpaceGame._playerEntity.LivingEntityStatusEffects.SpellCost) {
                return true;
            }
            NewHUD.PulsingEnergyTimeMS = 5000;
            return false;
        }
        /// <summary>
        /// Resets the per-press hold state on every call, but starts a new hold only if one is not
        /// already active and energy is enough.
        /// </summary>
        public override void QuickUse(GameTime gameTime) {
            _fired = false;
            _selfFired = false;
            _holdTime = 0;
            if (!this.QuickUsing && (SpaceGame._playerEntity.AlienEnergy >= AlienEnergyCostPerShot - SpaceGame._playerEntity.LivingEntityStatusEffects.SpellCost)) {
                this.QuickUsing = true;
                StartHoldAnimation();
            }
        }

        /// <summary>
        /// A release before the 500 ms hold has fired counts as a tap and sends the primary cast.
        /// </summary>
        public override void QuickUseReleased() {
            if (!_fired) {
                //fire off the primary attack

                if (SpaceGame._playerEntity.AlienEnergy < AlienEnergyCostPerShot - SpaceGame._playerEntity.LivingEntityStatusEffects.SpellCost) {
                    // With too little energy the hold simply ends, and nothing is sent.
                    this.QuickUsing = false;
                    return;
                }

                SteamNetworkClient.SendPlayerWeaponAction(SpaceGame._playerEntity, WeaponAction.PRIMARY_ATTACK);
                _holdAnimationPlayer.TransitionToAnimation("castVanilla", 0.25f);
                _selfFired = true;

            }
        }

        /// <summary>
        /// The rotation argument is replaced with 0, so the capsule is always drawn upright.
        /// </summary>
        public override void DrawScreenCentered(SpriteBatch spriteBatch, float screenX, float screenY, float scale, float alpha, float rotation) {
            base.DrawScreenCentered(spriteBatch, screenX, screenY, scale, alpha, 0f);
        }

        public override void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color color) {
            base.DrawInGridlessContainer(spriteBatch, container, color);
        }

        public override void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint)
        {
            base.DrawInGridlessContainer(spriteBatch, container, tintColor, behindTint);
        }

        /// <summary>
        /// Applies the end state of a transition at once, with no fade, then calls findCorners
        /// after SpriteBounds has changed.
        /// </summary>
        public void FullyTransition() {
            _bindIconBounds = _nextBindIconBounds;
            SpriteBounds = GetBaseBounds(GetBoundSpell());
            _transitioning = false;

            findCorners();
        }

        public override void DrawInWorld(SpriteBatch spriteBatch) {
            base.DrawInWorld(spriteBatch);
        }

        /// <summary>
        /// Changes the sprite at once but leaves the transition flag and icon bounds as they are.
        /// Call FullyTransition to finish those as well.
        /// </summary>
        public void BindSpell(Spell spell) {
            this._boundSpell = spell;
            this.SpriteBounds = GetBaseBounds(spell);
        }

        public Spell GetBoundSpell() {
            return this._boundSpell;
        }

        /// <summary>
        /// Writes one int after the base data: the spell type, or 0 when no spell is bound.
        /// NetworkDeserialize reads it back in the same order.
        /// </summary>
        public override void NetworkSerialize(BinaryWriter outmsg) {
            base.NetworkSerialize(outmsg);
            if (_boundSpell == null) {
                outmsg.Write(0);
                return;
            }
            outmsg.Write((int)_boundSpell.SpellType);
        }

        public override void NetworkDeserialize(BinaryReader inmsg) {
            base.NetworkDeserialize(inmsg);

            // Always reads one int and binds whatever spell GetNewSpellBySpellType returns for it,
            // including for 0.
            Spell s = Spell.GetNewSpellBySpellType((SpellType)inmsg.ReadInt32());
            this.BindSpell(s);
            this.FullyTransition();
        }

        /// <summary>
        /// Stores the spell type in a "SpellType" attribute, writing 0 when no spell is bound.
        /// </summary>
        public override void WriteXMLAttributes(XmlWriter xmlWriter) {
            base.WriteXMLAttributes(xmlWriter);

            xmlWriter.WriteStartAttribute("SpellType");
            if (_boundSpell == null) {
                xmlWriter.WriteString(0.ToString() ?? "");
                xmlWriter.WriteEndAttribute();
                return;
            }
            xmlWriter.WriteString(((int)_boundSpell.SpellType).ToString() ?? "");
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData) {
            base.ReadXMLAttributes(itemXMLData);

            int itemType = 0;
            // A missing attribute is treated as 0. A value that is present but not an integer
            // makes int.Parse throw.
            if (itemXMLData.Attribute("SpellType") != null) {
                itemType = int.Parse(itemXMLData.Attribute("SpellType").Value, System.Globalization.CultureInfo.InvariantCulture);
            }

            // As with network loading, binding is followed by FullyTransition so that the
            // inscribed sprite shows at once.
            Spell s = Spell.GetNewSpellBySpellType((SpellType)itemType);
            this.BindSpell(s);
            this.FullyTransition();
        }
    }
}
