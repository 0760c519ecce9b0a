using SignsOfLife.Particles;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Deposits
{
  internal class DepositAntWaste : MediumDeposit
  {
    public static string _fullSpriteName = "ant_waste_deposit_full";
    public static string _smallSpriteName = "ant_waste_deposit_low";

    private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>
    {
      InventoryItemType.ANT_DUNG
    };

    private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>
    {
      InventoryItemType.ANT_DUNG
    };

    public DepositAntWaste()
        : base(_fullSpriteName, null, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, -1)
    {
      Name = "Ant Waste";
      NewInventoryItemType = InventoryItemType.DEPOSIT_ANT_WASTE;
    }

    protected override void PlayDamagedParticleEffect(Vector2 position)
    {
      ParticleHandler.TriggerManagedOnce("ParticleEffects/dirt_spray", position,
        ParticleDepth.UNDER_LIGHTING);
    }

    protected override void PlayBrokeParticleEffect()
    {
      ParticleHandler.TriggerManagedOnce("ParticleEffects/ant_waste_chunks", CurGlobalCenter,
        ParticleDepth.UNDER_LIGHTING);
    }
  }
}
