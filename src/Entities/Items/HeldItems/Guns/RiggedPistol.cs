/*
 * Pistol variant that swaps in the pistol texture dictionary after the base constructor runs. It
 * overrides held-item positioning and drawing with empty bodies, so the base versions of both
 * never run for it.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Guns
{
    using Demina;
    using Microsoft.Xna.Framework.Graphics;
    using SignsOfLife.Entities.HeldItems.Guns;

    class RiggedPistol : Pistol
    {
        public RiggedPistol(string name, string pistolItemTextureName) : base(name, pistolItemTextureName, (string)null)
        {
            this._gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Pistol/pistolDict");
            this._gunTexture = this._gunDictionary.Texture;
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
        }
    }
}
