/*
 * Shirt clothing for the SHIRT slot. It stores separate male and female texture names for the
 * neck, ribcage, stomach, and each arm's upper arm and forearm, and draws them onto a character's
 * animated bones through the inherited DrawBone. Subclasses supply the names through one of two
 * constructors. Equipping and unequipping update the player's Equipment before deferring to
 * TorsoArmorBase. Torso, back arm and front arm each have a player draw method and an NPC draw
 * method, so callers decide when each region is drawn. The player methods tint ColorShader from
 * HueColor and reset it afterwards, while the NPC methods leave the shader alone.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;
using SignsOfLife.Entities.NPCs.Aliens;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class ShirtClothing : TorsoArmorBase
    {
        /// <summary>
        /// Both constructors pass this to the base. equipPlayer and unEquipPlayer name
        /// EquipSlot.SHIRT directly instead, so changing this constant alone would not change the
        /// slot they use.
        /// </summary>
        private const EquipSlot EQUIP_SLOT = EquipSlot.SHIRT;

        /// <summary>
        /// These are the male texture names, one per bone. Every draw method checks its name for
        /// null first and skips that bone when it is null.
        /// </summary>
        private string _neckTextureName;
        private string _ribcageTextureName;
        private string _stomachTextureName;
        private string _backUpperArmTextureName;
        private string _backForearmTextureName;
        private string _frontUpperArmTextureName;
        private string _frontForearmTextureName;

        /// <summary>
        /// These are the female texture names, used for any gender other than MALE. The same
        /// null-skips-the-bone rule applies to them.
        /// </summary>
        private string _femaleNeckTextureName;
        private string _femaleRibcageTextureName;
        private string _femaleStomachTextureName;
        private string _femaleBackUpperArmTextureName;
        private string _femaleBackForearmTextureName;
        private string _femaleFrontUpperArmTextureName;
        private string _femaleFrontForearmTextureName;

        /// <summary>
        /// This single-set constructor copies each male name into its female field, so both genders
        /// start with the same textures.
        /// </summary>
        public ShirtClothing(String itemTextureName, string itemName, string neckTextureName, string ribcageTextureName, string stomachTextureName,
            string backUpperArmTextureName, string backForearmTextureName, string frontUpperArmTextureName, string frontForearmTextureName) :
            base(ContentHandler.GetItemTextureBounds(itemTextureName), EQUIP_SLOT, itemName, true)
        {
            // The two sets are independent after this point, so later changes through a male
            // property do not carry over to the female field.
            _neckTextureName = _femaleNeckTextureName = neckTextureName;
            _ribcageTextureName = _femaleRibcageTextureName = ribcageTextureName;
            _stomachTextureName = _femaleStomachTextureName = stomachTextureName;
            _backUpperArmTextureName = _femaleBackUpperArmTextureName = backUpperArmTextureName;
            _backForearmTextureName = _femaleBackForearmTextureName = backForearmTextureName;
            _frontUpperArmTextureName = _femaleFrontUpperArmTextureName = frontUpperArmTextureName;
            _frontForearmTextureName = _femaleFrontForearmTextureName = frontForearmTextureName;
        }

        /// <summary>
        /// This sixteen-argument constructor is the one the shirts in this set use. It takes the
        /// male and female names separately.
        /// </summary>
        public ShirtClothing(String itemTextureName, string itemName, string neckTextureName, string ribcageTextureName, string stomachTextureName,
            string backUpperArmTextureName, string backForearmTextureName, string frontUpperArmTextureName, string frontForearmTextureName,
            string femaleNeckTextureName, string femaleRibcageTextureName, string femaleStomachTextureName,
            string femaleBackUpperArmTextureName, string femaleBackForearmTextureName, string femaleFrontUpperArmTextureName, string femaleFrontForearmTextureName) :
            base(ContentHandler.GetItemTextureBounds(itemTextureName), EQUIP_SLOT, itemName, true)
        {
            _neckTextureName = neckTextureName;
            _ribcageTextureName = ribcageTextureName;
            _stomachTextureName = stomachTextureName;
            _backUpperArmTextureName = backUpperArmTextureName;
            _backForearmTextureName = backForearmTextureName;
            _frontUpperArmTextureName = frontUpperArmTextureName;
            _frontForearmTextureName = frontForearmTextureName;

            // Each female name is stored exactly as given, null included. No fallback to the male
            // name is made, so a null female name leaves that bone bare for female characters even
            // when the male name is set.
            _femaleNeckTextureName = femaleNeckTextureName;
            _femaleRibcageTextureName = femaleRibcageTextureName;
            _femaleStomachTextureName = femaleStomachTextureName;
            _femaleBackUpperArmTextureName = femaleBackUpperArmTextureName;
            _femaleBackForearmTextureName = femaleBackForearmTextureName;
            _femaleFrontUpperArmTextureName = femaleFrontUpperArmTextureName;
            _femaleFrontForearmTextureName = femaleFrontForearmTextureName;
        }

        /// <summary>
        /// The shirt goes into the SHIRT slot before the base method runs, so whatever the base
        /// does happens with the slot already holding this item. notifyNetwork is only forwarded to
        /// the base.
        /// </summary>
        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.EquipArmor(this, EquipSlot.SHIRT);

            base.equipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// This mirrors equipPlayer: the SHIRT slot is cleared first, then the base runs with
        /// notifyNetwork.
        /// </summary>
        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.UnequipSlot( EquipSlot.SHIRT);

            base.unEquipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Draws neck, stomach and ribcage in that order, using the player's own _animationPlayer.
        /// MALE selects the male set and any other gender selects the female set. The shader is
        /// tinted first when hue applies and is reset at the end on every call.
        /// </summary>
        public void DrawTorso(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            // Tinting needs both CanHue and a HueColor other than Transparent. For example, with
            // CanHue true but HueColor Transparent the shader is left as it was, yet the reset
            // below still runs.
            if (CanHue && HueColor != Color.Transparent)
            {
                // blend gets the texture Graphics.GetColorTexture returns for the hue, and
                // desaturation is raised to 1 alongside it.
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (_neckTextureName != null)
                {
                    // All arguments go by ref, so DrawBone may write back into the player's
                    // animation player, the local animation reference and this texture-name field.
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._neckBoneName, ref _neckTextureName, ref playerEntity);
                }

                // The stomach piece is dropped once parasite growth reaches 0.4: a level of 0.39
                // draws it, while 0.4 or more skips it. The NPC overload has no such check.
                if (playerEntity.LivingEntityStatusEffects._parasiteGrowthLevel < 0.4 && _stomachTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._stomachBoneName, ref _stomachTextureName, ref playerEntity);
                }

                // Ribcage is submitted after stomach and neck, so reordering these calls changes
                // which piece reaches the sprite batch last.
                if (_ribcageTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._ribcageBoneName, ref _ribcageTextureName, ref playerEntity);
                }
            }
            else
            {
                // This else branch serves every gender value other than MALE, not only a female
                // one.
                if (_femaleNeckTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._neckBoneName, ref _femaleNeckTextureName, ref playerEntity);
                }

                if (playerEntity.LivingEntityStatusEffects._parasiteGrowthLevel < 0.4 && _femaleStomachTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._stomachBoneName, ref _femaleStomachTextureName, ref playerEntity);
                }

                if (_femaleRibcageTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._ribcageBoneName, ref _femaleRibcageTextureName, ref playerEntity);
                }
            }

            // The reset runs unconditionally, whether or not a tint was applied. Every call
            // therefore ends with blend on Graphics._transparentTexture and desaturation at 0, so
            // later draws do not inherit this shirt's hue.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }

        /// <summary>
        /// Draws the upper arm and then the forearm on the back-arm bones. Unlike DrawTorso, it
        /// uses the animationPlayer argument rather than the player's own _animationPlayer.
        /// </summary>
        public void DrawBackArm(SpriteBatch spriteBatch, PlayerEntity playerEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            // This uses the same tint-then-reset pattern as the player DrawTorso; the two shader
            // parameters must be restored at the end.
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }

            // The gender choice matches DrawTorso: MALE reads the male back-arm fields and
            // anything else reads the female ones.
            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (_backUpperArmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backUpperArmBoneName, ref _backUpperArmTextureName, ref playerEntity);
                }

                if (_backForearmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backForearmBoneName, ref _backForearmTextureName, ref playerEntity);
                }
            }
            else
            {
                if (_femaleBackUpperArmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backUpperArmBoneName, ref _femaleBackUpperArmTextureName, ref playerEntity);
                }

                if (_femaleBackForearmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backForearmBoneName, ref _femaleBackForearmTextureName, ref playerEntity);
                }
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }

        /// <summary>
        /// This is the front-arm counterpart of DrawBackArm. It reads the front upper-arm and
        /// forearm fields and bone names and also takes the animationPlayer from its caller.
        /// </summary>
        public void DrawFrontArm(SpriteBatch spriteBatch, PlayerEntity playerEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }

            // The upper arm is submitted before the forearm, the same order as the back arm.
            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                if (_frontUpperArmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontUpperArmBoneName, ref _frontUpperArmTextureName, ref playerEntity);
                }

                if (_frontForearmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontForearmBoneName, ref _frontForearmTextureName, ref playerEntity);
                }
            }
            else
            {
                if (_femaleFrontUpperArmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontUpperArmBoneName, ref _femaleFrontUpperArmTextureName, ref playerEntity);
                }

                if (_femaleFrontForearmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontForearmBoneName, ref _femaleFrontForearmTextureName, ref playerEntity);
                }
            }

            // This is restored unconditionally here too, even when no tint was set.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }

        /// <summary>
        /// NPC version of DrawTorso. Gender comes from npcEntity.PlayerGender, and the stomach is
        /// drawn whenever its name is non-null, with no parasite check. ColorShader parameters are
        /// never touched, so these draws use whatever shader values are current.
        /// </summary>
        public void DrawTorso(SpriteBatch spriteBatch, NPCEntity npcEntity, Animation animation)
        {
            if (npcEntity.PlayerGender == PlayerGender.MALE)
            {
                if(_neckTextureName != null)
                {
                    // npcEntity is a by-value parameter, so passing it by ref lets DrawBone
                    // reassign only this method's copy of the reference, not the caller's
                    // variable.
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._neckBoneName, ref _neckTextureName, ref npcEntity);
                }

                if(_stomachTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._stomachBoneName, ref _stomachTextureName, ref npcEntity);
                }

                if(_ribcageTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._ribcageBoneName, ref _ribcageTextureName, ref npcEntity);
                }
            }
            else
            {
                if (_femaleNeckTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._neckBoneName, ref _femaleNeckTextureName, ref npcEntity);
                }

                if (_femaleStomachTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._stomachBoneName, ref _femaleStomachTextureName, ref npcEntity);
                }

                if (_femaleRibcageTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._ribcageBoneName, ref _femaleRibcageTextureName, ref npcEntity);
                }
            }
        }

        /// <summary>
        /// NPC back-arm draw. It makes the same male or female choice as the player version, uses
        /// the passed animationPlayer, and makes no shader changes.
        /// </summary>
        public void DrawBackArm(SpriteBatch spriteBatch, NPCEntity npcEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            if (npcEntity.PlayerGender == PlayerGender.MALE)
            {
                if (_backUpperArmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._backUpperArmBoneName, ref _backUpperArmTextureName, ref npcEntity);
                }

                if (_backForearmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._backForearmBoneName, ref _backForearmTextureName, ref npcEntity);
                }
            }
            else
            {
                if (_femaleBackUpperArmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._backUpperArmBoneName, ref _femaleBackUpperArmTextureName, ref npcEntity);
                }

                if (_femaleBackForearmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._backForearmBoneName, ref _femaleBackForearmTextureName, ref npcEntity);
                }
            }
        }

        /// <summary>
        /// NPC front-arm draw. It applies the same null checks and gender choice as the player
        /// version, without tinting or resetting the shader.
        /// </summary>
        public void DrawFrontArm(SpriteBatch spriteBatch, NPCEntity npcEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            if (npcEntity.PlayerGender == PlayerGender.MALE)
            {
                if (_frontUpperArmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._frontUpperArmBoneName, ref _frontUpperArmTextureName, ref npcEntity);
                }

                if (_frontForearmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._frontForearmBoneName, ref _frontForearmTextureName, ref npcEntity);
                }
            }
            else
            {
                if (_femaleFrontUpperArmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._frontUpperArmBoneName, ref _femaleFrontUpperArmTextureName, ref npcEntity);
                }

                if (_femaleFrontForearmTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._frontForearmBoneName, ref _femaleFrontForearmTextureName, ref npcEntity);
                }
            }
        }

        /// <summary>
        /// These overrides expose the male names. Their protected setters let a subclass replace a
        /// single name after construction, and setting one to null makes every draw method skip
        /// that bone.
        /// </summary>
        public override String NeckTextureName { get { return _neckTextureName; } protected set { _neckTextureName = value; } }
        public override String RibcageTextureName { get { return _ribcageTextureName; } protected set { _ribcageTextureName = value; } }
        public override String StomachTextureName { get { return _stomachTextureName; } protected set { _stomachTextureName = value; } }
        public override String BackUpperArmTextureName { get { return _backUpperArmTextureName; } protected set { _backUpperArmTextureName = value; } }
        public override String BackForearmTextureName { get { return _backForearmTextureName; } protected set { _backForearmTextureName = value; } }
        public override String FrontUpperArmTextureName { get { return _frontUpperArmTextureName; } protected set { _frontUpperArmTextureName = value; } }
        public override String FrontForearmTextureName { get { return _frontForearmTextureName; } protected set { _frontForearmTextureName = value; } }

        /// <summary>
        /// These are the female counterparts. Setting one does not change the matching male
        /// property, or the reverse, even when the single-set constructor first gave both the same
        /// string.
        /// </summary>
        public override String FemaleNeckTextureName { get { return _femaleNeckTextureName; } protected set { _femaleNeckTextureName = value; } }
        public override String FemaleRibcageTextureName { get { return _femaleRibcageTextureName; } protected set { _femaleRibcageTextureName = value; } }
        public override String FemaleStomachTextureName { get { return _femaleStomachTextureName; } protected set { _femaleStomachTextureName = value; } }
        public override String FemaleBackUpperArmTextureName { get { return _femaleBackUpperArmTextureName; } protected set { _femaleBackUpperArmTextureName = value; } }
        public override String FemaleBackForearmTextureName { get { return _femaleBackForearmTextureName; } protected set { _femaleBackForearmTextureName = value; } }
        public override String FemaleFrontUpperArmTextureName { get { return _femaleFrontUpperArmTextureName; } protected set { _femaleFrontUpperArmTextureName = value; } }
        public override String FemaleFrontForearmTextureName { get { return _femaleFrontForearmTextureName; } protected set { _femaleFrontForearmTextureName = value; } }
    }
}
