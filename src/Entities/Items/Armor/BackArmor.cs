/*
 * Back-slot armor. Equip and unequip write the equipment's BACK slot before the base network send,
 * and DrawBack draws the piece on the entity's back bone with the texture that matches its gender.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.UI.Containers;
using SignsOfLife.Entities.NPCs.Aliens;
using Demina;
using SignsOfLife.Entities.Player;
using SignsOfLife.Maps;
using SignsOfLife.UI;
using SignsOfLife.Particles;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.Items.Armor
{
    class BackArmor : ArmorItem
    {
        /// <summary>
        /// Passed by ref to DrawBone, which only uses it as a lookup key.
        /// </summary>
        private string _textureName;
        private string _femaleTextureName;
        private static EquipSlot EQUIP_SLOT = EquipSlot.BACK;

        /// <summary>
        /// Uses one texture for both genders; the icon region comes from that name in the animation
        /// dictionary, and itemName is the config key in ArmorItem.
        /// </summary>
        public BackArmor(string textureName, string itemName)
            : base(ContentHandler.getTextureRectangle(textureName, ANIMATION_DICTIONARY_PATH), EQUIP_SLOT, itemName)
        {
            Category = "Back Equipment";
            _textureName = _femaleTextureName = textureName;
        }

        /// <summary>
        /// The icon region comes from the male texture name.
        /// </summary>
        public BackArmor(string textureName, string femaleTextureName, string itemName)
            : base(ContentHandler.getTextureRectangle(textureName, ANIMATION_DICTIONARY_PATH), EQUIP_SLOT, itemName)
        {
            Category = "Back Equipment";
            _textureName = textureName;
            _femaleTextureName = femaleTextureName;
        }

        /// <summary>
        /// The slot is written before the base call so that the equipment sent over the network
        /// already holds this piece.
        /// </summary>
        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.EquipArmor(this, EquipSlot.BACK);
            base.equipPlayer(playerEntity, notifyNetwork);
        }

        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.UnequipSlot(EquipSlot.BACK);
            base.unEquipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Player variant: applies the hue pass when set, but resets the shader parameters after
        /// the draw either way.
        /// </summary>
        public virtual void DrawBack(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }
            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backBoneName, ref _textureName, ref playerEntity);
            }
            else
            {
                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backBoneName, ref _femaleTextureName, ref playerEntity);
            }
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }

        /// <summary>
        /// NPC variant: draws without any hue pass.
        /// </summary>
        public virtual void DrawBack(SpriteBatch spriteBatch, NPCEntity npcEntity, Animation animation)
        {
            if (npcEntity.PlayerGender == PlayerGender.MALE)
            {
                DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._backBoneName, ref _textureName, ref npcEntity);
            }
            else
            {
                DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._backBoneName, ref _femaleTextureName, ref npcEntity);
            }
        }

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void DrawEffect(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition, PlayerEntity playerEntity)
        {

        }
    }
}
