/*
 * Implements an energy-costing blade drawn as a handle and three wings, each tied to a bone of the
 * hold animation, with three blade sprites growing out from the wing bones. Keyframe triggers in
 * the attack animations set a flag that Update follows to grow or shrink a 0-to-1 blade length.
 * That length scales the blade sprites when drawing and sets the radius of a dynamic light at the
 * center blade bone. Each attack start costs energy and is refused while an attack animation plays
 * or a transition runs; otherwise the attack animation is started directly and broadcast.
 * Collision points come from config, shifted by the center blade's origin.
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
    class EntropyBlade : MeleeWeapon
    {
        /// <summary>
        /// The collision bone is the center blade, the same bone that carries the light.
        /// </summary>
        private const string COLLISION_BONE_NAME = "entblade_centerblade";

        /// <summary>
        /// Every part sprite comes from the one compiled texture dictionary at this path.
        /// </summary>
        private static string _compiledTextureDictPath = "SweetItems/EntropyBlade/entropyBladeDict";
        private static string _itemName = "Entropy Blade";
        private static string _itemTextureName = "entropy_blade";

        /// <summary>
        /// Bone names index the hold animation player's transforms, while the texture names below
        /// index the dictionary; the two sets are kept apart even where the strings match.
        /// </summary>
        private static string _handleBoneName = "entblade_handle";
        private static string _leftWingBoneName = "entblade_leftwing";
        private static string _rightWingBonename = "entblade_rightwing";
        private static string _centerWingBoneName = "entblade_center";
        private static string _leftBladeBoneName = "entblade_leftblade";
        private static string _rightBladeBoneName = "entblade_rightblade";
        private static string _centerBladeBoneName = "entblade_centerblade";


        private static string _handleTextureName = "entblade_handle";
        private static string _leftWingTextureName = "entblade_leftwing";
        private static string _rightWingTextureName = "entblade_rightwing";
        private static string _centerWingTextureName = "entblade_center";
        private static string _leftBladeTextureName = "entblade_leftblade";
        private static string _rightBladeTextureName = "entblade_rightblade";
        private static string _centerBladeTextureName = "entblade_centerblade";

        /// <summary>
        /// Bounds for each part, loaded once in the constructor; each holds a source rectangle and
        /// a pivot origin.
        /// </summary>
        private TextureBounds _handleTextureBounds;
        private TextureBounds _leftWingTextureBounds;
        private TextureBounds _rightWingTextureBounds;
        private TextureBounds _centerWingTextureBounds;
        private TextureBounds _leftBladeTextureBounds;
        private TextureBounds _rightBladeTextureBounds;
        private TextureBounds _centerBladeTextureBounds;

        /// <summary>
        /// Set and cleared only by keyframe triggers; Update reads it every frame.
        /// </summary>
        private bool _extendBlade;

        /// <summary>
        /// Holds the global position of the center blade bone, refreshed in Update while the blade
        /// length is above zero.
        /// </summary>
        private Vector2 _handPosition = Vector2.Zero;

        protected Texture2D _compiledTexture;
        protected TextureDictionary _animationDict;

        /// <summary>
        /// Light radius at full extension; the radius used is this times the blade length.
        /// </summary>
        private float _lightRange = 4.0f;

        /// <summary>
        /// Blade length from 0 (retracted) to 1 (fully out), clamped in Update.
        /// </summary>
        private float _bladeLengthPercent = 0.0f;

        /// <summary>
        /// At 16 per second a full extend or retract takes 1/16 s, about 62 ms.
        /// </summary>
        private float _bladeLengthExtendPerSecond = 16.0f;

        /// <summary>
        /// Energy taken from the player for each attack started.
        /// </summary>
        private float _energyRequired = 5;

        public EntropyBlade() : base(_itemName, _itemTextureName, COLLISION_BONE_NAME)
        {
            Category = "Melee";

            // Only hold, primary and secondary animations are added; this weapon has no idle
            // animation.
            this.AddAnimation("hold", ContentHandler.GetAnimation("SweetItems/EntropyBlade/entblade_hold"));
            this.AddAnimation("primaryAttack", ContentHandler.GetAnimation("SweetItems/EntropyBlade/entblade_swing"));
            this.AddAnimation("secondaryAttack", ContentHandler.GetAnimation("SweetItems/EntropyBlade/entblade_thrust"));

            _animationDict = ContentHandler.getTextureDictionary(_compiledTextureDictPath);
            _compiledTexture = _animationDict.Texture;

            _handleTextureBounds = ContentHandler.getTextureBounds(_handleTextureName, _compiledTextureDictPath);
            _leftWingTextureBounds = ContentHandler.getTextureBounds(_leftWingTextureName, _compiledTextureDictPath);
            _rightWingTextureBounds = ContentHandler.getTextureBounds(_rightWingTextureName, _compiledTextureDictPath);
            _centerWingTextureBounds = ContentHandler.getTextureBounds(_centerWingTextureName, _compiledTextureDictPath);
            _leftBladeTextureBounds = ContentHandler.getTextureBounds(_leftBladeTextureName, _compiledTextureDictPath);
            _rightBladeTextureBounds = ContentHandler.getTextureBounds(_rightBladeTextureName, _compiledTextureDictPath);
            _centerBladeTextureBounds = ContentHandler.getTextureBounds(_centerBladeTextureName, _compiledTextureDictPath);

            // Set up collision points
            MeleeWeaponData meleeWeaponConfigData = Config.GetMeleeWeaponConfigData(_itemName);

            // Collision points are made relative to the center blade region's origin rather than
            // the handle's.
            Vector2 origin = _centerBladeTextureBounds.Origin;

            // The actual collision points are offset by the weapons origin, which is specified in its config
            List<Vector2> newCoords = new List<Vector2>();

            List<Vector2> rawCoords = meleeWeaponConfigData.CollisionPoints;

            foreach (Vector2 coord in rawCoords)
            {
                // Example: a config point (12, 40) with origin (6, 4) becomes (6, 36).
                newCoords.Add(new Vector2(coord.X - origin.X, coord.Y - origin.Y));
            }

            CollisionPoints = newCoords;

            this.NewInventoryItemType = InventoryItemType.ENTROPY_BLADE;
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            // The base handler runs first; only the two blade triggers are handled here, and any
            // other trigger leaves the flag unchanged.
            base.KeyframeTriggerEvent(sender, e);

            if (e.TriggerString == "bladeExtend")
            {
                _extendBlade = true;
            }
            else if (e.TriggerString == "bladeRetract")
            {
                _extendBlade = false;
            }
        }

        /// <summary>
        /// Overridden with an empty body, so nothing here changes animations between attacks.
        /// </summary>
        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
        {
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            if (_extendBlade)
            {
                // Milliseconds over 1000 gives seconds; at 60 frames per second that is about
                // 0.0167 s, so the length rises about 0.27 per frame and reaches 1 on the fourth
                // frame.
                _bladeLengthPercent += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * _bladeLengthExtendPerSecond;

                // The step can overshoot, so the length is clamped to stay within 0 to 1.
                if (_bladeLengthPercent > 1.0f)
                {
                    _bladeLengthPercent = 1.0f;
                }
            }
            else
            {
                _bladeLengthPercent -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * _bladeLengthExtendPerSecond;

                if (_bladeLengthPercent < 0)
                {
                    _bladeLengthPercent = 0;
                }
            }

            // The light is added only while some blade is out; at half length its radius is 4.0 ×
            // 0.5 = 2.0.
            if (_bladeLengthPercent > 0)
            {
                _handPosition = GetGlobalBonePosition(playerEntity, _centerBladeBoneName);
                playerEntity._map.NaiveLightRadiusDynamic(_handPosition, (_lightRange * _bladeLengthPercent));
            }
        }
        protected override void HitEntity(LivingEntity livingEntity)
        {
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Each draw looks up every part bone's transform by name from the hold animation
            // player.
            int index = _holdAnimationPlayer.GetBoneTransformIndex(_handleBoneName);

            BoneTransformation handleBoneTransform = _holdAnimationPlayer.BoneTransformations[index];
            
            index = _holdAnimationPlayer.GetBoneTransformIndex(_leftWingBoneName);

            BoneTransformation leftWingBoneTransform = _holdAnimationPlayer.BoneTransformations[index];
            
            index = _holdAnimationPlayer.GetBoneTransformIndex(_rightWingBonename);

            BoneTransformation rightWingBoneTransform = _holdAnimationPlayer.BoneTransformations[index];
            
            index = _holdAnimationPlayer.GetBoneTransformIndex(_centerWingBoneName);

            BoneTransformation centerWingBoneTransform = _holdAnimationPlayer.BoneTransformations[index];
            
            index = _holdAnimationPlayer.GetBoneTransformIndex(_leftBladeBoneName);

            BoneTransformation leftBladeBoneTransform = _holdAnimationPlayer.BoneTransformations[index];
            
            index = _holdAnimationPlayer.GetBoneTransformIndex(_rightBladeBoneName);

            BoneTransformation rightBladeBoneTransform = _holdAnimationPlayer.BoneTransformations[index];
            
            index = _holdAnimationPlayer.GetBoneTransformIndex(_centerBladeBoneName);

            BoneTransformation centerBladeBoneTransform = _holdAnimationPlayer.BoneTransformations[index];

            // All three blade sprites reuse the center blade's source rectangle.
            Rectangle bladeRectangle = _centerBladeTextureBounds.Location;

            // The handle is drawn first so every other part lies on top of it.
            spriteBatch.Draw(_compiledTexture,
                                new Vector2(handleBoneTransform.Position.X, handleBoneTransform.Position.Y),
                                _handleTextureBounds.Location,
                                Color.White,
                                handleBoneTransform.Rotation,
                                _handleTextureBounds.Origin,
                                new Vector2(1, 1),
                                SpriteEffects.None,
                                0);

            spriteBatch.Draw(_compiledTexture,
                                new Vector2(handleBoneTransform.Position.X, handleBoneTransform.Position.Y),
                                _handleTextureBounds.Location,
                                Color.White,
                                handleBoneTransform.Rotation,
                                _handleTextureBounds.Origin,
                                new Vector2(1, 1),
                                SpriteEffects.None,
                                0);

            // The left blade is drawn at the left wing bone, turned -0.8 radians from it, at 90%
            // opacity. Its Y scale is half the blade length, so it vanishes when retracted and
            // reaches half the center blade's length when fully out. Its pivot is the center blade
            // origin moved half the region height in Y (integer division, so 37 gives 18), and Y
            // scaling is about that pivot.
            spriteBatch.Draw(_compiledTexture,
                                new Vector2(leftWingBoneTransform.Position.X, leftWingBoneTransform.Position.Y),
                                bladeRectangle,
                                Color.White * 0.9f,
                                (leftWingBoneTransform.Rotation + -0.8f),
                                _centerBladeTextureBounds.Origin + new Vector2(0, _centerBladeTextureBounds.Location.Height / 2),
                                new Vector2(1, _bladeLengthPercent / 2),
                                SpriteEffects.None,
                                0);

            // Mirrors the left blade, turned +0.8 radians instead of -0.8.
            spriteBatch.Draw(_compiledTexture,
                                new Vector2(rightWingBoneTransform.Position.X, rightWingBoneTransform.Position.Y),
                                bladeRectangle,
                                Color.White * 0.9f,
                                (rightWingBoneTransform.Rotation + 0.8f),
                                _centerBladeTextureBounds.Origin + new Vector2(0, _centerBladeTextureBounds.Location.Height / 2),
                                new Vector2(1, _bladeLengthPercent / 2),
                                SpriteEffects.None,
                                0);

            // The center blade sits on the center wing bone with no extra turn and scales to the
            // full blade length.
            spriteBatch.Draw(_compiledTexture,
                                new Vector2(centerWingBoneTransform.Position.X, centerWingBoneTransform.Position.Y),
                                bladeRectangle,
                                Color.White * 0.9f,
                                (centerWingBoneTransform.Rotation),
                                _centerBladeTextureBounds.Origin + new Vector2(0, _centerBladeTextureBounds.Location.Height / 2),
                                new Vector2(1, _bladeLengthPercent * 1f),
                                SpriteEffects.None,
                                0);

            // Wing sprites are drawn after the blades so they cover the blade bases; they use
            // their own regions and origins at unit scale, unaffected by blade length.
            spriteBatch.Draw(_compiledTexture,
                                new Vector2(leftWingBoneTransform.Position.X, leftWingBoneTransform.Position.Y),
                                _leftWingTextureBounds.Location,
                                Color.White,
                                leftWingBoneTransform.Rotation,
                                _leftWingTextureBounds.Origin,
                                new Vector2(1, 1),
                                SpriteEffects.None,
                                0);

            spriteBatch.Draw(_compiledTexture,
                                new Vector2(rightWingBoneTransform.Position.X, rightWingBoneTransform.Position.Y),
                                _rightWingTextureBounds.Location,
                                Color.White,
                                rightWingBoneTransform.Rotation,
                                _rightWingTextureBounds.Origin,
                                new Vector2(1, 1),
                                SpriteEffects.None,
                                0);

            spriteBatch.Draw(_compiledTexture,
                                new Vector2(centerWingBoneTransform.Position.X, centerWingBoneTransform.Position.Y),
                                _centerWingTextureBounds.Location,
                                Color.White,
                                centerWingBoneTransform.Rotation,
                                _centerWingTextureBounds.Origin,
                                new Vector2(1, 1),
                                SpriteEffects.None,
                                0);
        }

        protected override void ClickedSwing(PlayerEntity playerEntity, int identifier)
        {
            // Unlike the clubs, an attack is blocked by either attack animation playing rather
            // than by the Attacking flag, and no war time is set.
            if (identifier == 0 && !_holdAnimationPlayer.Transitioning && _holdAnimationPlayer.CurrentAnimation != "primaryAttack" && _holdAnimationPlayer.CurrentAnimation != "secondaryAttack")
            {
                // With exactly 5 energy the attack goes ahead and leaves 0; with 4 nothing happens
                // and no energy is taken.
                if (playerEntity.Energy >= _energyRequired)
                {
                    playerEntity.Energy -= _energyRequired;
                }
                else
                {
                    return;
                }
                
                // Start a primary attack
                Attacking = true;

                // Clears the previous swing's global collision points before the new sweep begins.
                LastGlobalCollisionPoints.Clear();

                // The attack animation is entered directly with a 0.25 transition, played at the
                // weapon's attack speed.
                _holdAnimationPlayer.TransitionToAnimation("primaryAttack", 0.25f);
                _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;

                // Broadcast after the local start so other players see the same attack.
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
            else if (identifier == 1 && !_holdAnimationPlayer.Transitioning && _holdAnimationPlayer.CurrentAnimation != "primaryAttack" && _holdAnimationPlayer.CurrentAnimation != "secondaryAttack")
            {
                // The secondary attack pays the same energy cost under the same check.
                if(playerEntity.Energy >= _energyRequired)
                {
                    playerEntity.Energy -= _energyRequired;
                }
                else
                {
                    return;
                }

                // Start a secondary attack
                Attacking = true;

                LastGlobalCollisionPoints.Clear();

                _holdAnimationPlayer.TransitionToAnimation("secondaryAttack", 0.25f);
                _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;

                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
            }
        }

        /// <summary>
        /// Handles input exactly as ClickedSwing does, including the energy cost.
        /// </summary>
        protected override void Swing(PlayerEntity playerEntity, int identifier)
        {
            if (identifier == 0 && !_holdAnimationPlayer.Transitioning && _holdAnimationPlayer.CurrentAnimation != "primaryAttack" && _holdAnimationPlayer.CurrentAnimation != "secondaryAttack")
            {
                if (playerEntity.Energy >= _energyRequired)
                {
                    playerEntity.Energy -= _energyRequired;
                }
                else
                {
                    return;
                }

                // Start a primary attack
                Attacking = true;

                LastGlobalCollisionPoints.Clear();

                _holdAnimationPlayer.TransitionToAnimation("primaryAttack", 0.25f);
                _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;

                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
            else if (identifier == 1 && !_holdAnimationPlayer.Transitioning && _holdAnimationPlayer.CurrentAnimation != "primaryAttack" && _holdAnimationPlayer.CurrentAnimation != "secondaryAttack")
            {
                if (playerEntity.Energy >= _energyRequired)
                {
                    playerEntity.Energy -= _energyRequired;
                }
                else
                {
                    return;
                }

                // Start a secondary attack
                Attacking = true;

                LastGlobalCollisionPoints.Clear();

                _holdAnimationPlayer.TransitionToAnimation("secondaryAttack", 0.25f);
                _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;

                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.SECONDARY_ATTACK);
            }
        }

        /// <summary>
        /// Overridden with an empty body, so swings run no tile collision handling from this class.
        /// </summary>
        protected override void checkTileCollisions(PlayerEntity playerEntity, Map map, List<Vector2> curGlobalCollisionPoints, List<Vector2> lastGlobalCollisonPoints)
        {
        }
    }
}
