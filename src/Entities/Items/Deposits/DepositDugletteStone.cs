/*
 * Sets up a small stone deposit. The constructor passes sprite names, drop lists and numeric
 * settings to the Deposit base class. The two overrides choose the particle effects played when
 * the deposit is hit and when it breaks, using the same effect names as the grey stone deposits.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
    class DepositDugletteStone : Deposit
    {
        public static string _fullSpriteName = "duglette_stone0";
        public static string _smallSpriteName = "duglette_stone0_damaged1";

        /// <summary>
        /// Both lists hold only grey rock, so either list yields grey rock.
        /// </summary>
        private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>() { InventoryItemType.GREY_ROCK };
        private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>() { InventoryItemType.GREY_ROCK };
        

        /// <summary>
        /// Null is passed for the medium sprite, so only a full and a damaged sprite are named;
        /// density 1, health 6, block id 3.
        /// </summary>
        public DepositDugletteStone() : base(_fullSpriteName, null, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, 3)
        {
            Name = "Makeshift Deposit";
            NewInventoryItemType = InventoryItemType.DEPOSIT_DUGLETTE_STONE;
        }

        protected override void PlayDamagedParticleEffect(Vector2 position)
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/stone_spray", position);
        }

        protected override void PlayBrokeParticleEffect()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/basalt_deposit_chunks", CurGlobalCenter);
        }
    }
}
