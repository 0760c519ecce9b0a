using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Network;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.Deposits
{
  /// <summary>
  /// Story deposit that shows a beacon effect and drops a fixed set of loot instead of the random
  /// drop lists.
  /// </summary>
  internal class DepositAntWaste_Storyline : Deposit
  {
    public static string _fullSpriteName = "ant_waste_deposit_storyline";
    public static string _smallSpriteName = "ant_waste_deposit_storyline";

    /// <summary>
    /// Pixel offset from Pos where the beacon effect is drawn.
    /// </summary>
    private static Vector2 _particleOffset = new Vector2(47, 2);

    private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>();

    private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>();

    /// <summary>
    /// Particle ID kept for this instance so the persistent beacon is updated in place each frame.
    /// </summary>
    int _pIDParticle;
    public DepositAntWaste_Storyline()
      : base(_fullSpriteName, null, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, -1)
    {
      Name = "Ant Waste";
      NewInventoryItemType = InventoryItemType.DEPOSIT_ANT_WASTE_STORYLINE;
      _pIDParticle = ParticleHandler.GetNextParticleID();
    }

    public override void Update(GameTime gameTime, Maps.Map map)
    {
      // Refreshed every update so the beacon follows the deposit's position.
      ParticleHandler.TriggerManagedPersistent(_pIDParticle, "ParticleEffects/GPS_beacon",
        Pos + _particleOffset, ParticleDepth.OVER_LIGHTING);
      base.Update(gameTime, map);
    }

    /// <summary>
    /// Ignores numBroke; the whole fixed loot set drops at once.
    /// </summary>
    protected override void DepositBroke(int numBroke)
    {
      // Only the host or a local game kills the deposit and spawns loot, so items are not
      // duplicated on clients.
      if (!NetworkUtils.IsConnectedToRemoteServer)
      {
        IsDead = true;
        _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, new SDSPackage(), 5f, 8f);
        _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, new MaterialHumanSkull(), 5f, 8f);
        _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, new MaterialBone(), 5f, 8f);
        _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, new MaterialBone(), 5f, 8f);
        _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, new MaterialRawHumanMeat(), 5f, 8f);
        _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, new Items.HeldItems.Throwables.Grenades.AntDung(), 5f, 8f);
        _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, new Items.HeldItems.Throwables.Grenades.AntDung(), 5f, 8f);
        _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, new Items.HeldItems.Throwables.Grenades.AntDung(), 5f, 8f);
      }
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
