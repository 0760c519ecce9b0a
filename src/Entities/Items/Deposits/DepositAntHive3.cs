using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
  /// <summary>
  /// Ant hive deposit using the small sprites; both drop lists are empty, so breaking it yields no
  /// materials.
  /// </summary>
  internal class DepositAntHive3 : MediumDeposit
  {
    public static string _fullSpriteName = "ant_hive_small_full";

    public static string _smallSpriteName = "ant_hive_small_low";

    private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>();

    private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>();

    /// <summary>
    /// Null medium sprite keeps this hive to two visual stages, full and low.
    /// </summary>
    public DepositAntHive3()
      : base(_fullSpriteName, null, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, -1)
    {
      Name = "Ant Hive";
      NewInventoryItemType = InventoryItemType.DEPOSIT_ANT_HIVE_3;
    }

    /// <summary>
    /// Same spray and chunk effects as the large hive; only the sprites and item type differ.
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
