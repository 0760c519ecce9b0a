/*
 * Turns the scissors into a melee tool with three animations: idle for hold, clip for the primary
 * attack and steady snip for the secondary attack. A click or swing starts an attack only when
 * none is running and no transition is in progress, and each attack that starts is sent over the
 * network. An "attackStart" keyframe turns hit detection on. The secondary attack lasts only while
 * SecondaryAttackUpdate keeps being called between Updates, and after that HandleAnimations
 * returns to hold.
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
    class Scissors : MeleeWeapon
    {
        private static string _itemName = "Scissors";

        private static string _heldCollisionBoneTextureName = "shears_base";
        private static string _itemTextureName = "tool_scissors";
        private static string _collisionBoneName = "shears_base";

        protected Texture2D _compiledTexture;
        protected TextureDictionary _dict;

        private static string _textureDictPath = "Animations/Tools/Shears/shearsDict";

        /// <summary>
        /// True only if SecondaryAttackUpdate ran since the last Update, which resets it at its
        /// end.
        /// </summary>
        private bool _wasHoldingSecondary;

        public Scissors() : base(_itemName, _itemTextureName, _collisionBoneName)
        {
            Name = _itemName;
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Tools/Shears/shears_idle"));
            AddAnimation("primaryAttack", ContentHandler.GetAnimation("Animations/Tools/Shears/shears_clip"));
            AddAnimation("secondaryAttack", ContentHandler.GetAnimation("Animations/Tools/Shears/shears_steadySnip"));

            // _compiledTexture and _dict come from the same dictionary path, which also supplies
            // the collision bone's texture bounds below.
            _compiledTexture = ContentHandler.getTextureDictionary(_textureDictPath).Texture;
            _dict = ContentHandler.getTextureDictionary(_textureDictPath);

            _collisionBoneTextureBounds = ContentHandler.getTextureBounds(_heldCollisionBoneTextureName, _textureDictPath);
            MeleeWeaponData meleeWeaponData = Config.GetMeleeWeaponConfigData(_itemName);

            // Each config point becomes relative to the bone texture's origin; for example (12,
            // 30) with origin (6, 6) becomes (6, 24).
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

            NewInventoryItemType = InventoryItemType.TOOL_SCISSORS; // for saving items
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            // Collisions turn on only at the "attackStart" keyframe, after base handling, so
            // frames before it cannot hit.
            if (e.TriggerString == "attackStart")
            {
                CollisionsEnabled = true;
                PlaySwingSound();
            }                  
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // A steady snip ends once its animation is active, with no transition running, and the
            // input has not been held since the last Update. The primary clip is not ended here.
            if (!_holdAnimationPlayer.Transitioning)
            {
                if(_holdAnimationPlayer.CurrentAnimation == "secondaryAttack" && !_wasHoldingSecondary)
                {
                    Attacking = false;
                }
            }

            _wasHoldingSecondary = false;
        }

        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {

            base.SecondaryAttackUpdate(gameTime, playerEntity);

            _wasHoldingSecondary = true;
        }

        /// <summary>
        /// Identifier 0 is the primary clip and 1 is the steady snip; other identifiers, or input
        /// during an attack or transition, are ignored. Swing below follows the same rules.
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
            else if (identifier == 1 && !Attacking && !_holdAnimationPlayer.Transitioning) // second attack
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
        /// Draws the animation alone, without the motion blur the hoe adds.
        /// </summary>
        protected override void DrawHeldItem(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }
    }
}
