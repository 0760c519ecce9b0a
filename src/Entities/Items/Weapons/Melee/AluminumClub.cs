/*
 * Makes the aluminum bat, a club that plays a metal hit sound in place of the club's block and mob
 * hit sounds.
 */
using Microsoft.Xna.Framework;

using SignsOfLife.Audio;
using SignsOfLife.Tiles;

namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class AluminumClub : Club
    {
        public AluminumClub() : base("Aluminum Bat", "club_aluminum_bat", "club_aluminum_bat", "club")
        {
            this.Name = "Aluminum Bat";
            this.NewInventoryItemType = InventoryItemType.ALUMINUM_CLUB;
        }

        /// <summary>
        /// The block hit sound plays at the holding player's center, not at the struck tile.
        /// </summary>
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
