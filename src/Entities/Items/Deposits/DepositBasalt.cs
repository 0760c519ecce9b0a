using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
  /// <summary>
  /// Three-stage basalt deposit that drops ore and blocks, with raw gems as rare drops.
  /// </summary>
  internal class DepositBasalt : Deposit
  {
    public static string _fullSpriteName = "deposit_basalt_full";
    public static string _mediumSpriteName = "deposit_basalt_mid";
    public static string _smallSpriteName = "deposit_basalt_low";

    /// <summary>
    /// Repeated entries weight the picks, so copper ore appears three times out of eight entries.
    /// </summary>
    private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>
    {
    InventoryItemType.GREY_ROCK,
    InventoryItemType.COPPER_ORE,InventoryItemType.COPPER_ORE,InventoryItemType.COPPER_ORE,
        InventoryItemType.IRON_ORE, InventoryItemType.IRON_ORE, InventoryItemType.BLOCK_ITEM,
        InventoryItemType.BLOCK_ITEM
        };

    private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>
    {
        InventoryItemType.GEM_RUBY_RAW, InventoryItemType.GEM_SAPPHIRE_RAW, InventoryItemType.GEM_TOPAZ_RAW,
        InventoryItemType.GEM_AMETHYST_RAW, InventoryItemType.GEM_ROSE_QUARTZ_RAW, InventoryItemType.GEM_EMERALD_RAW,
    };

    /// <summary>
    /// The last argument is 3 here, set against -1 for the plain deposits and 300 for the crystal
    /// clusters.
    /// </summary>
    public DepositBasalt()
        : base(_fullSpriteName, _mediumSpriteName, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, 3)
    {
      Name = "Basalt Deposit";
      NewInventoryItemType = InventoryItemType.DEPOSIT_BASALT;
    }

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
