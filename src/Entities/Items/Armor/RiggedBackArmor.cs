/*
 * Base for back armor that is animated by its own Demina AnimationPlayer rather than drawn as a
 * static texture. UpdateEquipped advances that player each frame and DrawBack draws it at the
 * wearer's back bone, optionally tinted through the shared color shader; subclasses react to
 * animation keyframes by overriding KeyframeTriggerEvent.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class RiggedBackArmor : BackArmor
    {
        protected AnimationPlayer _animationPlayer;
        protected KeyframeTriggerEventHandler _triggerHandler;
        protected Vector2 AnimationOffset = Vector2.Zero;

        public RiggedBackArmor(string itemTextureName, string itemName)
            : base((string)null, itemName)
        {
            // The base receives a null texture name; the inventory icon is taken from the
            // inventory sprite sheet instead, and its bounds also set Width and Height before
            // findCorners runs.
            Texture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet");
            SpriteBounds = ContentHandler.GetItemTextureBounds(itemTextureName);

            _animationPlayer = new AnimationPlayer();

            _triggerHandler = KeyframeTriggerEvent;
            _animationPlayer.KeyframeTriggerEvent += _triggerHandler;

            Width = SpriteBounds.Width;
            Height = SpriteBounds.Height;

            findCorners();
        }

        protected virtual void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
        }

        public override void UpdateEquipped(GameTime gameTime, PlayerEntity playerEntity)
        {
            _animationPlayer.Update(gameTime);
        }

        public override void DrawBack(SpriteBatch spriteBatch, PlayerEntity playerEntity, Demina.Animation animation)
        {
            // Tints only when CanHue is set and HueColor is not transparent.
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);
            }

            int backBoneIndex = playerEntity._animationPlayer.GetBoneTransformIndex(playerEntity._backBoneName);
            Bone backBone = animation.Keyframes[playerEntity._animationPlayer.CurrentKeyframeIndex].Bones[backBoneIndex];
            float backRotation = playerEntity._animationPlayer.BoneTransformations[playerEntity._animationPlayer.GetBoneTransformIndex(backBone.Name)].Rotation;
            // Male players get a 3 px shift along X at the back bone; female players get none.
            Vector2 femaleShift = new Vector2(3, 0);
            if (playerEntity._playerGender == PlayerGender.FEMALE)
            {
                femaleShift = new Vector2(0, 0);
            }
            Vector2 Position = playerEntity._animationPlayer.BoneTransformations[backBoneIndex].Position + femaleShift;

            _animationPlayer.Draw(ref spriteBatch, Color.White, Position, backRotation);
            // The shader is reset after every draw, tinted or not, so later draws do not inherit
            // this piece's blend and desaturation.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }
    }
}
