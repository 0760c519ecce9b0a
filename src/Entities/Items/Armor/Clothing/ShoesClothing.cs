/*
 * Shoes that fill the SHOES equipment slot and draw the same texture on two bones, the back foot
 * and the front foot. Equipping and unequipping first change the player's Equipment slot, then
 * pass the notifyNetwork flag on to the ArmorItem base. Each foot has its own public draw method,
 * so the caller decides when each is drawn. Both methods go through DrawShoe, which wraps a single
 * bone draw in the optional hue setup.
 */
using Demina;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    /// <summary>
    /// Shoes: worn in the SHOES slot and drawn over both feet of the player.
    /// </summary>
    class ShoesClothing : ArmorItem
    {
        /// <summary>
        /// Shared by both feet. When it is null nothing is drawn for either foot.
        /// </summary>
        private string _shoeTextureName;

        public ShoesClothing(string itemTextureName, string itemName, string shoeTextureName)
            : base(ContentHandler.GetItemTextureBounds(itemTextureName), EquipSlot.SHOES, itemName, true)
        {
            Name = itemName;
            _shoeTextureName = shoeTextureName;
            CanHue = true;
        }

        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.EquipArmor(this, EquipSlot.SHOES);
            base.equipPlayer(playerEntity, notifyNetwork);
        }

        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.UnequipSlot(EquipSlot.SHOES);
            base.unEquipPlayer(playerEntity, notifyNetwork);
        }

        public void DrawBackFoot(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            DrawShoe(spriteBatch, playerEntity, animation, playerEntity._backFootBoneName);
        }

        public void DrawFrontFoot(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            DrawShoe(spriteBatch, playerEntity, animation, playerEntity._frontFootBoneName);
        }

        /// <summary>
        /// Draws the shoe on the given foot bone. With a hue set, the blend texture and full
        /// desaturation are set before the draw and reset right after, so the other foot and every
        /// later sprite start from an untinted shader.
        /// </summary>
        void DrawShoe(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation, string footBoneName)
        {
            if (_shoeTextureName == null)
            {
                return;
            }
            // Tinting applies only when hueing is allowed and the hue is not Transparent, which
            // counts as unhued.
            bool hued = CanHue && HueColor != Microsoft.Xna.Framework.Color.Transparent;
            if (hued)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }
            DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, footBoneName, _shoeTextureName, ref playerEntity);
            if (hued)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
                Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
            }
        }
    }
}
