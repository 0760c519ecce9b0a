using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.Deposits
{
  /// <summary>
  /// Three-stage crystal cluster that only ever drops xenite ore.
  /// </summary>
  class DepositCrystalCluster4 : Deposit
  {
    public static string _fullSpriteName = "ruins_crystal_cluster4_full";
    public static string _mediumSpriteName = "ruins_crystal_cluster4_mid";
    public static string _smallSpriteName = "ruins_crystal_cluster4_low";

    private static List<InventoryItemType> _commonDrops = new List<InventoryItemType> {
            InventoryItemType.XENITE_ORE
        };

    private static List<InventoryItemType> _rareDrops = new List<InventoryItemType> {
            InventoryItemType.XENITE_ORE
        };

    /// <summary>
    /// The cluster passes 2 where most deposits pass 1, and 300 as the last argument.
    /// </summary>
    public DepositCrystalCluster4()
        : base(_fullSpriteName, _mediumSpriteName, _smallSpriteName, 2, 6, _commonDrops, _rareDrops, 300)
    {
      Name = "Crystal Cluster";
      NewInventoryItemType = InventoryItemType.DEPOSIT_CRYSTAL_CLUSTER_4;
    }

    /// <summary>
    /// Same stone spray and chunk effects as basalt.
    /// </summary>
    protected override void PlayDamagedParticleEffect(Vector2 position)
    {
      ParticleHandler.TriggerManagedOnce("ParticleEffects/stone_spray", position,
        ParticleDepth.UNDER_LIGHTING);
    }

    protected override void PlayBrokeParticleEffect()
    {
      ParticleHandler.TriggerManagedOnce("ParticleEffects/basalt_deposit_chunks", CurGlobalCenter,
        ParticleDepth.UNDER_LIGHTING);
    }
  }
}
