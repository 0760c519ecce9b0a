/*
 * Sets up a topaz deposit with only full and low sprites. Topaz appears in both drop lists, and
 * one chunk effect is used for hits and for breaking.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
    class DepositTopaz : Deposit
    {
        public static string _fullSpriteName = "asteroid_deposit_topaz_full";
        public static string _smallSpriteName = "asteroid_deposit_topaz_low";

        /// <summary>
        /// Two entries, raw topaz and grey rock, one each.
        /// </summary>
        private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>() { InventoryItemType.GEM_TOPAZ_RAW,
            InventoryItemType.GREY_ROCK };
        /// <summary>
        /// The rare list holds raw topaz alone.
        /// </summary>
        private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>() { InventoryItemType.GEM_TOPAZ_RAW };


        /// <summary>
        /// Null medium sprite name, density 1, health 6, block id -1.
        /// </summary>
        public DepositTopaz() : base(_fullSpriteName, null, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, -1)
        {
            Name = "Topaz Deposit";
            NewInventoryItemType = InventoryItemType.DEPOSIT_TOPAZ;
        }

        protected override void PlayDamagedParticleEffect(Vector2 position)
        {
            // Uses the same effect as breaking; only the position differs.
            ParticleHandler.TriggerManagedOnce("ParticleEffects/asteroid_deposit_chunks",position);
        }

        protected override void PlayBrokeParticleEffect()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/asteroid_deposit_chunks", CurGlobalCenter);
        }
    }
}
