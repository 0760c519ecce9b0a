/*
 * Sets up a marble deposit with three sprite stages. It gives the Deposit base constructor a
 * common list weighted by repeated entries, rough gems as rare drops, and the highest density in
 * these deposit classes. Marble particle effects are used for hits and breaking.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
    class DepositMarble : Deposit
    {
        public static string _fullSpriteName = "deposit_marble_full";
        public static string _mediumSpriteName = "deposit_marble_mid";
        public static string _smallSpriteName = "deposit_marble_low";

        /// <summary>
        /// Five entries: block item and silver ore twice each, anthracite ore once, so anthracite
        /// would be the least likely under a uniform pick.
        /// </summary>
        private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>() { InventoryItemType.BLOCK_ITEM, InventoryItemType.BLOCK_ITEM,
        InventoryItemType.SILVER_ORE, InventoryItemType.SILVER_ORE, InventoryItemType.ANTHRACITE_ORE };
        /// <summary>
        /// Rough gems here, where granite, limestone and sulphur list raw gems.
        /// </summary>
        private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>() { InventoryItemType.GEM_RUBY_ROUGH, InventoryItemType.GEM_SAPPHIRE_ROUGH,
            InventoryItemType.GEM_TOPAZ_ROUGH, InventoryItemType.GEM_AMETHYST_ROUGH, InventoryItemType.GEM_ROSE_QUARTZ_ROUGH, InventoryItemType.GEM_EMERALD_ROUGH };

        /// <summary>
        /// Density 4 is the largest passed by any deposit here; health 6, block id 17.
        /// </summary>
        public DepositMarble() : base(_fullSpriteName, _mediumSpriteName, _smallSpriteName, 4, 6, _commonDrops, _rareDrops, 17)
        { 
            Name = "Marble Deposit";
            NewInventoryItemType = InventoryItemType.DEPOSIT_MARBLE;
        }

        protected override void PlayDamagedParticleEffect(Vector2 position)
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/marble_spray", position);
        }

        protected override void PlayBrokeParticleEffect()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/marble_deposit_chunks", CurGlobalCenter);
        }
    }
}
