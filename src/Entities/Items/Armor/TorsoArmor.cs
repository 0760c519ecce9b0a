/*
 * Torso armor that stores male and female texture names for the neck, ribcage and stomach bones
 * and draws them onto a player's or an NPC's skeletal animation. The short constructor copies each
 * male name into the matching female field; the long one takes the female names separately.
 * DrawTorso uses the male set only when the gender is MALE and the female set otherwise, drawing
 * each non-null piece through the inherited DrawBone in neck, stomach, ribcage order. The player
 * overload also drives the shared color shader and hides the stomach at higher parasite growth;
 * the NPC overload does neither.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class TorsoArmor : TorsoArmorBase
    {
        /// <summary>
        /// A null texture name here means that bone gets no armor piece, because DrawTorso checks
        /// each name before drawing.
        /// </summary>
        private string _neckTextureName;
        private string _ribcageTextureName;
        private string _stomachTextureName;
        /// <summary>
        /// Neither constructor assigns the arm fields, so they stay null unless they are written
        /// through the protected property setters.
        /// </summary>
        private string _backUpperArmTextureName;
        private string _backForearmTextureName;
        private string _frontUpperArmTextureName;
        private string _frontForearmTextureName;

        /// <summary>
        /// Female counterparts, used whenever the wearer's gender is anything other than MALE.
        /// </summary>
        private string _femaleNeckTextureName;
        private string _femaleRibcageTextureName;
        private string _femaleStomachTextureName;
        private string _femaleBackUpperArmTextureName;
        private string _femaleBackForearmTextureName;
        private string _femaleFrontUpperArmTextureName;
        private string _femaleFrontForearmTextureName;

        private const EquipSlot EQUIP_SLOT = EquipSlot.TORSO;
        
        /// <summary>
        /// Single-gender form: the chained assignments give both genders the same three textures.
        /// For example, "rubber_neck" ends up in both _neckTextureName and _femaleNeckTextureName.
        /// </summary>
        public TorsoArmor(Rectangle itemTextureBounds, string armorName, string neckTextureName, string ribcageTextureName, string stomachTextureName)
            : base(itemTextureBounds, EquipSlot.TORSO, armorName, true)
        {
            Category = "Torso Armor";

            _neckTextureName = _femaleNeckTextureName = neckTextureName;
            _ribcageTextureName = _femaleRibcageTextureName = ribcageTextureName;
            _stomachTextureName = _femaleStomachTextureName = stomachTextureName;
        }

        /// <summary>
        /// Gendered form: each of the six names is stored as given, so a null here suppresses only
        /// that gender's piece.
        /// </summary>
        public TorsoArmor(Rectangle itemTextureBounds, string armorName, string neckTextureName, string ribcageTextureName, string stomachTextureName, string femaleNeckTextureName, string femaleRibcageTextureName, string femaleStomachTextureName)
            : base(itemTextureBounds, EquipSlot.TORSO, armorName, true)
        {
            Category = "Torso Armor";

            _neckTextureName = neckTextureName;
            _ribcageTextureName = ribcageTextureName;
            _stomachTextureName = stomachTextureName;

            _femaleNeckTextureName = femaleNeckTextureName;
            _femaleRibcageTextureName = femaleRibcageTextureName;
            _femaleStomachTextureName = femaleStomachTextureName;
        }

        /// <summary>
        /// Records this item in the player's TORSO slot before running the base equip logic.
        /// </summary>
        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.EquipArmor(this, EquipSlot.TORSO);

            base.equipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Clears the TORSO slot first, then runs the base unequip logic.
        /// </summary>
        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.UnequipSlot(EquipSlot.TORSO);

            base.unEquipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Draws the torso pieces for a player. The caller passes the current animation, and the
        /// bone names and animation player come from the player entity.
        /// </summary>
        public void DrawTorso(SpriteBatch spriteBatch,
                              PlayerEntity playerEntity,
                              Animation animation)
        {
            // Tints only when the item allows hue and a non-transparent color is set. The tint
            // sets the blend parameter to a texture of HueColor with full desaturation; otherwise
            // the shader is left as it was until the reset below.
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }
            // Any gender value other than MALE falls through to the female textures.
            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                // The property is tested, but the backing field is what gets passed, because C#
                // cannot pass a property by ref.
                if (NeckTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation,
                             playerEntity._neckBoneName, ref _neckTextureName, ref playerEntity);
                }
                // The stomach piece is drawn only while parasite growth is below 0.4. At 0.3 it is
                // drawn; at 0.4 or above it is left out, while the neck and ribcage still draw.
                if (playerEntity.LivingEntityStatusEffects._parasiteGrowthLevel < 0.4 && StomachTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation,
                             playerEntity._stomachBoneName, ref _stomachTextureName, ref playerEntity);
                }
                // The ribcage is drawn after the neck and stomach in both branches.
                if (RibcageTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation,
                             playerEntity._ribcageBoneName, ref _ribcageTextureName, ref playerEntity);
                }
            }
            else
            {
                if (FemaleNeckTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation,
                             playerEntity._neckBoneName, ref _femaleNeckTextureName, ref playerEntity);
                }
                // Same 0.4 parasite threshold as the male branch, applied to the female stomach
                // texture.
                if (playerEntity.LivingEntityStatusEffects._parasiteGrowthLevel < 0.4 && FemaleStomachTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation,
                             playerEntity._stomachBoneName, ref _femaleStomachTextureName, ref playerEntity);
                }
                if (FemaleRibcageTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation,
                             playerEntity._ribcageBoneName, ref _femaleRibcageTextureName, ref playerEntity);
                }
            }
            // The reset runs whether or not the tint was applied, so the next draw through the
            // shader starts with the transparent blend texture and zero desaturation.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }

        /// <summary>
        /// NPC overload: same gender switch and drawing order, but no hue shader setup or reset and
        /// no parasite check. The stomach piece is drawn whenever its name is non-null.
        /// </summary>
        public void DrawTorso(SpriteBatch spriteBatch,
                              NPCEntity npcEntity,
                              Animation animation)
        {
            if (npcEntity.PlayerGender == PlayerGender.MALE)
            {
                if (NeckTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation,
                             npcEntity._neckBoneName, ref _neckTextureName, ref npcEntity);
                }
                if (StomachTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation,
                             npcEntity._stomachBoneName, ref _stomachTextureName, ref npcEntity);
                }
                if (RibcageTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation,
                             npcEntity._ribcageBoneName, ref _ribcageTextureName, ref npcEntity);
                }
            }
            else
            {
                if (FemaleNeckTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation,
                             npcEntity._neckBoneName, ref _femaleNeckTextureName, ref npcEntity);
                }
                if (FemaleStomachTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation,
                             npcEntity._stomachBoneName, ref _femaleStomachTextureName, ref npcEntity);
                }
                if (FemaleRibcageTextureName != null)
                {
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation,
                             npcEntity._ribcageBoneName, ref _femaleRibcageTextureName, ref npcEntity);
                }
            }
        }

        /// <summary>
        /// These overrides map the base's abstract properties straight onto the fields above. The
        /// setters are protected, so only this class and its subclasses can change a texture after
        /// construction.
        /// </summary>
        public override string NeckTextureName { get { return _neckTextureName; } protected set { _neckTextureName = value; } }
        public override string RibcageTextureName { get { return _ribcageTextureName; } protected set { _ribcageTextureName = value; } }
        public override string StomachTextureName { get { return _stomachTextureName; } protected set { _stomachTextureName = value; } }
        public override string BackUpperArmTextureName { get { return _backUpperArmTextureName; } protected set { _backUpperArmTextureName = value; } }
        public override string BackForearmTextureName { get { return _backForearmTextureName; } protected set { _backForearmTextureName = value; } }
        public override string FrontUpperArmTextureName { get { return _frontUpperArmTextureName; } protected set { _frontUpperArmTextureName = value; } }
        public override string FrontForearmTextureName { get { return _frontForearmTextureName; } protected set { _frontForearmTextureName = value; } }

        public override string FemaleNeckTextureName { get { return _femaleNeckTextureName; } protected set { _femaleNeckTextureName = value; } }
        public override string FemaleRibcageTextureName { get { return _femaleRibcageTextureName; } protected set { _femaleRibcageTextureName = value; } }
        public override string FemaleStomachTextureName { get { return _femaleStomachTextureName; } protected set { _femaleStomachTextureName = value; } }
        public override string FemaleBackUpperArmTextureName { get { return _femaleBackUpperArmTextureName; } protected set { _femaleBackUpperArmTextureName = value; } }
        public override string FemaleBackForearmTextureName { get { return _femaleBackForearmTextureName; } protected set { _femaleBackForearmTextureName = value; } }
        public override string FemaleFrontUpperArmTextureName { get { return _femaleFrontUpperArmTextureName; } protected set { _femaleFrontUpperArmTextureName = value; } }
        public override string FemaleFrontForearmTextureName { get { return _femaleFrontForearmTextureName; } protected set { _femaleFrontForearmTextureName = value; } }
    }
}
