/*
 * A MediumDeposit that yields saltpeter as its common drop and one of six rough gems as a rare
 * drop. It passes its two sprite names and both drop lists to the base constructor. It replaces
 * the hit and break particle effects with marble spray and marble chunk effects.
 */
using System.Collections.Generic;
using SignsOfLife.Particles;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Deposits
{
    class DepositSaltpeter : MediumDeposit
    {
        public static string _fullSpriteName = "deposit_saltpeter_full";
        public static string _smallSpriteName = "deposit_saltpeter_low";
        private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>()
        {
            InventoryItemType.SALTPETER,
        };

        private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>()
        {
            InventoryItemType.GEM_RUBY_ROUGH,
            InventoryItemType.GEM_SAPPHIRE_ROUGH,
            InventoryItemType.GEM_TOPAZ_ROUGH,
            InventoryItemType.GEM_AMETHYST_ROUGH,
            InventoryItemType.GEM_ROSE_QUARTZ_ROUGH,
            InventoryItemType.GEM_EMERALD_ROUGH
        };

        public DepositSaltpeter() : base(_fullSpriteName, null, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, -1)
        {
            Name = "Saltpeter Deposit";
            NewInventoryItemType = InventoryItemType.DEPOSIT_SALTPETER;
        }

        protected override void PlayDamagedParticleEffect(Vector2 position)
        {
            // The hit effect plays at the position passed in, while the break effect below uses
            // the deposit's centre instead.
            ParticleHandler.TriggerManagedOnce("ParticleEffects/marble_spray", position, ParticleDepth.UNDER_LIGHTING);
        }

        protected override void PlayBrokeParticleEffect()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/marble_deposit_chunks", CurGlobalCenter, ParticleDepth.UNDER_LIGHTING);
        }
    }
}
