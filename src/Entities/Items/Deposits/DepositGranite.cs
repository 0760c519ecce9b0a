/*
 * Sets up a granite deposit with full, mid and low sprites, drop lists and numeric settings handed
 * to the Deposit base constructor. The two overrides pick granite-specific particle effects for a
 * hit and for breaking.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
    class DepositGranite : Deposit
    {
        public static string _fullSpriteName = "deposit_granite_full";
        public static string _mediumSpriteName = "deposit_granite_mid";
        public static string _smallSpriteName = "deposit_granite_low";

        /// <summary>
        /// Entries repeat: of seven, tin ore appears three times and block item and iron ore twice
        /// each, so a uniform pick from this list would favour tin ore.
        /// </summary>
        private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>() { InventoryItemType.BLOCK_ITEM, 
            InventoryItemType.BLOCK_ITEM, InventoryItemType.TIN_ORE, InventoryItemType.TIN_ORE, InventoryItemType.TIN_ORE, 
            InventoryItemType.IRON_ORE, InventoryItemType.IRON_ORE };
        /// <summary>
        /// Six raw gems, one entry each.
        /// </summary>
        private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>() { InventoryItemType.GEM_RUBY_RAW, InventoryItemType.GEM_SAPPHIRE_RAW, InventoryItemType.GEM_TOPAZ_RAW, 
            InventoryItemType.GEM_AMETHYST_RAW, InventoryItemType.GEM_ROSE_QUARTZ_RAW, InventoryItemType.GEM_EMERALD_RAW };

        /// <summary>
        /// Density 1, health 6, block id 14; Name and item type are assigned in the body, which
        /// runs only after the base constructor returns.
        /// </summary>
        public DepositGranite() : base(_fullSpriteName, _mediumSpriteName, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, 14)
        { 
            Name = "Granite Deposit";
            NewInventoryItemType = InventoryItemType.DEPOSIT_GRANITE;
        }

        protected override void PlayDamagedParticleEffect(Vector2 position)
        {
            // The spray plays at the position passed in, while the break effect below uses the
            // deposit's centre.
            ParticleHandler.TriggerManagedOnce("ParticleEffects/granite_spray", position);
        }

        protected override void PlayBrokeParticleEffect()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/granite_deposit_chunks", CurGlobalCenter);
        }
    }
}
