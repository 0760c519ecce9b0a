/*
 * Defines a hood that hides both hair and facial hair and swaps between two head textures
 * depending on whether the wearing player's light is switched on. The unlit bounds come from the
 * HatClothing constructor, the lit bounds are looked up once here, and the player DrawHat override
 * picks one of them on each call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class HalloweenHood : HatClothing
    {
        private static String _itemName = "Halloween Hood";
        private static String _hatTextureName = "halloween_hood";
        private static String _litHatTextureName = "halloween_hood_lit";
        private static InventoryItemType _itemType = InventoryItemType.HALLOWEEN_HOOD;

        /// <summary>
        /// Bounds of the lit texture, resolved in the constructor and reused on every draw.
        /// </summary>
        private TextureBounds _litTextureBounds;

        public HalloweenHood()
            : base(_hatTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            HidesHair = true;
            HidesFacialHair = true;

            _litTextureBounds = ContentHandler.getTextureBounds(_litHatTextureName, ANIMATION_DICTIONARY_PATH);
        }


        /// <summary>
        /// Replaces the base player draw: same head-bone lookup, hide check and flip handling, but
        /// without the base hue step, and with the frame chosen by the player's light state.
        /// </summary>
        public override void DrawHat(SpriteBatch spriteBatch, PlayerEntity playerEntity, Demina.Animation animation)
        {
            int headBoneIndex = playerEntity._animationPlayer.GetBoneTransformIndex(playerEntity._headBoneName);
            Demina.Bone b = animation.Keyframes[playerEntity._animationPlayer.CurrentKeyframeIndex].Bones[headBoneIndex];

            // Is the head hidden
            if (b.Hidden)
                return;

            // No effect
            SpriteEffects effects = SpriteEffects.None;

            // Apply transforms
            Vector2 scale = playerEntity._animationPlayer.BoneTransformations[headBoneIndex].Scale;
            // Mirroring is done by negating the scale rather than through SpriteEffects; for a
            // bone scale of (1, 1) a horizontal flip gives (-1, 1).
            if (b.TextureFlipHorizontal)
                scale.X *= -1;
            if (b.TextureFlipVertical)
                scale.Y *= -1;

            // Light on draws the lit frame, otherwise the regular hood frame; both use the head
            // bone's position, rotation and the flipped scale.
            if (playerEntity._lightToggledOn)
            {
                spriteBatch.Draw(PlayerEntity._playerTextureDictionary.Texture,
                                 playerEntity._animationPlayer.BoneTransformations[headBoneIndex].Position,
                                 _litTextureBounds.Location, Color.White,
                                 playerEntity._animationPlayer.BoneTransformations[headBoneIndex].Rotation, _litTextureBounds.Origin,
                                 scale, effects, 0.0f);


            }
            else
            {
                spriteBatch.Draw(PlayerEntity._playerTextureDictionary.Texture,
                                 playerEntity._animationPlayer.BoneTransformations[headBoneIndex].Position,
                                 _hatTextureBounds.Location, Color.White,
                                 playerEntity._animationPlayer.BoneTransformations[headBoneIndex].Rotation, _hatTextureBounds.Origin,
                                 scale, effects, 0.0f);
            }

        }
    }



}
