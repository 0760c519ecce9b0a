using SignsOfLife.Network;
using SignsOfLife.Particles;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Deposits
{
  /// <summary>
  /// Two-stage stone deposit that drops materials at the half-health swap and again at breaking.
  /// </summary>
  internal class DepositBrownStone : Deposit
  {
    public static string _fullSpriteName = "deposit_brownstone1_full";
    public static string _smallSpriteName = "deposit_brownstone1_low";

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

    public DepositBrownStone()
        : base(_fullSpriteName, null, _smallSpriteName, 1, 6, _commonDrops, _rareDrops, -1)
    {
      Name = "Brown Stone Deposit";
      NewInventoryItemType = InventoryItemType.DEPOSIT_BROWN_STONE;
    }

    /// <summary>
    /// Handles only the full and small sprites, so the break drop depends on which of them is
    /// showing.
    /// </summary>
    public override void SetHealth(int health, bool justDamaged)
    {
      var oldhealth = _health;
      _health = health;
      var midhealth = _maxHealth / 2;

      if (_health <= 0)
      {
        // Drops and effects fire only on the step that crosses zero, so a second call at zero
        // health does not drop again.
        if (oldhealth > 0)
        {
          PlayBrokeParticleEffect();
          // Breaking from the full sprite drops two loads, covering the skipped half-health drop.
          if (SpriteBounds == _fullSprite)
            DepositBroke(2);
          else if (SpriteBounds == _smallSprite)
            DepositBroke(1);
        }
        if (!NetworkUtils.IsConnectedToRemoteServer)
          IsDead = true;
      }
      else if (_health <= midhealth)
      {
        if (SpriteBounds != _smallSprite)
        {
          // Loading or syncing health moves to the small sprite without dropping; only a real hit
          // pays out.
          if (justDamaged)
          {
            PlayBrokeParticleEffect();
            DepositBroke(1);
          }
          // Shifting Y by the height change keeps the sprite's bottom on the ground.
          Y += SpriteBounds.Height - _smallSprite.Height;
          DisplayY = Y;
          SpriteBounds = _smallSprite;
        }
      }
      else
      {
        if (SpriteBounds != _fullSprite)
        {
          // Restoring the full sprite above half health lifts Y by the same rule, keeping the base
          // in place.
          Y += SpriteBounds.Height - _fullSprite.Height;
          DisplayY = Y;
          SpriteBounds = _fullSprite;
        }
      }

      // Size and corners are rebuilt from the current sprite after every change so collision
      // matches the image.
      Height = SpriteBounds.Height;
      Width = SpriteBounds.Width;
      findCorners();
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
