/*
 * Base class for helmets. It keeps a male and a female head texture, fills the HELMET slot when
 * equipped, and draws the chosen texture on the entity's head bone. Both constructors take the
 * item bounds from ContentHandler.getTextureRectangle in the human-male animation dictionary. The
 * hair flags are stored here, but nothing in this class reads them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor
{
    // Base class for head armor 
    class HelmetArmor : ArmorItem
    {
        private string _textureName;
        private string _femaleTextureName;

        /// <summary>
        /// Both flags stay false until a subclass sets HidesHair or HidesFacialHair.
        /// </summary>
        private bool _hidesFacialHair;
        private bool _hidesHair;

        private const EquipSlot EQUIP_SLOT = EquipSlot.HELMET;

        /// <summary>
        /// Single-texture form: the female name is set to the same texture, so both genders draw
        /// it.
        /// </summary>
        public HelmetArmor(string textureName, string itemName)
            : base(ContentHandler.getTextureRectangle(textureName, "Animations/HumanMale/humanMale_Dict"), EquipSlot.HELMET, itemName)
        {
            Category = "Helmet Armor";

            _textureName = _femaleTextureName = textureName;
        }

        public HelmetArmor(string textureName, string femaleTextureName, string itemName)
            : base(ContentHandler.getTextureRectangle(textureName, "Animations/HumanMale/humanMale_Dict"), EquipSlot.HELMET, itemName)
        {
            Category = "Helmet Armor";
            
            _textureName = textureName;
            _femaleTextureName = femaleTextureName;
        }

        /// <summary>
        /// Fills the HELMET slot before the base method runs.
        /// </summary>
        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.EquipArmor(this, EQUIP_SLOT);

            base.equipPlayer(playerEntity, notifyNetwork);
        }

        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.UnequipSlot(EQUIP_SLOT);

            base.unEquipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Player overload: it tints through Graphics.ColorShader when the helmet can be hued and
        /// its hue is not transparent. It draws with the player's own animation player, then resets
        /// blend and desaturation so the tint does not carry over.
        /// </summary>
        public void DrawHelmet(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }

            // Any gender other than MALE gets the female texture.
            if(playerEntity._playerGender == PlayerGender.MALE)
                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._headBoneName, ref _textureName, ref playerEntity);
            else
                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._headBoneName, ref _femaleTextureName, ref playerEntity);

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }

        /// <summary>
        /// NPC overload: uses the NPC's animation player and makes no shader changes, so HueColor
        /// is not applied.
        /// </summary>
        public void DrawHelmet(SpriteBatch spriteBatch, NPCEntity npcEntity, Animation animation)
        {
            if (npcEntity.PlayerGender == PlayerGender.MALE)
                DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._headBoneName, ref _textureName, ref npcEntity);
            else
                DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._headBoneName, ref _femaleTextureName, ref npcEntity);
        }

        /// <summary>
        /// Plain settable flags that subclasses set in their constructors.
        /// </summary>
        public bool HidesFacialHair
        {
            get { return _hidesFacialHair; }
            set { _hidesFacialHair = value; }
        }

        public bool HidesHair
        {
            get { return _hidesHair; }
            set { _hidesHair = value; }
        }
    }
}
