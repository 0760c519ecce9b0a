/*
 * Tracks fire damage on one map tile and draws it as four overlaid burn sprites. Burn sets a
 * burning flag and stores the speed, power and density values. Update consumes the flag, so Burn
 * has to be called again before each Update to keep damage rising. Without it, damage decays until
 * the tile is marked dead. Update also casts a dynamic light whose radius follows the damage. Draw
 * fades in each sprite stage over one unit of damage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife
{
  class BurningTile
  {
    private static string _texturePath = @"SpriteSheets/EffectsSpriteSheet";
    private static string _textureMapPath = @"SpriteSheets/EffectsSpriteSheetMap";
    private static string _burn1Name = @"tileburn_stage1";
    private static string _burn2Name = @"tileburn_stage2";
    private static string _burn3Name = @"tileburn_stage3";
    private static string _burn4Name = @"tileburn_stage4";

    // The tile coords of this burning tile
    private IntPoint _tile;

    // The actual amount of damage that has been done to this tile. Reduced again once the tile stops burning.
    private float _damage;
    private bool _burning;
    private bool _isDead;
    private float _curSpeedMultiplier;
    private int _curDensity;
    private float _curPower;

    // The sprite details for rendering burn effect
    private Texture2D _texture;
    private Rectangle _burn1Bounds, _burn2Bounds, _burn3Bounds, _burn4Bounds;

    public bool _broke;
    public float _damagedPercent;

    /// <summary>
    /// Stores the tile coordinates and starting density, then loads the shared effects texture and
    /// looks up each burn stage's rectangle by name in the sheet map.
    /// </summary>
    public BurningTile(int tileX, int tileY, int tileDensity)
    {
      _tile = new IntPoint(tileX, tileY);
      _curDensity = tileDensity;

      _texture = ContentHandler.GetTexture(_texturePath);
      _burn1Bounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _burn1Name);
      _burn2Bounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _burn2Name);
      _burn3Bounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _burn3Name);
      _burn4Bounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _burn4Name);
    }

    // Handles _tile
    public int TileX
    {
      get
      {
        return _tile.X;
      }
      set
      {
        _tile.X = value;
      }
    }

    // Handles _tile
    public int TileY
    {
      get
      {
        return _tile.Y;
      }
      set
      {
        _tile.Y = value;
      }
    }

    // Handles _damage
    public float Damage
    {
      get
      {
        return _damage;
      }
      set
      {
        _damage = value;
      }
    }

    public bool IsDead
    {
      get
      {
        return _isDead;
      }
      set
      {
        _isDead = value;
      }
    }

    #region Burn update and draw funcs

    // Set the currently burning boolean
    public void Burn(float speedMultiplier, float power, int density)
    {
      // The flag lasts for one Update only. The stored speed, density and power persist after
      // burning stops and still set powerFactor and maxDamage.
      _burning = true;
      _curSpeedMultiplier = speedMultiplier;
      _curDensity = density;
      _curPower = power;
    }

    public void Update(GameTime gameTime, Map map)
    {
      _damagedPercent = 0;
      // Centres the light on the tile middle, assuming 32 px tiles. The radius argument grows with
      // damage and is zero for an undamaged tile.
      map.NaiveLightRadiusDynamic(new Vector2(TileX * 32 + 16, TileY * 32 + 16), _damage * 1.5f);

      // Float division, so power 20 at density 4 gives 5. Anything above 10 is capped.
      float powerFactor = _curPower / _curDensity;
      if (powerFactor > 10)
      {
        powerFactor = 10f;
      }

      float maxDamage = 4;
      // Integer division: density 10 gives 2, and with power 1 the cap becomes 1 / 2 * 4 = 2. A
      // density below 4 gives 0, so a non-negative power leaves the cap at 4.
      if (_curDensity / 4 > _curPower)
      {
        maxDamage = (_curPower / (_curDensity / 4) * 4);
      }

      if (_burning)
      {
        float increase = (gameTime.ElapsedGameTime.Milliseconds / 1000f) * _curSpeedMultiplier * powerFactor;
        // Cap the increase rate (otherwise it insta-burns everything when there's too much power)
        float maximum = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 32f;
        if (increase > maximum)
        {
          increase = maximum;
        }
        Damage += increase;
      }
      else
      {
        if (_damage > 0)
        {
          // Decays at 8 per second, so a full damage of 4 clears in half a second. IsDead is set
          // only when positive damage reaches zero.
          _damage -= (gameTime.ElapsedGameTime.Milliseconds / 1000f) * 8;
          if (_damage <= 0)
          {
            _damage = 0.0f;
            _isDead = true;
          }
        }
      }
      // Clamps in both branches, so a lower power or higher density shrinks existing damage on the
      // next Update.
      if (Damage > maxDamage)
      {
        Damage = maxDamage;
      }

      // Equals 1 when damage has reached its cap.
      _damagedPercent = Damage / maxDamage;
      _burning = false;
    }

    public void Draw(SpriteBatch spriteBatch)
    {
      Vector2 drawTile = new Vector2(TileX * 32 + 16, TileY * 32 + 16);

      // Opens its own additive, camera-transformed batch. It must be called outside any other
      // Begin/End pair on the same SpriteBatch.
      spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, SpaceGame.GetCamera().get_transformation());
      // Stage n gets Damage minus (n minus 1), clamped to 0..1. Damage 2.5 gives 1, 1, 0.5 and 0.
      float burn1Value = Damage;
      float burn2Value = Damage - 1;
      float burn3Value = Damage - 2;
      float burn4Value = Damage - 3;

      if (burn1Value < 0)
      {
        burn1Value = 0;
      }
      if (burn2Value < 0)
      {
        burn2Value = 0;
      }
      if (burn3Value < 0)
      {
        burn3Value = 0;
      }
      if (burn4Value < 0)
      {
        burn4Value = 0;
      }

      if (burn1Value > 1)
      {
        burn1Value = 1;
      }
      if (burn2Value > 1)
      {
        burn2Value = 1;
      }
      if (burn3Value > 1)
      {
        burn3Value = 1;
      }
      if (burn4Value > 1)
      {
        burn4Value = 1;
      }

      Color burnColor = Color.White;
      // A full stage is drawn at alpha 128, about half opacity. A stage value of 0.5 gives alpha
      // 64.
      byte alpha = 128;
      burnColor.A = (byte)(burn1Value * alpha);
      // Subtracts half of each stage's rectangle so every sprite is centred on the tile middle.
      spriteBatch.Draw(_texture, new Vector2(drawTile.X - (_burn1Bounds.Width / 2), drawTile.Y - (_burn1Bounds.Height / 2)), _burn1Bounds, burnColor);

      burnColor.A = (byte)(burn2Value * alpha);
      spriteBatch.Draw(_texture, new Vector2(drawTile.X - (_burn2Bounds.Width / 2), drawTile.Y - (_burn2Bounds.Height / 2)), _burn2Bounds, burnColor);

      burnColor.A = (byte)(burn3Value * alpha);
      spriteBatch.Draw(_texture, new Vector2(drawTile.X - (_burn3Bounds.Width / 2), drawTile.Y - (_burn3Bounds.Height / 2)), _burn3Bounds, burnColor);

      burnColor.A = (byte)(burn4Value * alpha);
      spriteBatch.Draw(_texture, new Vector2(drawTile.X - (_burn4Bounds.Width / 2), drawTile.Y - (_burn4Bounds.Height / 2)), _burn4Bounds, burnColor);

      spriteBatch.End();
    }

    #endregion
  }
}
