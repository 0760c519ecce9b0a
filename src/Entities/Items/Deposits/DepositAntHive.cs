using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
  /// <summary>
  /// Ant hive deposit; both drop lists are empty, so breaking it yields no materials through the
  /// shared drop lists.
  /// </summary>
  internal class DepositAntHive : MediumDeposit
  {
    public static string _fullSpriteName = "ant_hive_large_full";
    public static string _smallSpriteName = "ant_hive_large_low";

    private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>();

    private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>();

    /// <summary>
    /// Passing null for the medium sprite means the hive only swaps between its full and low
    /// sprites.
    /// </summary>
    public DepositAntHive()
      : base(_fullSpriteName, null, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, -1)
    {
      Name = "Ant Hive";
      NewInventoryItemType = InventoryItemType.DEPOSIT_ANT_HIVE;
    }

    /// <summary>
    /// Damage spray plays at the hit position, while the break effect below centres on the deposit.
    /// </summary>
    protected override void PlayDamagedParticleEffect(Vector2 position)
    {
      ParticleHandler.TriggerManagedOnce("ParticleEffects/ant_hive_spray", position,
        ParticleDepth.UNDER_LIGHTING);
    }

    protected override void PlayBrokeParticleEffect()
    {
      ParticleHandler.TriggerManagedOnce("ParticleEffects/ant_hive_chunks", CurGlobalCenter,
        ParticleDepth.UNDER_LIGHTING);
    }
  }
}
