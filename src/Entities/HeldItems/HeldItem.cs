/*
 * Base class for items a player holds in hand and uses. Each item runs its own hold animation
 * player, and its bones are placed relative to the player's front upper arm bone, both for world
 * positions (GetGlobalBonePosition) and for drawing (DrawHolding). DrawHolding layers the back
 * arm, the player and the front arm around the item, and calls empty virtual hooks that subclasses
 * fill in. HandleState turns the owner's mouse buttons into one Start on press and one Stop on
 * release, tracked by the _primaryActive and _secondaryActive flags; HandleAttacks then calls the
 * per-frame Update hooks while those flags stay set. The current ammo type is picked automatically
 * in Update when none is selected, and it is broadcast over the Steam network only when the owner
 * is the local player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Demina;
using System.Security.Cryptography;
using Steamworks;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Items;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.XML.Animations;
using ProjectMercury;
using Newtonsoft.Json;
using System.IO;
using System.Text;
using SignsOfLife.UI;

namespace SignsOfLife.Entities.HeldItems
{
    /// <summary>
    /// Subclasses supply the behaviour by overriding the empty virtual hooks: attack
    /// Start/Update/Stop, DrawHeldItem, CalculateHeldItemPositions and the animation callbacks.
    /// This class keeps the shared state and decides the order in which the hooks are called.
    /// </summary>
    class HeldItem : InventoryItem
    {
        public bool OverrideMelee
        {
            get;
            set;
        }

        static string _compiledInventoryTexturePath = "SpriteSheets/InventorySpriteSheet";
        static string _texturePath = "entitySpriteSheet";

        /// <summary>
        /// Every animation passed to AddAnimation, kept next to the hold animation player so that
        /// hide and unHide can walk all keyframes of all animations.
        /// </summary>
        protected List<Animation> _animations = new List<Animation>();

        protected Texture2D _visibleCollisionThing;
        /// <summary>
        /// Plays the item's own animations. Its bone transforms are read by GetGlobalBonePosition
        /// and the arm drawing, and its keyframe triggers reach KeyframeTriggerEvent only when one
        /// of the item-building constructors subscribed it.
        /// </summary>
        public AnimationPlayer _holdAnimationPlayer;

        /// <summary>
        /// Reset to the new delay whenever FireDelay or AltFireDelay is set; both setters write
        /// this one field, so whichever is set last wins.
        /// </summary>
        protected float _curFireTime;
        protected float _fireDelay;
        protected float _altFireDelay;

        protected InventoryItemType _curAmmoType;

        /// <summary>
        /// Edge flags set by the attack Start methods and cleared by Stop. HandleState compares
        /// them with the mouse state so that Start and Stop each run once per press and release,
        /// and HandleAttacks calls the Update hooks only while they are set.
        /// </summary>
        protected bool _primaryActive;
        protected bool _secondaryActive;
        protected bool _middleActive;

        /// <summary>
        /// Backing field for both DrawEffectThisFrame and DrewEffectLastFrame; Update and
        /// UpdateQuickSlot clear it every frame.
        /// </summary>
        bool _drawEffectThisFrame;
        List<InventoryItemType> _possibleActualAmmoTypes = new List<InventoryItemType>();

        int _damage;
        float _rateOfFire;
        float _altRateOfFire;
        int _durability;
        float _minDamage;
        float _maxDamage;

        Vector2 _projectileSpawnOffset;

        /// <summary>
        /// Owner of the item. The energy helpers dereference it, and comparing it with
        /// SpaceGame._playerEntity decides which work runs only for the local player: building the
        /// ammo item in Equipped, the ammo check in AllowAttack and the network send in SetAmmo.
        /// </summary>
        public PlayerEntity _curPlayerEntity;

        bool _quickSlotOverrides;
        bool _canGoInQuickSlot;
        bool _quickSlotToggles;
        bool _quickSlotToggled;

        bool _quickUsing;
        bool _quickDisplaying;

        /// <summary>
        /// Layering flags read by DrawHolding. With _hidesBackArm set, the back arm is drawn in a
        /// pass before the player and DrawPlayer is told to skip its own back arm; _hidesFrontArm
        /// does the same for the front arm in the pass after the player.
        /// </summary>
        public bool _hidesBackArm;
        public bool _hidesFrontArm = true;
        public bool _inFrontOfPlayer = true;
        /// <summary>
        /// When set, the item is drawn after the equipped front arm instead of before it, and the
        /// before-hand draws in both passes are skipped.
        /// </summary>
        protected bool _inFrontOfHand;
        protected bool _drawUnderTopHand;

        public bool _canEquip = true;

        float _energyCostPerShot;
        int _alienEnergyCostPerShot;

        public float _minAngle = 0.78f;

        Vector2 TrajectoryOffset = Vector2.Zero;

        public List<TinkerType> _validTinkerTypes = new List<TinkerType>();

        bool _allowUseInMenu;

        bool _showCircleAlways;

        bool _attackPosture;
        bool _heavyAttackPosture;
        bool _recoilPosture;

        public float UnequipRotationDest = 70;

        bool _ignoresRange;

        bool _isPowered = true;

        public bool BlocksProjectiles;

        public string OverrideAmmoDescriptionString;

        /// <summary>
        /// Reused by GetAmmoString, which clears it on every call; ToString returns a new string,
        /// so earlier results are not changed.
        /// </summary>
        System.Text.StringBuilder _stringBuilder = new System.Text.StringBuilder();

        public bool UsingCombatWalk;

        /// <summary>
        /// Name that StartHoldAnimation and TransitionHoldAnimation return to. It has to match a
        /// name registered through AddAnimation; the default LoadAnimations registers "hold".
        /// </summary>
        public string IdleAnimationName = "hold";

        public float EnergyDrainPerSecond;

        public bool IsTemporary;
        public float TemporaryDuration;

        InventoryItem _curAmmoItem;

        /// <summary>
        /// AmmoBoxWidth and AmmoBoxHeight are outputs of DrawAmmoDisplay. Each call resets them to
        /// zero and leaves them at zero when nothing is drawn, so callers can read the box size
        /// after drawing.
        /// </summary>
        public bool DisplayHUDAmmo;
        public int AmmoBoxWidth;
        public int AmmoBoxHeight;
        public string HUDAmmoDisplayOverrideString;

        /// <summary>
        /// Builds the item at the origin from the inventory sprite sheet, looking up the sprite
        /// rectangle by item name. It subscribes to keyframe triggers and loads animations. Because
        /// LoadAnimations is virtual, a subclass override runs here before the subclass constructor
        /// body, so it cannot rely on fields that body sets.
        /// </summary>
        public HeldItem(string itemName) : base(0, 0, ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet"), ContentHandler.GetItemTextureBounds(itemName))
        {
            Category = "weapons";
            _visibleCollisionThing = ContentHandler.GetTexture("Sprites/visibileCollisionThing");
            _holdAnimationPlayer = new AnimationPlayer();
            _holdAnimationPlayer.KeyframeTriggerEvent += KeyframeTriggerEvent;
            LoadAnimations();
            CanRename = true;
            InventoryCursorOverrideType = CursorType.USE;
        }

        /// <summary>
        /// Same setup as the name-based constructor, but with a position and sprite supplied by the
        /// caller; CanRename is left at its inherited value.
        /// </summary>
        public HeldItem(float locX, float locY, Texture2D texture, Rectangle spriteBounds) : base(locX, locY, texture, spriteBounds)
        {
            Category = "weapons";
            _visibleCollisionThing = ContentHandler.GetTexture("Sprites/visibileCollisionThing");
            _holdAnimationPlayer = new AnimationPlayer();
            _holdAnimationPlayer.KeyframeTriggerEvent += KeyframeTriggerEvent;
            LoadAnimations();
            InventoryCursorOverrideType = CursorType.USE;
        }

        /// <summary>
        /// Creates the hold animation player but loads no animations, subscribes to no keyframe
        /// triggers and sets no Category. The animation list stays empty until AddAnimation or
        /// LuaAddAnimation fills it.
        /// </summary>
        public HeldItem()
        {
            _visibleCollisionThing = ContentHandler.GetTexture("Sprites/visibileCollisionThing");
            _holdAnimationPlayer = new AnimationPlayer();
            InventoryCursorOverrideType = CursorType.USE;
        }

        /// <summary>
        /// Empty ability hooks for subclasses; nothing in this class calls them.
        /// </summary>
        public virtual void AbilityStart()
        {

        }

        public virtual void AbilityUpdate(GameTime gameTime)
        {

        }

        public virtual void AbilityEnd()
        {

        }

        public bool IsPowered()
        {
            return _isPowered;
        }

        public void SetPowered(bool powered)
        {
            _isPowered = powered;
        }

        protected float fy = 2000;

        /// <summary>
        /// Keyframe index seen on the previous HandleCompletingAnimations call. Starting at -1
        /// means the first call treats any index of 0 or above as new.
        /// </summary>
        protected int fz = -1;

        protected bool _playedFirstKeyframe;

        /// <summary>
        /// Lays out an optional ammo icon and quantity text in a padded box under drawPosition and
        /// records the box size. The text comes from GetAmmoDisplayString and the icon from the two
        /// sprite getters.
        /// </summary>
        public virtual void DrawAmmoDisplay(SpriteBatch spriteBatch, Vector2 drawPosition, int quantity)
        {
            AmmoBoxWidth = 0;
            AmmoBoxHeight = 0;
            // With the display switched off, the box size stays at zero.
            if (!DisplayHUDAmmo) return;
            String quantityString = GetAmmoDisplayString();
            Texture2D icon = GetAmmoDisplaySpriteTexture();
            Rectangle iconBounds = GetAmmoDisplaySpriteBounds();
            bool hasQuantityString = quantityString != null;
            bool hasIcon = iconBounds != Rectangle.Empty;
            // When the subclass returns no text and there is no ammo sprite, nothing is drawn and
            // the box stays 0 by 0.
            if (!hasQuantityString && !hasIcon) return;
            int padding = 10;
            Vector2 drawLoc = new Vector2(drawPosition.X, drawPosition.Y + padding);
            Vector2 quantityMeasure = Vector2.Zero;
            if (hasQuantityString) quantityMeasure = ContentHandler.SpriteFontLarge.MeasureString(quantityString);
            // With a 32-pixel-wide icon and text 50 wide, the width is 10+32+10+50+10 = 112. With
            // text only 50 wide, it is 10+50+10 = 70.
            if (hasIcon) AmmoBoxWidth = padding + iconBounds.Width + padding + (int)quantityMeasure.X + padding;
            else if (hasQuantityString) AmmoBoxWidth = padding + (int)quantityMeasure.X + padding;
            int contentHeight = 0;
            // The content height is the taller of the two parts so that both can be centred on it.
            // For an icon 32 tall and text 24 tall it is 32, which makes the box 52 tall.
            if (hasIcon && hasQuantityString) contentHeight = (int)Math.Max(iconBounds.Height, quantityMeasure.Y);
            else if (hasQuantityString) contentHeight = (int)quantityMeasure.Y;
            else if (hasIcon) contentHeight = iconBounds.Height;
            AmmoBoxHeight = padding + contentHeight + padding;
            int xLoc = (int)drawLoc.X + padding;
            // Checks the texture as well as the bounds; xLoc moves past the icon only when the
            // icon is actually drawn.
            if (icon != null && iconBounds != Rectangle.Empty)
            {
                Vector2 iconLoc = new Vector2(drawLoc.X + padding, drawLoc.Y + contentHeight / 2 - iconBounds.Height / 2);
                spriteBatch.Draw(icon, iconLoc, iconBounds, Color.White);
                xLoc += iconBounds.Width + padding;
            }
            if (hasQuantityString)
            {
                // Centres the text in the content area. With content 32 and text height 24, the
                // text starts at drawPosition.Y + 10 + 16 - 12, which is 4 pixels below the top
                // padding.
                Vector2 textLoc = new Vector2(xLoc, (int)(drawPosition.Y + padding + contentHeight / 2 - quantityMeasure.Y / 2));
                Graphics.DrawString(spriteBatch, quantityString, textLoc, DrawStringParams.Create(false, Color.Cyan, ContentHandler.SpriteFontLarge));
            }
        }

        /// <summary>
        /// The default icon is the texture of the current ammo type's item; null when no ammo is
        /// selected.
        /// </summary>
        public virtual Texture2D GetAmmoDisplaySpriteTexture()
        {
            if (CurAmmoType != InventoryItemType.NONE) return ContentHandler.GetItemTexture(CurAmmoType);
            return null;
        }

        /// <summary>
        /// The sprite rectangle for the current ammo type. Rectangle.Empty, which DrawAmmoDisplay
        /// reads as "no icon", is returned when no ammo is selected.
        /// </summary>
        public virtual Rectangle GetAmmoDisplaySpriteBounds()
        {
            if (CurAmmoType != InventoryItemType.NONE) return ContentHandler.GetItemSprite(CurAmmoType);
            return Rectangle.Empty;
        }

        /// <summary>
        /// Subclasses return the text to show; null here drops the text part of the ammo box.
        /// </summary>
        public virtual string GetAmmoDisplayString()
        {
            return null;
        }

        public virtual bool IsTakingScroll()
        {
            return false;
        }

        public virtual bool DetermineIfUseMinAngle()
        {
            return false;
        }

        /// <summary>
        /// Returns an empty string when no ammo is selected. Damage is added only when both bounds
        /// are positive: a single number when they are equal (for example "Damage: 5"), otherwise a
        /// range such as "Damage: 3 - 7".
        /// </summary>
        public string GetAmmoString()
        {
            _stringBuilder.Clear();
            if (CurAmmoType != InventoryItemType.NONE)
            {
                _stringBuilder.Append("\n\nSelected Ammo: ").Append(ContentHandler.GetItemName(CurAmmoType));
                float minDamage = ContentHandler.GetItemMinDamage(CurAmmoType);
                float maxDamage = ContentHandler.GetItemMaxDamage(CurAmmoType);
                if (minDamage > 0 && maxDamage > 0)
                {
                    if (minDamage == maxDamage) _stringBuilder.Append("\nDamage: ").Append(minDamage);
                    else _stringBuilder.Append("\nDamage: ").Append(minDamage).Append(" - ").Append(maxDamage);
                }
            }
            return _stringBuilder.ToString();
        }

        /// <summary>
        /// Maps a bone of the hold animation, plus an offset in that bone's own rotated frame, into
        /// world coordinates. The item's frame is anchored at the player's front upper arm and
        /// rotated by HoldRotation.
        /// </summary>
        public Vector2 GetGlobalBonePosition(PlayerEntity playerEntity, String boneName, Vector2 offset = default(Vector2))
        {
            int transformIndex = playerEntity._animationPlayer.GetBoneTransformIndex(playerEntity._frontUpperArmBoneName);
            Vector2 upperArmTranslation = playerEntity._animationPlayer.BoneTransformations[transformIndex].Position;
            float upperArmY = playerEntity.Y + playerEntity._animationOffsetY + upperArmTranslation.Y;
            float rotation = playerEntity.HoldRotation;
            float upperArmX;
            // The upper arm's X offset is subtracted when the player is not flipped and added when
            // flipped, which mirrors the arm around the player's X.
            if (!playerEntity.IsFlipped) upperArmX = playerEntity.X + playerEntity._animationOffsetX - upperArmTranslation.X;
            else upperArmX = playerEntity.X + playerEntity._animationOffsetX + upperArmTranslation.X;

            transformIndex = _holdAnimationPlayer.GetBoneTransformIndex(boneName);
            // An unknown bone name returns Vector2.Zero instead of throwing.
            if (transformIndex == -1) return Vector2.Zero;
            BoneTransformation bt = _holdAnimationPlayer.BoneTransformations[transformIndex];

            // The scale is -1 in X when the player is flipped and -1 in Y always, followed by the
            // hold rotation. The bone position is negated before this transform, so the two Y
            // flips cancel, and X ends up mirrored only when the player is not flipped, matching
            // the upper arm X above.
            Matrix scaleMatrix = Matrix.CreateScale(1 * (playerEntity.IsFlipped ? -1 : 1), -1, 1) * Matrix.CreateRotationZ(rotation);
            Matrix translateMatrix = Matrix.CreateTranslation(upperArmX, upperArmY, 0);
            Vector2 holdAnimationOffset = Vector2.Transform(new Vector2(-bt.Position.X, -bt.Position.Y), scaleMatrix);
            // The offset is first rotated by the bone's own rotation so it follows the bone, then
            // sent through the same flip and hold rotation, and finally shifted to the upper arm
            // and the bone's position.
            Vector2 screenGameFieldPosition = Vector2.Transform(GeomUtils.rotatePoint(offset, Vector2.Zero, bt.Rotation), scaleMatrix);
            screenGameFieldPosition.X += upperArmX;
            screenGameFieldPosition.Y += upperArmY;
            screenGameFieldPosition = screenGameFieldPosition + holdAnimationOffset;
            return screenGameFieldPosition;
        }

        /// <summary>
        /// Receives keyframe triggers from the hold animation player when a constructor subscribed
        /// it; it does nothing by default.
        /// </summary>
        protected virtual void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {

        }

        /// <summary>
        /// Registers the generic arm hold under "hold", the default IdleAnimationName. Overrides
        /// that replace it need to register an animation under whatever IdleAnimationName holds,
        /// for StartHoldAnimation to use.
        /// </summary>
        protected virtual void LoadAnimations()
        {
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Held Objects/_armGenericHold"));
        }

        /// <summary>
        /// Keyframe data such as hidden flags and texture flips comes from the hold animation
        /// player's current animation, while bone transforms come from the animationPlayer passed
        /// in.
        /// </summary>
        protected void DrawDefaultBackArm(ref SpriteBatch spriteBatch, ref AnimationPlayer animationPlayer, ref PlayerEntity playerEntity)
        {
            Animation animation = _holdAnimationPlayer.Animations[_holdAnimationPlayer.CurrentAnimation];
            DrawDefaultBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backUpperArmBoneName, ref playerEntity);
            DrawDefaultBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backForearmBoneName, ref playerEntity);
        }

        /// <summary>
        /// Unlike the back arm, the keyframe data here comes from the animation player that was
        /// passed in.
        /// </summary>
        protected void DrawDefaultFrontArm(ref SpriteBatch spriteBatch, ref AnimationPlayer animationPlayer, ref PlayerEntity playerEntity)
        {
            Animation animation = animationPlayer.Animations[animationPlayer.CurrentAnimation];
            DrawDefaultBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontUpperArmBoneName, ref playerEntity);
            DrawDefaultBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontForearmBoneName, ref playerEntity);
        }

        /// <summary>
        /// Draws one arm bone placed by animationPlayer's transform, using the texture index of the
        /// bone with the same name in the player's current keyframe. The bone is skipped when it is
        /// hidden in either animation.
        /// </summary>
        public void DrawDefaultBone(ref SpriteBatch spriteBatch, ref AnimationPlayer animationPlayer, ref Animation animation, String boneName, ref PlayerEntity playerEntity)
        {
            int index = animationPlayer.GetBoneTransformIndex(boneName);
            // The bone has to exist in both animation players, because the indices returned here
            // are used without a check for -1.
            Bone bone = (Bone)animation.Keyframes[animationPlayer.CurrentKeyframeIndex].Bones[index];
            if (bone.Hidden) return;
            SpriteEffects spriteEffects = SpriteEffects.None;
            Vector2 scale = animationPlayer.BoneTransformations[index].Scale;
            // Texture flips are applied as negative scale, and SpriteEffects stays None.
            if (bone.TextureFlipHorizontal) scale.X *= -1;
            if (bone.TextureFlipVertical) scale.Y *= -1;
            Animation playerAnimation = playerEntity._animationPlayer.Animations[playerEntity._animationPlayer.CurrentAnimation];
            int playerIndex = playerEntity._animationPlayer.GetBoneTransformIndex(boneName);
            Bone playerBone = (Bone)playerAnimation.Keyframes[playerEntity._animationPlayer.CurrentKeyframeIndex].Bones[playerIndex];
            if (playerBone.Hidden) return;
            int textureIndex = playerBone.TextureIndex;
            spriteBatch.Draw(playerAnimation.Textures[textureIndex].Texture, (Vector2)animationPlayer.BoneTransformations[index].Position, playerAnimation.Textures[textureIndex].TextureBounds.Location, Color.White, animationPlayer.BoneTransformations[index].Rotation, playerAnimation.Textures[textureIndex].TextureBounds.Origin, scale, spriteEffects, 0);
        }

        /// <summary>
        /// Chooses the front upper arm texture in this order: arm equipment first, by
        /// gender-specific name; then a shirt that names an upper-arm texture for the player's
        /// gender; otherwise the skin texture for that bone. A shirt with no name for the player's
        /// gender falls through to skin.
        /// </summary>
        public TextureBounds GetUpperArmTextureBounds(PlayerEntity playerEntity)
        {
            if (playerEntity.Equipment.Arms != null)
            {
                if (playerEntity._playerGender == PlayerGender.MALE) return PlayerEntity._playerTextureDictionary.TextureCollection[playerEntity.Equipment.Arms.FrontUpperArmTextureName];
                else return PlayerEntity._playerTextureDictionary.TextureCollection[playerEntity.Equipment.Arms.FemaleFrontUpperArmTextureName];
            }
            if (playerEntity.Equipment.Shirt != null)
            {
                if (playerEntity._playerGender == PlayerGender.MALE)
                {
                    if (playerEntity.Equipment.Shirt.FrontUpperArmTextureName != null) return PlayerEntity._playerTextureDictionary.TextureCollection[playerEntity.Equipment.Shirt.FrontUpperArmTextureName];
                }
                else
                {
                    if (playerEntity.Equipment.Shirt.FemaleFrontUpperArmTextureName != null) return PlayerEntity._playerTextureDictionary.TextureCollection[playerEntity.Equipment.Shirt.FemaleFrontUpperArmTextureName];
                }
            }
            return PlayerEntity._playerTextureDictionary.TextureCollection[playerEntity.GetCurSkinTextureName(playerEntity._frontUpperArmBoneName)];
        }

        /// <summary>
        /// Same order, with gloves first. The shirt forearm texture has only one name here, so it
        /// is used for both genders.
        /// </summary>
        public TextureBounds GetForearmTextureBounds(PlayerEntity playerEntity)
        {
            if (playerEntity.Equipment.Gloves != null)
            {
                if (playerEntity._playerGender == PlayerGender.MALE) return PlayerEntity._playerTextureDictionary.TextureCollection[playerEntity.Equipment.Gloves.FrontLowerArmTextureName];
                else return PlayerEntity._playerTextureDictionary.TextureCollection[playerEntity.Equipment.Gloves.FemaleFrontLowerArmTextureName];
            }
            if (playerEntity.Equipment.Shirt != null && playerEntity.Equipment.Shirt.FrontForearmTextureName != null) return PlayerEntity._playerTextureDictionary.TextureCollection[playerEntity.Equipment.Shirt.FrontForearmTextureName];
            return PlayerEntity._playerTextureDictionary.TextureCollection[playerEntity.GetCurSkinTextureName(playerEntity._frontForearmBoneName)];
        }

        /// <summary>
        /// Uses the gloves' animation texture when gloves are worn, otherwise the skin texture of
        /// the front hand bone.
        /// </summary>
        public TextureBounds GetHandTextureBounds(PlayerEntity playerEntity)
        {
            if (playerEntity.Equipment.Gloves != null) return PlayerEntity._playerTextureDictionary.TextureCollection[playerEntity.Equipment.Gloves._ItemAnimationTextureName];
            return PlayerEntity._playerTextureDictionary.TextureCollection[playerEntity.GetCurSkinTextureName(playerEntity._frontHandBoneName)];
        }

        public virtual string GetStatString()
        {
            return "";
        }

        protected virtual void DrawBackHeldItem(SpriteBatch spriteBatch)
        {

        }

        /// <summary>
        /// Draws the held item, the player and the arms in up to two sprite batches that share one
        /// matrix. CalculateHeldItemPositions runs before each batch so subclasses can place the
        /// item's parts from the current hold pose.
        /// </summary>
        public virtual void DrawHolding(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition, Vector2 drawPosition, bool isFlipped, AnimationPlayer holdAnimationPlayer, PlayerEntity playerEntity, Texture2D manCompiledTexture)
        {
            int transformIndex = playerEntity._animationPlayer.GetBoneTransformIndex(playerEntity._frontUpperArmBoneName);
            Vector2 upperArmTranslation = playerEntity._animationPlayer.BoneTransformations[transformIndex].Position;
            float rotation = playerEntity.HoldRotation;
            Vector2 locationToUse;
            // Like GetGlobalBonePosition, the upper arm's X offset is subtracted when not flipped
            // and added when flipped.
            if (isFlipped) locationToUse = new Vector2(drawPosition.X + upperArmTranslation.X, drawPosition.Y + upperArmTranslation.Y);
            else locationToUse = new Vector2(drawPosition.X - upperArmTranslation.X, drawPosition.Y + upperArmTranslation.Y);
            // X is mirrored when not flipped and Y is not flipped here. XNA matrices apply left to
            // right, so the order is scale, then rotation, then translation to the arm, then the
            // camera transform.
            Matrix scaleMatrix = Matrix.CreateScale(1 * (!isFlipped ? -1 : 1), 1, 1) * Matrix.CreateRotationZ(rotation) * Matrix.CreateTranslation(locationToUse.X, locationToUse.Y, 0);
            CalculateHeldItemPositions(holdAnimationPlayer);
            // Back pass: the item itself is drawn here only when it sits behind both the player
            // and the hand. Otherwise only the equipped back arm and DrawBackHeldItem are drawn in
            // this pass.
            if (_hidesBackArm)
            {
                spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, Graphics.ColorShader, scaleMatrix * SpaceGame.GetCamera().get_transformation());
                playerEntity.DrawEquippedBackArm(spriteBatch, this);
                DrawBackHeldItem(spriteBatch);
                if (!_inFrontOfPlayer && !_inFrontOfHand)
                {
                    // Tinting sets the shader's blend texture to the hue colour with full
                    // desaturation, and only around this one draw call.
                    if (CanHue && HueColor != Color.Transparent)
                    {
                        Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                        Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
                    }
                    DrawHeldItem(spriteBatch);
                    // After the back-arm pass the hue blend is reset to no tint and no
                    // desaturation, so the player drawn next is not tinted.
                    if (CanHue && HueColor != Color.Transparent)
                    {
                        Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
                        Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
                    }
                }
                spriteBatch.End();
            }

            // The player draws its own arms only for the sides this item does not take over.
            playerEntity.DrawPlayer(spriteBatch, screenGameFieldPosition, !_hidesBackArm, !_hidesFrontArm);
            CalculateHeldItemPositions(holdAnimationPlayer);
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, Graphics.ColorShader, scaleMatrix * SpaceGame.GetCamera().get_transformation());
            // Front pass draws, in this order: the item in front of the player but under the hand,
            // anything under the top hand, the equipped front arm, then the item when it is in
            // front of the hand.
            if (_inFrontOfPlayer && !_inFrontOfHand)
            {
                if (CanHue && HueColor != Color.Transparent)
                {
                    Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                    Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
                }
                DrawHeldItem(spriteBatch);
                // Reset after the draw, as in the back pass, so the arm and parts drawn later in
                // this batch are not tinted.
                if (CanHue && HueColor != Color.Transparent)
                {
                    Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
                    Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
                }
            }
            if (_drawUnderTopHand)
            {
                DrawUnderTopHand(spriteBatch);
            }
            if (_hidesFrontArm)
            {
                playerEntity.DrawEquippedFrontArm(spriteBatch, this);
            }
            if (_inFrontOfHand)
            {
                DrawHeldItem(spriteBatch);
            }
            spriteBatch.End();
        }

        protected virtual void DrawUnderTopHand(SpriteBatch spriteBatch)
        {
        }

        protected virtual void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {

        }

        protected virtual void DrawHeldItem(SpriteBatch spriteBatch)
        {

        }

        /// <summary>
        /// Keeps the animation in _animations and registers it by name on the hold player. Both
        /// need to stay in step for hide and unHide to change what actually plays.
        /// </summary>
        public void AddAnimation(String animationName, Animation animation)
        {
            _animations.Add(animation);
            _holdAnimationPlayer.AddAnimation(animationName, animation);
        }

        /// <summary>
        /// Loads from the mod directory when the file exists there, parsing the animation XML
        /// against the item's animation texture and texture dictionary. Otherwise it falls back to
        /// the content loader, with the path resolved against the process's current directory by
        /// Path.GetFullPath.
        /// </summary>
        public void LuaAddAnimation(String animationName, String animationPath)
        {
            String fullLocalPath = ModDirectoryPath + animationPath;
            if (File.Exists(fullLocalPath))
            {
                using (Stream animationFile = File.OpenRead(fullLocalPath))
                {
                    Animation animation = AnimationReader.LoadAnimation(System.Xml.Linq.XDocument.Load(animationFile), AnimationTexture, AnimationTextureDictionary);
                    this.AddAnimation(animationName, animation);
                }
            }
            else
            {
                Animation animation = ContentHandler.GetAnimation(Path.GetFullPath(animationPath));
                this.AddAnimation(animationName, animation);
            }
        }

        public AnimationPlayer GetHoldAnimationPlayer()
        {
            return _holdAnimationPlayer;
        }

        /// <summary>
        /// Used by Reset. It transitions to IdleAnimationName with a very short transition time and
        /// then starts it.
        /// </summary>
        public virtual void StartHoldAnimation()
        {
            _holdAnimationPlayer.TransitionToAnimation(IdleAnimationName, .01f);
            _holdAnimationPlayer.StartAnimation(IdleAnimationName, false);
        }

        public virtual void TransitionHoldAnimation(float transitionTime)
        {
            _holdAnimationPlayer.TransitionToAnimation(IdleAnimationName, transitionTime);
        }

        /// <summary>
        /// Only the two Play methods change the speed multiplier. StartHoldAnimation and
        /// TransitionHoldAnimation leave it as it is, so a speed set here carries over to the idle
        /// animation.
        /// </summary>
        public void PlayAnimationTransition(String animationName, float transitionTime, float animationSpeed)
        {
            _holdAnimationPlayer.PlaySpeedMultiplier = animationSpeed;
            _holdAnimationPlayer.TransitionToAnimation(animationName, transitionTime);
        }

        public void PlayAnimation(String animationName, float animationSpeed)
        {
            _holdAnimationPlayer.PlaySpeedMultiplier = animationSpeed;
            _holdAnimationPlayer.StartAnimation(animationName, false);
        }

        /// <summary>
        /// Countdown in milliseconds that Update decrements. Nothing here refills it, so once the
        /// first 250 ms have passed, the automatic ammo pick in Update runs every frame while no
        /// ammo is selected.
        /// </summary>
        int _checkInTicks = 250;

        /// <summary>
        /// Empty draw hooks for effects on different layers relative to the player and the
        /// entities.
        /// </summary>
        public virtual void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {

        }

        public virtual void DrawEffectUnderPlayer(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {

        }

        public virtual void DrawEffectUnderEntities(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {

        }

        /// <summary>
        /// Item instance for the current ammo type. SetAmmo builds it, and so does Equipped for the
        /// local owner.
        /// </summary>
        public InventoryItem CurAmmoItem
        {
            get
            {
                return _curAmmoItem;
            }
        }

        /// <summary>
        /// Always queries the local player's inventory, not CurPlayerEntity.
        /// </summary>
        public virtual List<UI.CombinedAmmo> GetMatchingCombinedAmmo()
        {
            return SpaceGame._playerEntity.GetInventory().GetMatchingCombinedAmmo(this);
        }

        /// <summary>
        /// The pooled stacks of the given ammo type in the player's inventory, or null when none
        /// is left.
        /// </summary>
        public virtual UI.CombinedAmmo GetCombinedAmmo(PlayerEntity playerEntity, InventoryItemType ammoType)
        {
            // A null player or no selected ammo returns null at once, which AllowAttack treats as
            // being out of ammo.
            if (playerEntity == null || ammoType == InventoryItemType.NONE) return null;
            foreach (UI.CombinedAmmo combinedAmmo in playerEntity.GetInventory().GetMatchingCombinedAmmo(this))
            {
                // Returns the first group of the requested type with a positive total; empty
                // groups of that type are skipped.
                if (combinedAmmo.InventoryItemType == ammoType && combinedAmmo.TotalQuantity > 0) return combinedAmmo;
            }
            return null;
        }

        public virtual int GetAmmoRemaining(InventoryItemType ammoType)
        {
            // Counts in the local player's inventory, whoever owns the item.
            return SpaceGame._playerEntity.GetInventory().CountMatchingItemType(ammoType);
        }

        public virtual void RemoveAmmo(InventoryItemType ammoType, int ammoAmount)
        {
            // Removes from the owner's inventory, so CurPlayerEntity has to be set, unlike
            // GetAmmoRemaining, which reads the local player's inventory.
            CurPlayerEntity.GetInventory().RemoveAmmo(ammoType, ammoAmount);
        }

        public virtual void HandleState(PlayerEntity playerEntity)
        {
            // For the local player, holding a grabbed item or placing a prefab forces the left
            // button up, which also stops an active primary attack below.
            if (SpaceGame._playerEntity == playerEntity)
            {
                if (GameInput.GetGrabbedItem() != null || GameInput._inputState == InputState.PLACING_PREFAB) playerEntity.LeftMouseDown = false;
            }
            if (playerEntity.LeftMouseDown)
            {
                if (!_primaryActive)
                {
                    // A press over a world item whose button is under the cursor is ignored so the
                    // button gets the click. The flag stays clear, so if the button is still held
                    // once the cursor leaves, the attack starts on that later frame.
                    Vector2 tempPoint = GameInput.GetGlobalMousePosition();
                    StaticPrefab tempPrefab = playerEntity._map.GetStaticPrefabAtPoint(tempPoint.X, tempPoint.Y, StaticPrefabType.NULL);
                    bool okayToUse = true;
                    InventoryItem tempItem = playerEntity._map.getInventoryItemAtPoint(tempPoint);
                    if (tempItem != null && tempItem.HasButtons && tempItem.IsButtonAtPoint()) okayToUse = false;
                    if (okayToUse)
                    {
                        _primaryActive = true;
                        PrimaryAttackStart(playerEntity);
                    }
                }
            }
            else
            {
                if (_primaryActive)
                {
                    _primaryActive = false;
                    PrimaryAttackStop(playerEntity);
                }
            }
            if (playerEntity.RightMouseDown)
            {
                // Right-click returns early, without starting or stopping anything, when the
                // cursor is on the button of a usable or button-bearing world item and outside any
                // HUD element, or on a prefab button that is in line of sight and within grab
                // range.
                Vector2 tempPoint = GameInput.GetGlobalMousePosition();
                InventoryItem tempItem = playerEntity._map.getInventoryItemAtPoint(new Vector2(tempPoint.X, tempPoint.Y));
                if (SpaceGame._hud.getUIElementAtPoint((int)tempPoint.X, (int)tempPoint.Y) == null && tempItem != null)
                {
                    if (tempItem.IsUsableInWorld || tempItem.HasButtons)
                    {
                        if (tempItem.IsButtonAtPoint()) return;
                    }
                }
                StaticPrefab tempPrefab = playerEntity._map.GetStaticPrefabAtPoint(tempPoint.X, tempPoint.Y, StaticPrefabType.NULL);
                if (tempPrefab != null && tempPrefab.HasButtons && playerEntity._map.IsLineOfSight(playerEntity._laserGlobalCenter, tempPoint, tempPrefab, false) && GeomUtils.isWithin(playerEntity.CurGlobalCenter.X, playerEntity.CurGlobalCenter.Y, tempPoint.X, tempPoint.Y, playerEntity.GrabRange) && tempPrefab.IsButtonAtPoint(tempPoint)) return;
                if (!_secondaryActive)
                {
                    // A prefab button under the cursor blocks starting the secondary attack even
                    // when it is out of range, but it does not stop an attack that is already
                    // active.
                    StaticPrefab tempPrefab2 = playerEntity._map.GetStaticPrefabAtPoint(tempPoint.X, tempPoint.Y, StaticPrefabType.NULL);
                    bool okayToUse = true;
                    if (tempPrefab2 != null && tempPrefab2.IsButtonAtPoint(tempPoint)) okayToUse = false;
                    if (okayToUse)
                    {
                        _secondaryActive = true;
                        SecondaryAttackStart(playerEntity);
                    }
                }
            }
            else
            {
                if (_secondaryActive)
                {
                    _secondaryActive = false;
                    SecondaryAttackStop(playerEntity);
                }
            }
        }

        public Single GetPlayerEnergy()
        {
            return _curPlayerEntity.Energy;
        }

        public void AdjustPlayerEnergy(Single adjustmentAmount)
        {
            // Adds the amount, then clamps the result to 0..MaxEnergy. For example, 95 + 10 with a
            // maximum of 100 gives 100, and 3 - 5 gives 0.
            _curPlayerEntity.Energy = _curPlayerEntity.Energy + adjustmentAmount;
            if (_curPlayerEntity.Energy > _curPlayerEntity.MaxEnergy) _curPlayerEntity.Energy = _curPlayerEntity.MaxEnergy;
            if (_curPlayerEntity.Energy < 0) _curPlayerEntity.Energy = 0;
        }

        public bool IsEnoughEnergyPerSecond(GameTime gameTime, Single ratePerSecond)
        {
            // Checks without draining. The cost is the rate times the frame's seconds: 20 per
            // second over a 16 ms frame needs 0.32.
            float energyToDrain = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f) * ratePerSecond;
            if (_curPlayerEntity.Energy >= energyToDrain) return true;
            return false;
        }

        public bool AttemptDrainContinuousEnergy(GameTime gameTime, Single ratePerSecond)
        {
            // Drains only when the whole frame's cost is available. Otherwise nothing is taken and
            // false is returned, so a remainder smaller than one frame's cost stays with the
            // player.
            float energyToDrain = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f) * ratePerSecond;
            if (_curPlayerEntity.Energy >= energyToDrain)
            {
                AdjustPlayerEnergy(-energyToDrain);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Advances the hold animation, runs the subclass animation logic and clears the effect
        /// flag before the subclass sets it again this frame, then tries to select ammo.
        /// </summary>
        public virtual void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            _holdAnimationPlayer.Update(gameTime);
            HandleAnimations(gameTime, playerEntity);
            DrawEffectThisFrame = false;
            _checkInTicks -= gameTime.ElapsedGameTime.Milliseconds;
            // Once the countdown has run out and no ammo is selected, picks the first matching
            // ammo group in the owner's inventory. SetAmmo then broadcasts the choice if the owner
            // is the local player.
            if (_checkInTicks <= 0 && CurAmmoType == InventoryItemType.NONE)
            {
                List<UI.CombinedAmmo> combinedList = playerEntity.GetInventory().GetMatchingCombinedAmmo(this);
                if (combinedList.Count > 0)
                {
                    SetAmmo(combinedList[0].InventoryItemType);
                }
            }
        }

        /// <summary>
        /// Handling is clamped to 0..1, and both spreads are divided by the product of the two
        /// modifiers before interpolating, so handling 1 gives minSpread and 0 gives maxSpread.
        /// Example: min 2, max 10, handling 0.25, modifiers 2 and 1 gives 1 and 5, and the lerp at
        /// 0.75 gives 4. A zero modifier gives infinite or NaN spreads.
        /// </summary>
        public static double GetSpread(float minSpread, float maxSpread, float handlingPercent, float entityAccuracyModifier, float accuracyModifier = 1f)
        {
            if (handlingPercent > 1f) handlingPercent = 1f;
            if (handlingPercent < 0f) handlingPercent = 0f;
            entityAccuracyModifier *= accuracyModifier;
            minSpread /= entityAccuracyModifier;
            maxSpread /= entityAccuracyModifier;
            return Vector2.Lerp(new Vector2(minSpread, 0), new Vector2(maxSpread, 0), 1 - handlingPercent).X;
        }

        /// <summary>
        /// Same as Update, without the automatic ammo selection.
        /// </summary>
        public virtual void UpdateQuickSlot(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            _holdAnimationPlayer.Update(gameTime);
            HandleAnimations(gameTime, playerEntity);
            DrawEffectThisFrame = false;
        }

        public virtual void Reset()
        {
            StartHoldAnimation();
        }

        public virtual void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
        {

        }

        /// <summary>
        /// Per-frame updates for the attacks that HandleState started. They are skipped while the
        /// owner is dying or dead, and the active flags are not cleared here.
        /// </summary>
        public virtual void HandleAttacks(GameTime gameTime, PlayerEntity playerEntity)
        {
            if (_primaryActive && !playerEntity.Dying && !playerEntity.IsDead)
            {
                PrimaryAttackUpdate(gameTime, playerEntity);
            }
            if (_secondaryActive && !playerEntity.Dying && !playerEntity.IsDead)
            {
                SecondaryAttackUpdate(gameTime, playerEntity);
            }
        }

        /// <summary>
        /// The middle attack only sets and clears its flag; neither HandleState nor HandleAttacks
        /// drives it.
        /// </summary>
        public virtual void MiddleAttackStart(PlayerEntity playerEntity)
        {
            _middleActive = true;
        }

        public virtual void MiddleAttackStop(PlayerEntity playerEntity)
        {
            _middleActive = false;
        }

        /// <summary>
        /// HandleState already sets the flag before calling this, so the base body matters only to
        /// direct callers and to overrides that call base.
        /// </summary>
        public virtual void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            _primaryActive = true;
        }

        /// <summary>
        /// Clearing the flag stops HandleAttacks from calling PrimaryAttackUpdate.
        /// </summary>
        public virtual void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            _primaryActive = false;
        }

        public virtual void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {

        }

        public virtual void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            _secondaryActive = true;
        }

        public virtual void SecondaryAttackStop(PlayerEntity playerEntity)
        {
            _secondaryActive = false;
        }

        public virtual void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {

        }

        /// <summary>
        /// Empty melee hooks; nothing in this class calls them.
        /// </summary>
        public virtual void MeleeAttackStart(PlayerEntity playerEntity)
        {

        }

        public virtual void MeleeAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {

        }

        public virtual void MeleeAttackStop(PlayerEntity playerEntity)
        {

        }

        /// <summary>
        /// Cleared at the start of every Update and UpdateQuickSlot.
        /// </summary>
        protected bool DrawEffectThisFrame
        {
            get
            {
                return _drawEffectThisFrame;
            }

            set
            {
                _drawEffectThisFrame = value;
            }
        }

        /// <summary>
        /// Shares its backing field with DrawEffectThisFrame, so setting either property changes
        /// both.
        /// </summary>
        protected bool DrewEffectLastFrame
        {
            get
            {
                return _drawEffectThisFrame;
            }

            set
            {
                _drawEffectThisFrame = value;
            }
        }

        public Int32 Damage
        {
            get
            {
                return _damage;
            }

            set
            {
                _damage = value;
            }
        }

        public Single RateOfFire
        {
            get
            {
                return _rateOfFire;
            }

            set
            {
                _rateOfFire = value;
            }
        }

        public Single AltRateOfFire
        {
            get
            {
                return _altRateOfFire;
            }

            set
            {
                _altRateOfFire = value;
            }
        }

        /// <summary>
        /// Setting the delay also resets _curFireTime to the new value.
        /// </summary>
        public Single FireDelay
        {
            get
            {
                return _fireDelay;
            }

            set
            {
                _fireDelay = value;
                _curFireTime = _fireDelay;
            }
        }

        /// <summary>
        /// Also writes _curFireTime, overwriting any value FireDelay put there; whichever of the
        /// two is set last controls it.
        /// </summary>
        public Single AltFireDelay
        {
            get
            {
                return _altFireDelay;
            }

            set
            {
                _altFireDelay = value;
                _curFireTime = _altFireDelay;
            }
        }

        public Int32 Durability
        {
            get
            {
                return _durability;
            }

            set
            {
                _durability = value;
            }
        }

        /// <summary>
        /// The setter replaces the list reference; lists handed out earlier no longer affect the
        /// item.
        /// </summary>
        public List<InventoryItemType> PossibleActualAmmoType
        {
            get
            {
                return _possibleActualAmmoTypes;
            }

            set
            {
                _possibleActualAmmoTypes = value;
            }
        }

        /// <summary>
        /// Read-only; change it through SetAmmo so that the ammo item and the network state follow.
        /// </summary>
        public InventoryItemType CurAmmoType
        {
            get
            {
                return _curAmmoType;
            }
        }

        public Single MinDamage
        {
            get
            {
                return _minDamage;
            }

            set
            {
                _minDamage = value;
            }
        }

        public Single MaxDamage
        {
            get
            {
                return _maxDamage;
            }

            set
            {
                _maxDamage = value;
            }
        }

        public Vector2 ProjectileSpawnOffset
        {
            get
            {
                return _projectileSpawnOffset;
            }

            set
            {
                _projectileSpawnOffset = value;
            }
        }

        public virtual void Equipped(PlayerEntity playerEntity)
        {
            // The check uses _curPlayerEntity, not the argument, so CurPlayerEntity has to be
            // assigned before this is called for the ammo item to be built.
            if (_curPlayerEntity == SpaceGame._playerEntity) _curAmmoItem = InventoryItemHandler.GetNewItemByItemType(CurAmmoType);
        }

        public virtual void Unequipped()
        {

        }

        public virtual void HolsterStart()
        {

        }

        /// <summary>
        /// Hides matching bones by name in every keyframe of every stored animation. The Bone
        /// objects are changed in place, so the change lasts through later playback.
        /// </summary>
        public void hide(String boneName)
        {
            foreach (Animation animation in _animations)
            {
                foreach (Keyframe keyframe in animation.Keyframes)
                {
                    foreach (Bone bone in keyframe.Bones)
                    {
                        if (bone.Name == boneName) bone.Hidden = true;
                    }
                }
            }
        }

        /// <summary>
        /// Matches bones by SelfIndex against the hold player's index for the name, not by name as
        /// hide does. A name the player does not know gives -1.
        /// </summary>
        public void unHide(String boneName)
        {
            int index = _holdAnimationPlayer.GetBoneTransformIndex(boneName);
            foreach (Animation animation in _animations)
            {
                foreach (Keyframe keyframe in animation.Keyframes)
                {
                    foreach (Bone bone in keyframe.Bones)
                    {
                        if (bone.SelfIndex == index) bone.Hidden = false;
                    }
                }
            }
        }

        /// <summary>
        /// Remote owners are always allowed, since ammo is checked only for the local player.
        /// Locally, having no stocked group of the current type, including when no type is
        /// selected, calls OutOfAmmo and refuses the attack.
        /// </summary>
        protected virtual bool AllowAttack(PlayerEntity playerEntity)
        {
            if (_curPlayerEntity != SpaceGame._playerEntity) return true;
            if (GetCombinedAmmo(playerEntity, CurAmmoType) == null)
            {
                OutOfAmmo();
                return false;
            }
            return true;
        }

        public virtual Boolean CanQuickUse()
        {
            return true;
        }

        public PlayerEntity CurPlayerEntity
        {
            get
            {
                return _curPlayerEntity;
            }

            set
            {
                _curPlayerEntity = value;
            }
        }

        public virtual void QuickUse(GameTime gameTime)
        {

        }

        public virtual void QuickUseReleased()
        {

        }

        /// <summary>
        /// The quick-slot equip only sets QuickUsing; subclasses add any other behaviour.
        /// </summary>
        public virtual void QuickEquipped()
        {
            QuickUsing = true;
        }

        public virtual void QuickUnequip()
        {
            QuickUsing = false;
        }

        public virtual void QuickToggle()
        {

        }

        public virtual void QuickReachedCorrectHoldRotation()
        {

        }

        public Boolean QuickSlotOverrides
        {
            get
            {
                return _quickSlotOverrides;
            }

            set
            {
                _quickSlotOverrides = value;
            }
        }

        public bool CanGoInQuickSlot
        {
            get
            {
                return _canGoInQuickSlot;
            }

            set
            {
                _canGoInQuickSlot = value;
            }
        }

        public bool QuickSlotToggles
        {
            get
            {
                return _quickSlotToggles;
            }

            set
            {
                _quickSlotToggles = value;
            }
        }

        public bool QuickSlotToggled
        {
            get
            {
                return _quickSlotToggled;
            }

            set
            {
                _quickSlotToggled = value;
            }
        }

        public bool QuickUsing
        {
            get
            {
                return _quickUsing;
            }

            set
            {
                _quickUsing = value;
            }
        }

        public bool QuickDisplaying
        {
            get
            {
                return _quickDisplaying;
            }

            set
            {
                _quickDisplaying = value;
            }
        }

        protected virtual void OutOfAmmo()
        {

        }

        /// <summary>
        /// Stores the type and builds a new item instance for it. Only when the owner is the local
        /// player is the choice sent to the other players.
        /// </summary>
        public virtual void SetAmmo(InventoryItemType itemType)
        {
            _curAmmoType = itemType;
            _curAmmoItem = InventoryItemHandler.GetNewItemByItemType(CurAmmoType);
            if (_curPlayerEntity == SpaceGame._playerEntity) SteamNetworkClient.SendPlayerSetAmmoType(_curPlayerEntity, this, _curAmmoType);
        }

        public float EnergyCostPerShot
        {
            get
            {
                return _energyCostPerShot;
            }

            set
            {
                _energyCostPerShot = value;
            }
        }

        public Int32 AlienEnergyCostPerShot
        {
            get
            {
                return _alienEnergyCostPerShot;
            }

            set
            {
                _alienEnergyCostPerShot = value;
            }
        }

        public virtual void NetworkReceivedAction(PlayerEntity playerEntity, WeaponAction weaponAction, BinaryReader inmsg)
        {
            // Replays a weapon action received from the network, using PerformWeaponAction's
            // default 0.25 transition time.
            PerformWeaponAction(playerEntity, weaponAction);
        }

        protected virtual void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25f)
        {

        }

        /// <summary>
        /// Calls AnimationCompleted when a non-looping animation moves onto its last keyframe,
        /// unless that keyframe's trigger is "animationComplete". The index is compared with fz
        /// from the previous call, so staying on the last keyframe does not repeat the call.
        /// Example: with 4 keyframes, a previous index of 2 and a current index of 3, it fires; on
        /// the next call, 3 against 3, it does not. Subclasses need to call this every frame for fz
        /// to stay current.
        /// </summary>
        protected void HandleCompletingAnimations()
        {
            if (_holdAnimationPlayer.CurrentKeyframeIndex > fz && _holdAnimationPlayer.animations.ContainsKey(_holdAnimationPlayer.CurrentAnimation))
            {
                Animation curAnimation = _holdAnimationPlayer.animations[_holdAnimationPlayer.CurrentAnimation];
                Keyframe curKeyframe = curAnimation.Keyframes.Count > _holdAnimationPlayer.CurrentKeyframeIndex ? curAnimation.Keyframes[_holdAnimationPlayer.CurrentKeyframeIndex] : default(Keyframe);
                if (_holdAnimationPlayer.animations.ContainsKey(_holdAnimationPlayer.CurrentAnimation) && curAnimation.Keyframes.Count > _holdAnimationPlayer.CurrentKeyframeIndex && curAnimation.Loop == false && _holdAnimationPlayer.CurrentKeyframeIndex == curAnimation.Keyframes.Count - 1 && curAnimation.Keyframes[_holdAnimationPlayer.CurrentKeyframeIndex].Trigger != "animationComplete") AnimationCompleted();
            }
            // Recorded on every call, even when the animation is missing, so the next comparison
            // is against this frame's index.
            fz = _holdAnimationPlayer.CurrentKeyframeIndex;
        }

        protected virtual void AnimationTrigger(String triggerString)
        {

        }

        protected virtual void AnimationCompleted()
        {

        }

        public virtual void ScrollUp()
        {

        }

        public virtual void ScrollDown()
        {

        }

        public bool AllowUseInMenu
        {
            get
            {
                return _allowUseInMenu;
            }

            set
            {
                _allowUseInMenu = value;
            }
        }

        public bool ShowCircleAlways
        {
            get
            {
                return _showCircleAlways;
            }

            set
            {
                _showCircleAlways = value;
            }
        }

        public bool AttackPosture
        {
            get
            {
                return _attackPosture;
            }

            set
            {
                _attackPosture = value;
            }
        }

        public bool HeavyAttackPosture
        {
            get
            {
                return _heavyAttackPosture;
            }

            set
            {
                _heavyAttackPosture = value;
            }
        }

        public bool RecoilPosture
        {
            get
            {
                return _recoilPosture;
            }

            set
            {
                _recoilPosture = value;
            }
        }

        public Boolean IgnoresRange
        {
            get
            {
                return _ignoresRange;
            }

            set
            {
                _ignoresRange = value;
            }
        }
    }
}
