/*
 * Provides the club behavior shared by the bat, bone, platinum, skull, wooden and wrench clubs.
 * Each loads the same four club animations and compiled texture, and they differ only in which
 * texture region they draw and which config entry gives their collision points. Attack input sets
 * the player's war time and starts the primary or secondary attack when neither an attack nor a
 * hold transition is running, then broadcasts it. Between attacks, HandleAnimations eases to a
 * combat hold pose while war time is positive and to an idle pose otherwise. Each draw puts the
 * sprite on the animated club bone, over its motion blur.
 */
using Demina;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.XML;

using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class Club : MeleeWeapon
    {
        protected Texture2D _clubCompiledTexture;
        protected TextureDictionary _clubDict;

        /// <summary>
        /// Names the animation bone that both the motion blur and the sprite follow; it is the same
        /// for every club and separate from the collision bone name given to the constructor.
        /// </summary>
        protected static string _clubBoneName = "club";

        private static string _animationsWeaponsMeleeClubClubdict = "Animations/Weapons/Melee/Club/clubDict";

        public Club(string itemName, string itemTextureName, string heldTextureName, string collisionBoneName) : base(itemName, itemTextureName, collisionBoneName)
        {
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Weapons/Melee/Club/club_hold"));
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Weapons/Melee/Club/club_idle"));
            AddAnimation("primaryAttack", ContentHandler.GetAnimation("Animations/Weapons/Melee/Club/club_combo_1"));
            AddAnimation("secondaryAttack", ContentHandler.GetAnimation("Animations/Weapons/Melee/Club/club_combo_2"));

            _clubDict = ContentHandler.getTextureDictionary(_animationsWeaponsMeleeClubClubdict);
            _clubCompiledTexture = _clubDict.Texture;
            // heldTextureName picks this club's region in the shared dictionary; its origin is
            // used both to draw the sprite and to offset the collision points.
            _collisionBoneTextureBounds = ContentHandler.getTextureBounds(heldTextureName, _animationsWeaponsMeleeClubClubdict);

            // Set up collision points
            MeleeWeaponData meleeWeaponConfigData = Config.GetMeleeWeaponConfigData(itemName);

            // The config entry above is looked up by itemName, the display name passed in by the
            // subclass.
            Vector2 origin = _collisionBoneTextureBounds.Origin;

            // The actual collision points are offset by the weapons origin, which is specified in its config
            List<Vector2> newCoords = new List<Vector2>();

            List<Vector2> rawCoords = meleeWeaponConfigData.CollisionPoints;

            foreach (Vector2 coord in rawCoords)
            {
                // Example: a config point (30, 4) with origin (8, 4) becomes (22, 0), so each
                // point is relative to the sprite's pivot.
                newCoords.Add(new Vector2(coord.X - origin.X, coord.Y - origin.Y));
            }

            CollisionPoints = newCoords;

            HasWarTime = true;
        }
        
        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);
            
            HandleMotionBlur(gameTime, _clubBoneName);
        }

        protected override void ClickedSwing(PlayerEntity playerEntity, int identifier)
        {
            // War time is refreshed on every attack input, even when the attack below is refused,
            // so StartHoldAnimation and HandleAnimations pick the hold pose while it stays above
            // zero.
            playerEntity.WarTime = 5000;

            // Identifier 0 is the primary attack and 1 the secondary; any other value, or input
            // during an attack or a hold transition, starts nothing.
            if (identifier == 0 && !Attacking && !_holdAnimationPlayer.Transitioning)
            {
                // Start a primary attack
                PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);

                // Sent after the local start so other players see the same attack.
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
            else if (identifier == 1 && !Attacking && !_holdAnimationPlayer.Transitioning)
            {
                // Start a secondary attack
                PerformWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);

                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
            }
        }

        protected override void Swing(PlayerEntity playerEntity, int identifier)
        {
            // Handles input step for step as ClickedSwing does.
            playerEntity.WarTime = 5000;

            if (identifier == 0 && !Attacking && !_holdAnimationPlayer.Transitioning)
            {
                // Start a primary attack
                PerformWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);

                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
            else if (identifier == 1 && !Attacking && !_holdAnimationPlayer.Transitioning)
            {
                // Start a secondary attack
                PerformWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);

                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
            }
        }

        public override void StartHoldAnimation()
        {
            // Nothing starts before a player entity is set, because war time is read from it.
            if(_curPlayerEntity == null)
            {
                return;
            }

            if (_curPlayerEntity.WarTime > 0)
            {
                _holdAnimationPlayer.StartAnimation("hold", false);
            }
            else
            {
                _holdAnimationPlayer.StartAnimation("idle", false);
            }
        }

        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
        {
            if (!Attacking)
            {
                if (playerEntity.WarTime > 0)
                {
                    // Checking the current animation and the transition flag keeps the transition
                    // from restarting every frame.
                    if (_holdAnimationPlayer.CurrentAnimation != "hold" && !_holdAnimationPlayer.Transitioning)
                    {
                        // The hold pose is reached in 0.1 while idle takes 0.6, so entering combat
                        // is faster than relaxing; both transitions reset play speed to the attack
                        // speed.
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);

                        _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                    }
                }
                else
                {
                    if (_holdAnimationPlayer.CurrentAnimation != "idle" && !_holdAnimationPlayer.Transitioning)
                    {
                        _holdAnimationPlayer.TransitionToAnimation("idle", 0.6f);

                        _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                    }
                }
            }
        }

        public override void Equipped(PlayerEntity playerEntity)
        {
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Blur is drawn first so the club sprite lies on top of it.
            DrawMotionBlur(spriteBatch, _clubCompiledTexture);

            int index = _holdAnimationPlayer.GetBoneTransformIndex(_clubBoneName);

            BoneTransformation clubBoneTransform = _holdAnimationPlayer.BoneTransformations[index];

            // Drawn at the club bone's position and rotation, pivoting on the same origin used to
            // offset the collision points.
            spriteBatch.Draw(_clubCompiledTexture, new Vector2(clubBoneTransform.Position.X, clubBoneTransform.Position.Y), _collisionBoneTextureBounds.Location, Color.White, clubBoneTransform.Rotation, _collisionBoneTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0);
        }
    }
}
