/*
 * Boot armor that keeps separate male and female texture names for the feet and lower legs and
 * draws them onto the wearer's animation bones. Either constructor fills the eight name fields.
 * The draw methods then pick the male or female set by the wearer's gender, draw the lower leg
 * only when its name is non-null, and always draw the foot. The player overloads also tint the
 * pieces through the shared Graphics.ColorShader and reset it afterwards, while the NPC overloads
 * leave the shader alone. Equipping and unequipping place or clear the BOOT slot before passing on
 * to the base class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor
{
    class BootArmor : FootArmorBase
    {
        /// <summary>
        /// Foot texture names, one per side and gender. Each constructor gives front and back the
        /// same animation texture name, so the two sides differ only if a property setter changes
        /// one of them.
        /// </summary>
        private string _backFootTextureName, _frontFootTextureName, _femaleBackFootTextureName, _femaleFrontFootTextureName;
        private const EquipSlot EQUIP_SLOT = EquipSlot.BOOT;
        /// <summary>
        /// Lower-leg texture names. A null entry makes the matching draw method skip the lower-leg
        /// bone and draw only the foot.
        /// </summary>
        private string _frontLowerlegTextureName, _backLowerlegTextureName, _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName;

        /// <summary>
        /// Single-set constructor: the male and female fields get the same names, so a female
        /// wearer draws the same animationTextureName foot as a male one. itemTextureName is always
        /// looked up through GetItemTextureBounds here.
        /// </summary>
        public BootArmor(string itemTextureName, string animationTextureName, string itemName, string frontLowerlegTextureName, string backLowerlegTextureName)
            : base(ContentHandler.GetItemTextureBounds(itemTextureName), EquipSlot.BOOT, itemName, true)
        {
            this.Category = "Boot Armor";
            this._backFootTextureName = this._femaleBackFootTextureName = animationTextureName;
            this._frontFootTextureName = this._femaleFrontFootTextureName = animationTextureName;
            this._backLowerlegTextureName = this._femaleBackLowerlegTextureName = backLowerlegTextureName;
            this._frontLowerlegTextureName = this._femaleFrontLowerlegTextureName = frontLowerlegTextureName;
        }

        /// <summary>
        /// Full constructor with separate female names. A null itemTextureName gives
        /// Rectangle.Empty as the item bounds instead of a lookup. Any lower-leg name may be null,
        /// in which case only the feet are drawn.
        /// </summary>
        public BootArmor(string itemTextureName, string animationTextureName, string femaleAnimationTextureName, string itemName, string frontLowerlegTextureName, string backLowerlegTextureName, string femaleFrontLowerlegTextureName, string femaleBackLowerlegTextureName)
            : base(itemTextureName != null ? ContentHandler.GetItemTextureBounds(itemTextureName) : Rectangle.Empty, EquipSlot.BOOT, itemName, true)
        {
            this.Category = "Boot Armor";
            this._backFootTextureName = animationTextureName;
            this._frontFootTextureName = animationTextureName;
            this._femaleBackFootTextureName = femaleAnimationTextureName;
            this._femaleFrontFootTextureName = femaleAnimationTextureName;
            this._frontLowerlegTextureName = frontLowerlegTextureName;
            this._backLowerlegTextureName = backLowerlegTextureName;
            this._femaleFrontLowerlegTextureName = femaleFrontLowerlegTextureName;
            this._femaleBackLowerlegTextureName = femaleBackLowerlegTextureName;
        }

        /// <summary>
        /// The boots are placed in the BOOT slot before base.equipPlayer runs, so the base call
        /// already finds them equipped. notifyNetwork is passed through unchanged.
        /// </summary>
        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.EquipArmor(this, EquipSlot.BOOT);
            base.equipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// The slot is cleared and then base.unEquipPlayer is called with the same network flag.
        /// </summary>
        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.UnequipSlot(EquipSlot.BOOT);
            base.unEquipPlayer(playerEntity, notifyNetwork);
        }
        /// <summary>
        /// Draws the back lower leg and back foot for a player. For example, a female player in
        /// BronzeBoots gets the back lower-leg bone drawn with "bronze_lowerleg_female" and then
        /// the back foot bone with "bronze_boot_female". A male player gets "bronze_lowerleg" and
        /// then "bronze_foot".
        /// </summary>
        public void DrawBackBoot(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            // Tinting needs both CanHue and a hue other than Transparent. The blend texture is
            // built from the hue colour, and desaturation is set to 1.
            if (this.CanHue == true && this.HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }
            // Any gender other than MALE takes the female names.
            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (this._backLowerlegTextureName != null)
                {
                    this.DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backLowerLegBoneName, ref this._backLowerlegTextureName, ref playerEntity);
                }
                this.DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backFootBoneName, ref this._backFootTextureName, ref playerEntity);
            }
            else
            {
                if (this._femaleBackLowerlegTextureName != null)
                {
                    this.DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backLowerLegBoneName, ref this._femaleBackLowerlegTextureName, ref playerEntity);
                }
                this.DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backFootBoneName, ref this._femaleBackFootTextureName, ref playerEntity);
            }
            // The reset runs after every call, whether or not a tint was applied. ColorShader is
            // shared, so this keeps later draws that use it from inheriting this item's hue.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }
        /// <summary>
        /// Front counterpart of DrawBackBoot for a player. It does the same hue setup, gender
        /// choice and reset, but uses the front lower-leg and front foot bones and names.
        /// </summary>
        public void DrawFrontBoot(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            if (this.CanHue == true && this.HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }
            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (this._frontLowerlegTextureName != null)
                {
                    this.DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontLowerLegBoneName, ref this._frontLowerlegTextureName, ref playerEntity);
                }
                this.DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontFootBoneName, ref this._frontFootTextureName, ref playerEntity);
            }
            else
            {
                if (this._femaleFrontLowerlegTextureName != null)
                {
                    this.DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontLowerLegBoneName, ref this._femaleFrontLowerlegTextureName, ref playerEntity);
                }
                this.DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontFootBoneName, ref this._femaleFrontFootTextureName, ref playerEntity);
            }
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }

        /// <summary>
        /// NPC version of the back draw. It reads the NPC's PlayerGender property and sets no
        /// shader parameters, so the item's HueColor is not applied here.
        /// </summary>
        public void DrawBackBoot(SpriteBatch spriteBatch, NPCs.Aliens.NPCEntity npcEntity, Animation animation)
        {
            if (npcEntity.PlayerGender == PlayerGender.MALE)
            {
                if (this._backLowerlegTextureName != null)
                {
                    this.DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._backLowerLegBoneName, ref this._backLowerlegTextureName, ref npcEntity);
                }
                this.DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._backFootBoneName, ref this._backFootTextureName, ref npcEntity);
            }
            else
            {
                if (this._femaleBackLowerlegTextureName != null)
                {
                    this.DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._backLowerLegBoneName, ref this._femaleBackLowerlegTextureName, ref npcEntity);
                }
                this.DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._backFootBoneName, ref this._femaleBackFootTextureName, ref npcEntity);
            }
        }
        /// <summary>
        /// NPC version of the front draw, with the same gender choice and no hue handling.
        /// </summary>
        public void DrawFrontBoot(SpriteBatch spriteBatch, NPCs.Aliens.NPCEntity npcEntity, Animation animation)
        {
            if (npcEntity.PlayerGender == PlayerGender.MALE)
            {
                if (this._frontLowerlegTextureName != null)
                {
                    this.DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._frontLowerLegBoneName, ref this._frontLowerlegTextureName, ref npcEntity);
                }
                this.DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._frontFootBoneName, ref this._frontFootTextureName, ref npcEntity);
            }
            else
            {
                if (this._femaleFrontLowerlegTextureName != null)
                {
                    this.DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._frontLowerLegBoneName, ref this._femaleFrontLowerlegTextureName, ref npcEntity);
                }
                this.DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._frontFootBoneName, ref this._femaleFrontFootTextureName, ref npcEntity);
            }
        }

        /// <summary>
        /// These overrides expose the backing fields to base-class code. The setters are protected,
        /// so only this class and its subclasses can swap a name after construction.
        /// </summary>
        public override string BackFootTextureName
        {
            get
            {
                return _backFootTextureName;
            }
            protected set
            {
                _backFootTextureName = value;
            }
        }

        public override string FrontFootTextureName
        {
            get
            {
                return _frontFootTextureName;
            }
            protected set
            {
                _frontFootTextureName = value;
            }
        }

        /// <summary>
        /// Returns the female field, which the single-set constructor makes equal to the male back
        /// foot name.
        /// </summary>
        public override string FemaleBackFootTextureName
        {
            get
            {
                return _femaleBackFootTextureName;
            }
            protected set
            {
                _femaleBackFootTextureName = value;
            }
        }

        public override string FemaleFrontFootTextureName
        {
            get
            {
                return _femaleFrontFootTextureName;
            }
            protected set
            {
                _femaleFrontFootTextureName = value;
            }
        }

        /// <summary>
        /// May be null, in which case the draw methods skip the front lower-leg bone.
        /// </summary>
        public override string FrontLowerlegTextureName
        {
            get
            {
                return _frontLowerlegTextureName;
            }

            protected set
            {
                _frontLowerlegTextureName = value;
            }
        }

        public override string BackLowerlegTextureName
        {
            get
            {
                return _backLowerlegTextureName;
            }

            protected set
            {
                _backLowerlegTextureName = value;
            }
        }

        public override string FemaleFrontLowerlegTextureName
        {
            get
            {
                return _femaleFrontLowerlegTextureName;
            }

            protected set
            {
                _femaleFrontLowerlegTextureName = value;
            }
        }

        public override string FemaleBackLowerlegTextureName
        {
            get
            {
                return _femaleBackLowerlegTextureName;
            }

            protected set
            {
                _femaleBackLowerlegTextureName = value;
            }
        }
    }
}
