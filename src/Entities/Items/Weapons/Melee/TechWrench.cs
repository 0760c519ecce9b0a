/*
 * Makes the tech wrench, a club that plays a metal hit sound for block and mob hits.
 */
using Microsoft.Xna.Framework;

using SignsOfLife.Audio;
using SignsOfLife.Tiles;

namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class TechWrench : Club
    {
        /// <summary>
        /// The item texture name differs from the held texture name, so the inventory sprite and
        /// the sprite drawn in hand use different names.
        /// </summary>
        public TechWrench() : base("Tech Wrench", "tech_wrench", "club_tech_wrench", "club")
        {
            this.Name = "Tech Wrench";
            this.NewInventoryItemType = InventoryItemType.TECH_WRENCH;
        }

        protected override void PlayHitBlockSoundFX(Tile tile)
        {
            AudioHandler.PlayPositionalSoundFX("metalthunk", _curPlayerEntity.CurGlobalCenter);
        }

        protected override void PlayHitMobSoundFX(Vector2 pos)
        {
            AudioHandler.PlayPositionalSoundFX("metalthunk", pos);
        }
    }
}
