using Microsoft.Xna.Framework;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.Deposits
{
  /// <summary>
  /// Decorative asteroid rock; both drop lists are empty and breaking it just removes it.
  /// </summary>
  class DepositAsteroid1 : Deposit
  {
    public static string _fullSpriteName = "asteroid_surface_decor_1";
    public static string _smallSpriteName = "asteroid_surface_decor_1";

    private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>();

    private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>();

    /// <summary>
    /// Same sprite for the full and small stages, so damage causes no visible change.
    /// </summary>
    public DepositAsteroid1()
      : base(_fullSpriteName, null, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, -1)
    {
      Name = "Asteroid Deposit";
      NewInventoryItemType = InventoryItemType.DEPOSIT_ASTEROID_1;
    }

    /// <summary>
    /// Replaces the base break handling, so nothing drops; remote clients leave the removal to the
    /// server.
    /// </summary>
    protected override void DepositBroke(int numBroke)
    {
      if (!NetworkUtils.IsConnectedToRemoteServer)
        IsDead = true;
    }

    protected override void PlayDamagedParticleEffect(Vector2 position)
    {
      ParticleHandler.TriggerManagedOnce("ParticleEffects/asteroid_spray", position,
        ParticleDepth.UNDER_LIGHTING);
    }

    protected override void PlayBrokeParticleEffect()
    {
      ParticleHandler.TriggerManagedOnce("ParticleEffects/asteroid_spray", CurGlobalCenter,
        ParticleDepth.UNDER_LIGHTING);
    }
  }
}
