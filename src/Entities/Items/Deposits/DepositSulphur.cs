/*
 * Sets up a sulphur deposit with full, mid and low sprites. It passes them to the Deposit base
 * constructor with sulphur as the only common drop, raw gems as rare drops, density 2 and block id
 * -1. Sulphur particle effects are used for hits and breaking.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
    class DepositSulphur : Deposit
    {
        public static string _fullSpriteName = "deposit_sulfur_full";
        public static string _mediumSpriteName = "deposit_sulfur_mid";
        public static string _smallSpriteName = "deposit_sulfur_low";

        /// <summary>
        /// Sulphur is the single common entry.
        /// </summary>
        private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>() { InventoryItemType.SULPHUR};
        private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>() { InventoryItemType.GEM_RUBY_RAW, InventoryItemType.GEM_SAPPHIRE_RAW,
            InventoryItemType.GEM_TOPAZ_RAW, InventoryItemType.GEM_AMETHYST_RAW, InventoryItemType.GEM_ROSE_QUARTZ_RAW, InventoryItemType.GEM_EMERALD_RAW };


        /// <summary>
        /// Density 2, matching salt, with health 6 as in every deposit here.
        /// </summary>
        public DepositSulphur() : base(_fullSpriteName, _mediumSpriteName, _smallSpriteName, 2, 6, _commonDrops, _rareDrops, -1)
        {
            Name = "Sulphur Deposit";
            NewInventoryItemType = InventoryItemType.DEPOSIT_SULPHUR;
        }

        protected override void PlayDamagedParticleEffect(Vector2 position)
        {
            // Plays at the position passed in rather than at the deposit's centre.
            ParticleHandler.TriggerManagedOnce("ParticleEffects/sulfur_spray", position);
        }

        protected override void PlayBrokeParticleEffect()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/sulfur_deposit_chunks", CurGlobalCenter);
        }
    }
}
