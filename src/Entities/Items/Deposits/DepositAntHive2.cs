/*
 * Defines a medium ant hive deposit with the same density 1, health 6 and missing medium sprite as
 * the ant food deposits. It passes empty common and rare drop lists to its base. Hits spray the
 * hive particle at the strike point. A break shows the chunks particle at the deposit's center,
 * both under the lighting layer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Deposits
{
    class DepositAntHive2 : MediumDeposit
    {
        public static string _fullSpriteName = "ant_hive_medium_full";
        public static string _smallSpriteName = "ant_hive_medium_low";
        private static List<InventoryItemType> _commonDrops = new List<InventoryItemType> {
        };
        private static List<InventoryItemType> _rareDrops = new List<InventoryItemType> {
        };

        public DepositAntHive2() : base(
            _fullSpriteName,
            null,
            _smallSpriteName,
            1,
            6,
            _commonDrops,
            _rareDrops,
            -1)
        {
            Name = "Ant Hive";
            NewInventoryItemType = InventoryItemType.DEPOSIT_ANT_HIVE_2;
        }

        protected override void PlayDamagedParticleEffect(Vector2 position)
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/ant_hive_spray", position, ParticleDepth.UNDER_LIGHTING, 0, null, null);
        }

        protected override void PlayBrokeParticleEffect()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/ant_hive_chunks", CurGlobalCenter, ParticleDepth.UNDER_LIGHTING, 0, null, null);
        }
    }
}
