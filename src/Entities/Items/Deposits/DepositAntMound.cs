using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Deposits
{
  /// <summary>
  /// Mound that spawns soldier ants for a while after being tickled, until its active time runs
  /// out.
  /// </summary>
  internal class DepositAntMound : Deposit
  {
    public static string _spriteName = "soldier_ant_mound";

    private static List<InventoryItemType> _commonDrops = new List<InventoryItemType>
    {
      InventoryItemType.GREY_ROCK,
      InventoryItemType.GREY_ROCK,
      InventoryItemType.FLINT
    };

    private static List<InventoryItemType> _rareDrops = new List<InventoryItemType>
    {
      InventoryItemType.COPPER_ORE,
      InventoryItemType.COPPER_ORE,
      InventoryItemType.IRON_ORE
    };

    /// <summary>
    /// Milliseconds left in the active window; spawning only runs while this is above zero.
    /// </summary>
    private int _activeTime;
    /// <summary>
    /// Milliseconds until the next spawn attempt; counts down only while the mound is active.
    /// </summary>
    private int _nextSpawnTimeRemaining;

    /// <summary>
    /// Random.Next excludes the upper bound, so spawn gaps run from 5000 to 14999 ms.
    /// </summary>
    private int _minSpawnTime = 5000;
    private int _maxSpawnTime = 15000;

    /// <summary>
    /// No medium or small sprite, so the mound keeps a single look until it breaks.
    /// </summary>
    public DepositAntMound()
      : base(_spriteName, null, null, 1, 6, _commonDrops, _rareDrops, -1)
    {
      Name = "Soldier Ant Mound";
      NewInventoryItemType = InventoryItemType.DEPOSIT_SOLDIER_ANT_MOUND;
    }

    public override void Update(GameTime gameTime, Map map)
    {
      base.Update(gameTime, map);
      if (_activeTime > 0)
      {
        // Both timers drop by the frame's elapsed milliseconds, so the spawn timer can go below
        // zero before it is reset.
        _activeTime -= gameTime.ElapsedGameTime.Milliseconds;
        _nextSpawnTimeRemaining -= gameTime.ElapsedGameTime.Milliseconds;

        if (_nextSpawnTimeRemaining <= 0)
        {
          // The timer is reset even when no ant spawns, so a full or chunkless mound still waits a
          // whole gap before trying again.
          _nextSpawnTimeRemaining = MathUtils.random.Next(_minSpawnTime, _maxSpawnTime);

          // Ants are counted through the current chunk's nearby mobs, so with no chunk nothing
          // spawns.
          if (_curChunk != null)
          {
            int soldierAntsInRange = 0;
            const int maxToSpawnTo = 15;
            const int soldierAntRange = 3000;

            foreach (var mob in _curChunk.NearbyMobs)
            {
              if (mob is SoldierAnt
                  && GeomUtils.isWithin(mob.CurGlobalCenter.X, mob.CurGlobalCenter.Y,
                    CurGlobalCenter.X, CurGlobalCenter.Y, soldierAntRange))
                soldierAntsInRange++;
            }

            // Caps the crowd: with 15 or more soldier ants within 3000 units, this attempt is
            // skipped.
            if (soldierAntsInRange < maxToSpawnTo)
            {
              var soldierAnt = new SoldierAnt();
              // Centres the ant horizontally and puts its feet at the mound's vertical centre.
              soldierAnt.X = X + Width / 2 - soldierAnt.Width / 2;
              soldierAnt.Y = Y + Height / 2 - soldierAnt.Height;
              soldierAnt._animationPlayer.StartAnimation("spawn", false);
              map.AddMobToWorld(soldierAnt, true);
            }
          }
        }
      }
    }

    public override void Damage(Vector2 position, int pickPower)
    {
      // Every hit also annoys nearby ants on behalf of the local player.
      base.Damage(position, pickPower);
      _map.AnnoyedAnts(SpaceGame._playerEntity, position, 3000f);
    }

    /// <summary>
    /// A repeat tickle restarts the active window but keeps a pending spawn countdown, so only a
    /// zero timer gets a fresh random delay.
    /// </summary>
    public void Tickle(int activeTimeMS)
    {
      _activeTime = activeTimeMS;
      var randTime = MathUtils.random.Next(_minSpawnTime, _maxSpawnTime);
      if (_nextSpawnTimeRemaining == 0)
        _nextSpawnTimeRemaining = randTime;
    }

    /// <summary>
    /// Unlike the base flow, this override never swaps sprites; it only plays the break effect and
    /// kills the mound at zero health.
    /// </summary>
    public override void SetHealth(int health, bool justDamaged)
    {
      _health = health;
      if (_health <= 0)
      {
        PlayBrokeParticleEffect();
        // Clients of a remote server leave the death to the server.
        if (!NetworkUtils.IsConnectedToRemoteServer)
          IsDead = true;
      }
    }

    protected override void PlayDamagedParticleEffect(Vector2 position)
    {
      ParticleHandler.TriggerManagedOnce("ParticleEffects/dirt_spray", position,
        ParticleDepth.UNDER_LIGHTING);
    }

    protected override void PlayBrokeParticleEffect()
    {
      ParticleHandler.TriggerManagedOnce("ParticleEffects/soldier_ant_mound_break", CurGlobalCenter,
        ParticleDepth.UNDER_LIGHTING);
    }
  }
}
