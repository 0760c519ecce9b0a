/*
 * Defines the large ant food deposit. It is built with density 1, health 6, a full and a low
 * sprite, and no medium sprite. Its common and rare drop lists both hold only ANT_FOOD_GLOB, so
 * the rare roll never changes the drop type. Its overrides play the ant food stash hit particle
 * where the pick struck and the break particle at the deposit's center, both under the lighting
 * layer.
 */
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Entities.Items.HeldItems;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Deposits
{
    class DepositAntFoodLarge : MediumDeposit
    {
        public static string _fullSpriteName = "ant_food_deposit_full";
        public static string _smallSpriteName = "ant_food_deposit_low";
        private static List<InventoryItemType> _commonDrops = new List<InventoryItemType> {
            InventoryItemType.ANT_FOOD_GLOB
        };
        private static List<InventoryItemType> _rareDrops = new List<InventoryItemType> {
            InventoryItemType.ANT_FOOD_GLOB
        };

        public DepositAntFoodLarge() : base(
            _fullSpriteName,
            null,
            _smallSpriteName,
            1,
            6,
            _commonDrops,
            _rareDrops,
            -1)
        {
            Name = "Large Ant Food Deposit";
            NewInventoryItemType = InventoryItemType.DEPOSIT_ANT_FOOD_LARGE;
        }

        protected override void PlayDamagedParticleEffect(Vector2 position)
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/ant_foodstash_hit", position, ParticleDepth.UNDER_LIGHTING, 0, null, null);
        }

        protected override void PlayBrokeParticleEffect()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/ant_foodstash_break", CurGlobalCenter, ParticleDepth.UNDER_LIGHTING, 0, null, null);
        }
    }
}
