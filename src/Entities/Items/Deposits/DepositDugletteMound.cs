using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
  /// <summary>
  /// Two-stage mound, named as a makeshift deposit, that drops only grey rock.
  /// </summary>
  class DepositDugletteMound : Deposit
  {
    public static string _fullSpriteName = "duglette_mound0";
    public static string _smallSpriteName = "duglette_mound0_damaged1";

    private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>
    {
    InventoryItemType.GREY_ROCK
    };

    private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>
    {
        InventoryItemType.GREY_ROCK
    };

    /// <summary>
    /// No medium sprite, so damage swaps straight from the full mound to the damaged one; the last
    /// argument is 3, as for basalt.
    /// </summary>
    public DepositDugletteMound()
        : base(_fullSpriteName, null, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, 3)
    {
      Name = "Makeshift Deposit";
      NewInventoryItemType = InventoryItemType.DEPOSIT_DUGLETTE_MOUND;
    }

    /// <summary>
    /// Uses the basalt stone spray and chunk effects.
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
