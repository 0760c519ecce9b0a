/*
 * Turns the captain's head into a held key item that attacks like a melee weapon. It has three
 * animations, keyed hold, primaryAttack and secondaryAttack. A click or swing starts an attack
 * only when none is running and the animation player is not mid-transition, and each attack that
 * starts is also sent over the network. An "attackStart" keyframe turns on hit detection. The
 * primary attack lasts only while PrimaryAttackUpdate keeps being called between Updates, and
 * HandleAnimations returns to the hold pose once Attacking is false.
 */
using Demina;

using log4net;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.XML;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.Weapons;
using SignsOfLife.Entities.Items.Weapons.Melee;


namespace SignsOfLife.Entities.Items.HeldItems.Tools
{
    class CaptainHead : MeleeWeapon
    {
        private static string _itemName = "Captain's Head";

        private static string _heldCollisionBoneTextureName = "keyItem_captain_head";
        private static string _itemTextureName = "keyItem_captain_head";
        private static string _collisionBoneName = "human_head";

        protected Texture2D _compiledTexture;
        protected TextureDictionary _dict;

        private static string _textureDictPath = "Animations/Held Objects/captainHeadDict";

        /// <summary>
        /// Set by PrimaryAttackUpdate and cleared at the end of every Update, so during Update it
        /// tells whether the primary input was held since the previous Update.
        /// </summary>
        private bool _wasHoldingPrimary;

        public CaptainHead() : base(_itemName, _itemTextureName, _collisionBoneName)
        {
            Name = _itemName;
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Held Objects/_armHoldHeadIdle"));
            AddAnimation("secondaryAttack", ContentHandler.GetAnimation("Animations/Held Objects/_armHoldHeadAttack"));
            AddAnimation("primaryAttack", ContentHandler.GetAnimation("Animations/Held Objects/_armHoldHeadForward"));

            // The dictionary's texture is kept in _compiledTexture, and the same dictionary path
            // is used to look up the collision bone's texture bounds.
            _dict = ContentHandler.getTextureDictionary(_textureDictPath);
            _compiledTexture = _dict.Texture;

            _collisionBoneTextureBounds = ContentHandler.getTextureBounds(_heldCollisionBoneTextureName, _textureDictPath);
            MeleeWeaponData meleeWeaponData = Config.GetMeleeWeaponConfigData(_itemName);

            // Config collision points are shifted by the bone texture's origin so they become
            // relative to it; for example a config point (40, 10) with origin (16, 16) becomes
            // (24, -6).
            Vector2 offset = _collisionBoneTextureBounds.Origin;
            var origPoints = meleeWeaponData.CollisionPoints;
            var newPoints = new System.Collections.Generic.List<Vector2>();
            foreach (Vector2 vec in origPoints)
            {
                newPoints.Add(new Vector2(vec.X - offset.X, vec.Y - offset.Y));
            }
            CollisionPoints = newPoints;            

            HasWarTime = false;

            _holdAnimationPlayer.StartAnimation("hold", false);

            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");

            NewInventoryItemType = InventoryItemType.KEY_ITEM_CAPTAINS_HEAD; // for saving items

            IsKeyItem = true;
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            // Base handling runs first; then an "attackStart" keyframe turns on collisions and
            // plays the swing sound, so hits count only from that frame on.
            base.KeyframeTriggerEvent(sender, e);

            if (e.TriggerString == "attackStart")
            {
                CollisionsEnabled = true;
                PlaySwingSound();
            }                  
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // Once the primaryAttack animation is fully entered and PrimaryAttackUpdate has not
            // run since the last Update, Attacking goes false and HandleAnimations can return to
            // hold. While a transition is running the check is skipped.
            if (!_holdAnimationPlayer.Transitioning)
            {
                if (_holdAnimationPlayer.CurrentAnimation == "primaryAttack" && !_wasHoldingPrimary)
                {
                    Attacking = false;
                }
            }

            _wasHoldingPrimary = false;
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {

            base.PrimaryAttackUpdate(gameTime, playerEntity);

            _wasHoldingPrimary = true;
        }

        /// <summary>
        /// Starts the secondary attack (identifier 1) for the player in _curPlayerEntity, under the
        /// same guards as a click.
        /// </summary>
        public void ForceAnim()
        {
            this.ClickedSwing(_curPlayerEntity, 1);
        }

        /// <summary>
        /// Identifier 0 starts the primary attack and 1 the secondary; any other value, or input
        /// while attacking or transitioning, does nothing. Swing below applies the same rules.
        /// </summary>
        protected override void ClickedSwing(PlayerEntity playerEntity, int identifier)
        {
            if (identifier == 0 && !Attacking && !_holdAnimationPlayer.Transitioning) // primary attack
            {
                PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);

                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
            else if (identifier == 1 && !Attacking && !_holdAnimationPlayer.Transitioning) // secondary attack
            {
                PerformWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);

                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
            }
        }

        protected override void Swing(PlayerEntity playerEntity, int identifier)
        {
            if (identifier == 0 && !Attacking && !_holdAnimationPlayer.Transitioning) // primary attack
            {
                PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);

                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
            else if (identifier == 1 && !Attacking && !_holdAnimationPlayer.Transitioning) // secondary attack
            {
                PerformWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);

                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
            }
        }

        public override void StartHoldAnimation()
        {
            _holdAnimationPlayer.TransitionToAnimation("hold");
        }

        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
        {
            // Returns to hold only when no attack is running and no transition is in progress, and
            // resets the play speed to AttackSpeed.
            if (!Attacking)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "hold" && !_holdAnimationPlayer.Transitioning)
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold");
                    _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                }
            }           
        }
        
        /// <summary>
        /// Empty override, so equipping runs none of the base class's equip logic.
        /// </summary>
        public override void Equipped(PlayerEntity playerEntity)
        {
            
        }

        /// <summary>
        /// Draws the animation alone, without motion blur, with a white tint that leaves texture
        /// colors unchanged.
        /// </summary>
        protected override void DrawHeldItem(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }
    }
}
