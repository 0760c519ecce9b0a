/*
 * Belt clothing that fills the BELT equipment slot and draws one texture on the player's pelvis
 * bone. Equipping and unequipping first change the player's Equipment slot, then pass the
 * notifyNetwork flag on to the ArmorItem base. DrawBelt can tint the sprite through the shared
 * colour shader, and it resets the shader right after the bone is drawn.
 */
using Demina;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    /// <summary>
    /// A belt: worn in the BELT slot and drawn over the player's pelvis.
    /// </summary>
    class BeltClothing : ArmorItem
    {
        /// <summary>
        /// Bone texture drawn over the pelvis. When it is null the belt has no worn sprite, and
        /// DrawBelt returns before it touches the shader.
        /// </summary>
        private string _beltTextureName;

        public BeltClothing(string itemTextureName, string itemName, string beltTextureName)
            : base(ContentHandler.GetItemTextureBounds(itemTextureName), EquipSlot.BELT, itemName, true)
        {
            Name = itemName;
            _beltTextureName = beltTextureName;
            CanHue = true;
        }

        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.EquipArmor(this, EquipSlot.BELT);
            base.equipPlayer(playerEntity, notifyNetwork);
        }

        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.UnequipSlot(EquipSlot.BELT);
            base.unEquipPlayer(playerEntity, notifyNetwork);
        }

        public void DrawBelt(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            if (_beltTextureName == null)
            {
                return;
            }
            // Tinting applies only when hueing is allowed and a hue other than Transparent is set,
            // so Transparent acts as "no hue".
            bool hued = CanHue && HueColor != Microsoft.Xna.Framework.Color.Transparent;
            if (hued)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }
            DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._pelvisBoneName, _beltTextureName, ref playerEntity);
            // The shader parameters are shared, so they go back to a transparent blend and zero
            // desaturation; otherwise everything drawn after the belt would carry its tint.
            if (hued)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
                Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
            }
        }
    }
}
