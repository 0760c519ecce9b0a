/*
 * Sets up a limestone deposit with three sprite stages. It passes them, a single-item common list,
 * a raw gem rare list and numeric settings to the Deposit base constructor, and overrides the hit
 * and break particle effects with limestone ones.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
    class DepositLimestone : Deposit
    {
        public static string _fullSpriteName = "deposit_limestone_full";
        public static string _mediumSpriteName = "deposit_limestone_mid";
        public static string _smallSpriteName = "deposit_limestone_low";

        /// <summary>
        /// The only common drop is limestone chunk.
        /// </summary>
        private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>() { InventoryItemType.LIMESTONE_CHUNK };
        /// <summary>
        /// Same six raw gems as granite, one entry each.
        /// </summary>
        private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>() { InventoryItemType.GEM_RUBY_RAW, InventoryItemType.GEM_SAPPHIRE_RAW,
            InventoryItemType.GEM_TOPAZ_RAW, InventoryItemType.GEM_AMETHYST_RAW, InventoryItemType.GEM_ROSE_QUARTZ_RAW, InventoryItemType.GEM_EMERALD_RAW };


        /// <summary>
        /// Density 1, health 6 and block id -1, the value most deposits here use.
        /// </summary>
        public DepositLimestone() : base(_fullSpriteName, _mediumSpriteName, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, -1)
        {
            Name = "Limestone Deposit";
            NewInventoryItemType = InventoryItemType.DEPOSIT_LIMESTONE;
        }

        protected override void PlayDamagedParticleEffect(Vector2 position)
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/limestone_spray", position);
        }

        /// <summary>
        /// Needs no position argument because it always plays at CurGlobalCenter.
        /// </summary>
        protected override void PlayBrokeParticleEffect()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/limestone_deposit_chunks", CurGlobalCenter);
        }
    }
}
