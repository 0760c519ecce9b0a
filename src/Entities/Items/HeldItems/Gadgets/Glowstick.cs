/*
 * A held glow stick built on the melee weapon base: pressing primary swings it, and if the button
 * is still held when the swing reaches its "checkHold" keyframe it switches to a lit "on"
 * animation that drains the player's energy. Each Update moves a glow level toward randomly chosen
 * targets while "on" or "swing" plays, and fades it to zero otherwise. It then finds the bulb's
 * world position from the player's front upper arm bone and the item's bulb bone, and lights the
 * map there. _holdingAttack is cleared in every Update and set again only by PrimaryAttackUpdate
 * while energy remains; the keyframe handler and HandleAnimations read it to decide whether to
 * stay lit. The draw methods use the glow level as the alpha of the lit bulb, its glow sprite and
 * an additive cyan halo.
 */
using System.Collections.Generic;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.Weapons.Melee;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    class Glowstick : MeleeWeapon
    {
        /// <summary>
        /// Every TextureBounds below is looked up in this one dictionary, and all sprites are drawn
        /// from its single texture.
        /// </summary>
        private static string _compiledTextureDictPath  = "SweetItems/Glowstick/glowstickDict";

        private static string _itemName                 = "Glowstick";
        private static string _itemTextureName          = "glowstick";
        /// <summary>
        /// The collision bone is the bulb bone, which is why the constructor rebases the collision
        /// points onto the bulb's texture origin.
        /// </summary>
        private static string _collisionBoneName        = "glowstick_bulb";

        private static string _handleBoneName           = "glowstick_handle";
        private static string _shaftBoneName            = "glowstick_shaft";
        private static string _bulbBoneName             = "glowstick_bulb";
        private static string _bulbGlowBoneName         = "glowstick_glow";

        private static string _handleTextureName        = "glowstick_handle";
        private static string _shaftTextureName         = "glowstick_shaft";
        private static string _bulbLitTextureName       = "glowstick_bulb_lit";
        private static string _bulbUnLitTextureName     = "glowstick_bulb_unlit";
        private static string _bulbGlowTextureName      = "glowstick_glow";

        private TextureBounds _handleTextureBounds;
        private TextureBounds _shaftTextureBounds;
        private TextureBounds _bulbLitTextureBounds;
        private TextureBounds _bulbUnLitTextureBounds;
        private TextureBounds _bulbGlowTextureBounds;

        protected Texture2D _compiledTexture;
        protected TextureDictionary _animationDict;

        /// <summary>
        /// Current light radius passed to NaiveLightRadiusDynamic; it drifts toward _nextGlowLevel.
        /// </summary>
        private float _glowLevel = 0f;
        private float _nextGlowLevel = 0f;
        /// <summary>
        /// _glowLevel divided by _maxGlowLevel, which stays within 0 to 1 because targets never
        /// exceed the maximum and fading clamps at zero.
        /// </summary>
        private float _glowBulbAlpha = 0f;

        /// <summary>
        /// Once lit, the radius flickers between random targets in this 12 to 14 range.
        /// </summary>
        private float _maxGlowLevel = 14;
        private float _minGlowLevel = 12;

        private float _energyDrainPerSecond = 1f;

        /// <summary>
        /// Means the primary button is still held and energy remains this frame.
        /// </summary>
        private bool _holdingAttack = false;

        /// <summary>
        /// Written in Update and read by DrawEffect, so the halo uses the position from the last
        /// Update.
        /// </summary>
        private Vector2 _bulbGlobalCenter;

        public Glowstick() : base(_itemName, _itemTextureName, _collisionBoneName)
        {
            Name = "Glow Stick";
            Category = "Gadget";
            AddAnimation("hold", ContentHandler.GetAnimation("SweetItems/Glowstick/glowstick_default"));
            AddAnimation("on",   ContentHandler.GetAnimation("SweetItems/Glowstick/glowstick_on"));
            AddAnimation("swing",    ContentHandler.GetAnimation("SweetItems/Glowstick/glowstick_swing"));

            _animationDict         = ContentHandler.getTextureDictionary(_compiledTextureDictPath);
            _compiledTexture = _animationDict.Texture;

            _handleTextureBounds    = ContentHandler.getTextureBounds(_handleTextureName,    _compiledTextureDictPath);
            _shaftTextureBounds     = ContentHandler.getTextureBounds(_shaftTextureName,     _compiledTextureDictPath);
            _bulbLitTextureBounds   = ContentHandler.getTextureBounds(_bulbLitTextureName,   _compiledTextureDictPath);
            _bulbUnLitTextureBounds = ContentHandler.getTextureBounds(_bulbUnLitTextureName, _compiledTextureDictPath);
            _bulbGlowTextureBounds  = ContentHandler.getTextureBounds(_bulbGlowTextureName,  _compiledTextureDictPath);

            MeleeWeaponData weaponData = Config.GetMeleeWeaponConfigData(_itemName);


            // The lit bulb's texture origin is used as the bulb center for rebasing.
            Vector2 bulbCenter = _bulbLitTextureBounds.Origin;
            
            List<Vector2> collisionPoints_GlobalSpace = weaponData.CollisionPoints;//this is in global space since its loaded from XML file
            List<Vector2> collisionPoints_BulbSpace = new List<Vector2>();
            // Each configured point is shifted by the bulb origin; for example, a point (30, 10)
            // with origin (8, 4) becomes (22, 6).
            foreach( Vector2 point in collisionPoints_GlobalSpace)
            {
                collisionPoints_BulbSpace.Add(new Vector2(point.X - bulbCenter.X, point.Y - bulbCenter.Y));
            }
            CollisionPoints = collisionPoints_BulbSpace;

            // Seeds the first flicker target so Update has something to approach from the first
            // frame.
            _nextGlowLevel = GetNextGlow();

            this.NewInventoryItemType = InventoryItemType.GLOWSTICK;
        }

        /// <summary>
        /// Applies a weapon action without the local-player check, the Attacking/Transitioning
        /// guard or the network send that PrimaryAttackStart has, and it leaves CollisionsEnabled
        /// as it is. Primary plays "swing", secondary plays the lit "on" animation, and any other
        /// action is ignored.
        /// </summary>
        override protected void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25f)
        {
            switch (weaponAction)
            {
                case WeaponAction.PRIMARY_ATTACK:
                    {
                        LastGlobalCollisionPoints.Clear();
                        playerEntity.WarTime = 5000;
                        this.Attacking = true;
                        _holdAnimationPlayer.TransitionToAnimation("swing", 0.25f);
                        _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                        break;
                    }

                case WeaponAction.SECONDARY_ATTACK:
                    {
                        LastGlobalCollisionPoints.Clear();
                        playerEntity.WarTime = 5000;
                        this.Attacking = true;
                        _holdAnimationPlayer.TransitionToAnimation("on", 0.25f);
                        _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                        break;
                    }
            }
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);
            // If the button is still held at this point, the swing turns into the lit pose;
            // Attacking and collisions are switched off so the lit stick does not count as an
            // attack.
            if (e.TriggerString == "checkHold")
            {
                if (this._holdingAttack)
                {
                    _holdAnimationPlayer.TransitionToAnimation("on", 0.5f);
                    _holdAnimationPlayer.PlaySpeedMultiplier = 1;
                    this.Attacking = false;
                    this.CollisionsEnabled = false;
                }
            }
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // Cleared every frame; PrimaryAttackUpdate sets it again only while the button is held
            // and energy is above zero.
            this._holdingAttack = false;

            // Base rate of 5 glow units per second, for example about 0.083 in a 16.67 ms frame.
            float glowRateOfChange = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 5.0f;

            if (this._holdAnimationPlayer.CurrentAnimation == "on" || this._holdAnimationPlayer.CurrentAnimation == "swing")
            {

                if (_glowLevel < _minGlowLevel)
                {
                    // Below the minimum, for example when first lit from 0, the rate becomes 25
                    // per second, so reaching about 12 takes roughly half a second.
                    glowRateOfChange *= 5;
                }

                

                // On reaching or passing the target, the level snaps to it and a new random target
                // is picked, which gives the continuous flicker.
                if (_glowLevel < _nextGlowLevel)
                {
                    _glowLevel += glowRateOfChange;
                    if (_glowLevel >= _nextGlowLevel)
                    {
                        _glowLevel = _nextGlowLevel;
                        _nextGlowLevel = GetNextGlow();
                    }
                }
                else
                {

                    // This branch also runs when the level equals the target, which then
                    // immediately snaps and picks a new target.
                    _glowLevel -= glowRateOfChange;
                    if (_glowLevel <= _nextGlowLevel)
                    {
                        _glowLevel = _nextGlowLevel;
                        _nextGlowLevel = GetNextGlow();
                    }
                }
            }
            else
            {
                if (_glowLevel > 0)
                {
                    // Fades out at 25 units per second, so a full 14 reaches zero in about 0.56
                    // seconds, clamped at zero.
                    _glowLevel -= glowRateOfChange * 5;
                    if (_glowLevel < 0)
                    {
                        _glowLevel = 0;
                    }
                }
            }

            // The front upper arm bone's position gives the pivot the held item rotates around.
            int boneTransformationIndex = playerEntity._animationPlayer.GetBoneTransformIndex(playerEntity._frontUpperArmBoneName);
            BoneTransformation playerBoneTransformation = playerEntity._animationPlayer.BoneTransformations[boneTransformationIndex];

            Vector2 bulbCenterTransform = new Vector2(
                playerEntity.X + playerEntity._animationOffsetX,
                playerEntity.Y + playerEntity._animationOffsetY + playerBoneTransformation.Position.Y
            );

            // Flipping mirrors the bone's X offset: it is added when flipped and subtracted
            // otherwise.
            if (playerEntity.IsFlipped)
            {
                bulbCenterTransform.X += playerBoneTransformation.Position.X;
            }
            else
            {
                bulbCenterTransform.X -= playerBoneTransformation.Position.X;
            }

            // The bulb bone offset is stacked on the arm offset to place the bulb before rotation.
            boneTransformationIndex = this._holdAnimationPlayer.GetBoneTransformIndex(_bulbBoneName);
            BoneTransformation gadgetBoneTransformation = this._holdAnimationPlayer.BoneTransformations[boneTransformationIndex];

             _bulbGlobalCenter = new Vector2(
                 playerEntity.X + playerEntity._animationOffsetX,
                 playerEntity.Y + playerEntity._animationOffsetY + playerBoneTransformation.Position.Y + gadgetBoneTransformation.Position.Y
             );

            if (playerEntity.IsFlipped)
            {
                _bulbGlobalCenter.X += playerBoneTransformation.Position.X + gadgetBoneTransformation.Position.X;
            }
            else
            {
                _bulbGlobalCenter.X -= playerBoneTransformation.Position.X + gadgetBoneTransformation.Position.X;
            }

            // Rotates the unrotated bulb position around the arm pivot by the player's hold
            // rotation.
            _bulbGlobalCenter = GeomUtils.rotatePoint(_bulbGlobalCenter, bulbCenterTransform, playerEntity.HoldRotation);
            //add light
            if (_glowLevel > 0)
            { 
                playerEntity._map.NaiveLightRadiusDynamic(_bulbGlobalCenter, _glowLevel);
            }

            // Computed after the glow step so both draw methods use this frame's level.
            _glowBulbAlpha = _glowLevel / _maxGlowLevel;
        }

        public float GetNextGlow()
        {
            // Uniform in [min, max); for example, NextDouble of 0.25 gives 0.25 * 2 + 12 = 12.5.
            return((float)MathUtils.random.NextDouble() * (_maxGlowLevel - _minGlowLevel) + _minGlowLevel);
        }

        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
        {
            // Returns to "hold" once nothing is active: not attacking, button not held (for
            // example after energy runs out while lit) and no transition under way.
            if (!this.Attacking && !this._holdingAttack && this._holdAnimationPlayer.CurrentAnimation != "hold" && !this._holdAnimationPlayer.Transitioning)
            {
                this.CollisionsEnabled = false;
                this._holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                this._holdAnimationPlayer.PlaySpeedMultiplier = 1f;
            }
        }

        public override void Equipped(PlayerEntity playerEntity)
        {
        }

        /// <summary>
        /// Draw order stacks the parts: shaft, handle, the unlit bulb, then the lit bulb and glow
        /// on top, faded by the glow alpha so the bulb blends from unlit to lit.
        /// </summary>
        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            int boneTransformationIndex = this._holdAnimationPlayer.GetBoneTransformIndex(_shaftBoneName);
            BoneTransformation shaftBoneTransformation = this._holdAnimationPlayer.BoneTransformations[boneTransformationIndex];
                
            boneTransformationIndex = this._holdAnimationPlayer.GetBoneTransformIndex(_handleBoneName);
            BoneTransformation handleBoneTransformation = this._holdAnimationPlayer.BoneTransformations[boneTransformationIndex];

            boneTransformationIndex = this._holdAnimationPlayer.GetBoneTransformIndex(_bulbBoneName);
            BoneTransformation bulbTransformation = this._holdAnimationPlayer.BoneTransformations[boneTransformationIndex];

            spriteBatch.Draw(_compiledTexture, new Vector2(shaftBoneTransformation.Position.X, shaftBoneTransformation.Position.Y), _shaftTextureBounds.Location, Color.White, shaftBoneTransformation.Rotation, _shaftTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0.0f);
            spriteBatch.Draw(_compiledTexture, new Vector2(handleBoneTransformation.Position.X, handleBoneTransformation.Position.Y), _handleTextureBounds.Location, Color.White, handleBoneTransformation.Rotation, _handleTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0.0f);
            spriteBatch.Draw(_compiledTexture, new Vector2(bulbTransformation.Position.X,   bulbTransformation.Position.Y),   _bulbUnLitTextureBounds.Location, Color.White, bulbTransformation.Rotation, _bulbUnLitTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0.0f);
            spriteBatch.Draw(_compiledTexture, new Vector2(bulbTransformation.Position.X,   bulbTransformation.Position.Y),   _bulbLitTextureBounds.Location, Color.White * _glowBulbAlpha, bulbTransformation.Rotation, _bulbLitTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0.0f);
            // The glow sprite uses half the lit bulb's alpha.
            spriteBatch.Draw(_compiledTexture, new Vector2(bulbTransformation.Position.X,   bulbTransformation.Position.Y),   _bulbGlowTextureBounds.Location, Color.White * 0.5f * _glowBulbAlpha, bulbTransformation.Rotation, _bulbGlowTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0.0f);          
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            // Only the local player starts attacks here; other players' attacks arrive as weapon
            // actions.
            if (playerEntity != SpaceGame._playerEntity)
            {
                return;
            }

            base.PrimaryAttackStart(playerEntity);

            // A press is ignored while a swing or an animation transition is already in progress.
            if (!this.Attacking && !this._holdAnimationPlayer.Transitioning)
            {

                this.Attacking = true;
                this.LastGlobalCollisionPoints.Clear();
                this.CollisionsEnabled = false;
                this._holdAnimationPlayer.TransitionToAnimation("swing",0.25f);
                this._holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;

                //steam
                Network.SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.PRIMARY_ATTACK);
            }
        }

        public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawEffect(spriteBatch, playerEntity);

            // Opens its own additive batch for the halo and ends it before returning.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            // The gradient is centered on the bulb and scaled 8 times, tinted cyan at half the
            // glow alpha.
            spriteBatch.Draw(Graphics._circularGradient, _bulbGlobalCenter, Graphics._circularGradient.Bounds, Color.Cyan * 0.5f * _glowBulbAlpha, 0f, new Vector2(Graphics._circularGradient.Width * 0.5f, Graphics._circularGradient.Height * 0.5f), 8f, SpriteEffects.None, 0f);

            spriteBatch.End();
        }

        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            if (playerEntity != SpaceGame._playerEntity)
            {
                return;
            }

            // Releasing while lit returns to "hold"; releasing mid-swing does nothing here, and
            // the "checkHold" keyframe then finds the flag cleared.
            if ( _holdAnimationPlayer.CurrentAnimation == "on" && !_holdAnimationPlayer.Transitioning)
            {
                _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
            }
        }


        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            if (playerEntity != SpaceGame._playerEntity)
            {
                return;
            }

            base.PrimaryAttackUpdate(gameTime, playerEntity);

            // Drains energy by elapsed seconds times the rate, for example 0.016 for a 16 ms
            // frame, clamped at zero; at zero energy the flag stays false, so HandleAnimations
            // turns the stick off.
            if (playerEntity.Energy > 0)
            {
                playerEntity.Energy -= ((float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000)) * _energyDrainPerSecond;

                if(playerEntity.Energy < 0)
                {
                    playerEntity.Energy = 0;
                }

                this._holdingAttack = true;
            }


        }

    }
}
