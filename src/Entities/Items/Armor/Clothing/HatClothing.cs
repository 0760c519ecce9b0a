/*
 * Base class for items worn in the hat slot: it resolves the head texture bounds once at
 * construction, equips and unequips through the HAT slot, and draws that texture on the head bone
 * of a player or NPC from the current keyframe and bone transform. Subclasses set a texture name,
 * inventory type and the hide flags, or override the player DrawHat to pick another frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;
using SignsOfLife.Entities.NPCs.Aliens;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class HatClothing : ArmorItem
    {
        private const EquipSlot EQUIP_SLOT = EquipSlot.HAT;

        private string _hatTextureName;
        /// <summary>
        /// Protected so subclasses that override DrawHat can reuse the unlit bounds.
        /// </summary>
        protected Demina.TextureBounds _hatTextureBounds;
        
        // Should this hat hide the facial hair
        private bool _hidesFacialHair = false;
        // Should this hat hide the hair
        private bool _hidesHair = false;

        /// <summary>
        /// The base item gets a rectangle from the male human animation dictionary, while the draw
        /// bounds come from the player's texture dictionary, both looked up under the same texture
        /// name.
        /// </summary>
        public HatClothing(string itemAnimationTextureName, string itemName)
            : base(ContentHandler.getTextureRectangle(itemAnimationTextureName, "Animations/HumanMale/humanMale_Dict"), EquipSlot.HAT, itemName)
        {
            _hatTextureName = itemAnimationTextureName;
            _hatTextureBounds = PlayerEntity._playerTextureDictionary.TextureCollection[itemAnimationTextureName];
        }

        /// <summary>
        /// Places this item in the player's HAT slot, then runs the base equip with the caller's
        /// network flag.
        /// </summary>
        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.EquipArmor(this, EquipSlot.HAT);
            base.equipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Empties the HAT slot before the base unequip runs.
        /// </summary>
        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.UnequipSlot(EquipSlot.HAT);
            base.unEquipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Draws the top of the head
        /// Hat will be drawn after the hair, but before the eyes and ears.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="playerEntity"></param>
        /// <param name="animation"></param>
        public virtual void DrawHat(SpriteBatch spriteBatch, PlayerEntity playerEntity, Demina.Animation animation)
        {          
            // Hue applies only when the item can be hued and has a colour other than Transparent;
            // the shader then gets a texture of that colour and desaturation 1.0.
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);
            }

            // The head bone index is resolved by name and used both for the current keyframe's
            // bone and for the live bone transform.
            int headBoneIndex = playerEntity._animationPlayer.GetBoneTransformIndex(playerEntity._headBoneName);
            Demina.Bone b = animation.Keyframes[playerEntity._animationPlayer.CurrentKeyframeIndex].Bones[headBoneIndex];

            // Is the head hidden
            if (b.Hidden)
            {
                // The hidden-head exit resets the shader like the normal path, so a hued hat on a
                // hidden head leaves no tint behind.
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
                Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
                return;
            }

            // No effect
            SpriteEffects effects = SpriteEffects.None;

            // Apply transforms
            Vector2 scale = playerEntity._animationPlayer.BoneTransformations[headBoneIndex].Scale;
            // Flips negate the scale: a bone scale of (1, 1) with a vertical flip becomes (1, -1),
            // mirroring the sprite about its origin.
            if (b.TextureFlipHorizontal)
                scale.X *= -1;
            if (b.TextureFlipVertical)
                scale.Y *= -1;

            // Drawn from the shared player texture sheet at the bone's position and rotation, with
            // white colour and layer depth 0.
            spriteBatch.Draw(PlayerEntity._playerTextureDictionary.Texture,
                                playerEntity._animationPlayer.BoneTransformations[headBoneIndex].Position,
                                _hatTextureBounds.Location, Color.White,
                                playerEntity._animationPlayer.BoneTransformations[headBoneIndex].Rotation, _hatTextureBounds.Origin,
                                scale, effects, 0.0f);

            // Reset so later draws through Graphics.ColorShader start neutral.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }


        /// <summary>
        /// Draws the top of the head
        /// Hat will be drawn after the hair, but before the eyes and ears.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="npcEntity"></param>
        /// <param name="animation"></param>
        public virtual void DrawHat(SpriteBatch spriteBatch, NPCEntity npcEntity, Demina.Animation animation)
        {
            // NPC version: same bone lookup, hide check and flip handling, drawn from the same
            // player texture sheet, with no shader steps.
            int headBoneIndex = npcEntity._animationPlayer.GetBoneTransformIndex(npcEntity._headBoneName);
            Demina.Bone b = animation.Keyframes[npcEntity._animationPlayer.CurrentKeyframeIndex].Bones[headBoneIndex];

            // Is the head hidden
            if (b.Hidden)
                return;

            // No effect
            SpriteEffects effects = SpriteEffects.None;

            // Apply transforms
            Vector2 scale = npcEntity._animationPlayer.BoneTransformations[headBoneIndex].Scale;
            if (b.TextureFlipHorizontal)
                scale.X *= -1;
            if (b.TextureFlipVertical)
                scale.Y *= -1;

                spriteBatch.Draw(PlayerEntity._playerTextureDictionary.Texture,
                                 npcEntity._animationPlayer.BoneTransformations[headBoneIndex].Position,
                                 _hatTextureBounds.Location, Color.White,
                                 npcEntity._animationPlayer.BoneTransformations[headBoneIndex].Rotation, _hatTextureBounds.Origin,
                                 scale, effects, 0.0f);
        }

        /// <summary>
        /// Both flags default to false; subclass constructors set them after the base constructor
        /// has run.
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
