/*
 * Provides the material grinder's panel: a large area for items to grind, a single-battery power
 * slot and a single-blade slot, plus a power button. The power button toggles the Grinding flag on
 * the linked MaterialGrinder item, and a client connected to a remote server also sends the press
 * to it, while ReceivedPressedButton applies a press that arrives from the network. Each Update
 * recomputes whether the button is active from the slot contents and the grinder's state. Dropped
 * items are routed to the first slot whose hit area holds the item's centre, and single-item slots
 * hand their previous item back to the player's inventory. ConsumeFuel draws one unit from the
 * fuel slot and starts a new burn.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems.Consumables.Potions;
using SignsOfLife.Entities.Items.RiggedItems;
using SignsOfLife.Entities.Items.Tools;
using SignsOfLife.Network;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using SignsOfLife.UI.Containers;
using SignsOfLife.Entities.Items.HeldItems;

namespace SignsOfLife.UI
{
  class GUMP_MaterialGrinder : PrefabGump
  {
    static string materialGrinderSpriteSheetPath = "SpriteSheets/Gumps/gump_material_grinderCompiled";
    static string materialGrinderSpriteSheetMapPath = "SpriteSheets/Gumps/gump_material_grinderDict";
    static Texture2D _uiTexture;

    protected GraphicalButton _powerButton;
    protected Texture2D _spritesTexture;

    public SubContainer _itemsToGrindSC;
    public SubContainer _fuelSC;
    public SubContainer _bladeSC;
    public bool _burningFuel;
    public float _fuelRemaining;
    public float _curFuelMax;

    protected SmeltingRecipe _curRecipe;

    protected float _curProgressTime;
    protected float _totalProgressTime;
    public float _progressPercent;
    protected bool _hasAdditiveSlot;

    protected List<SubContainer> _itemSubContainers = new List<SubContainer>();

    protected float _fuelDrainRatePerSecond = 0.25f;

    Color _textColor = new Color(255, 102, 0);

    protected Vector2 _indicatorStartPosition = new Vector2(47, 173);
    protected float _speedMod = 1.0f;
    /// <summary>
    /// Builds the layout: the whole gump sprite is the item area, and all three slots are added to
    /// _itemSubContainers, in the order drop routing tests them.
    /// </summary>
    public GUMP_MaterialGrinder(string gumpTexturePath) : base(0, 0, ContentHandler.GetTexture(gumpTexturePath))
    {
      _itemBounds = new Rectangle(0, 0, _spriteBounds.Width, _spriteBounds.Height);

      _minimizeButton = new GraphicalButton(new Vector2(244, 4), materialGrinderSpriteSheetPath, materialGrinderSpriteSheetMapPath, "button_min_simple",
        "button_min_simple_press", "button_min_simple_hover", "button_min_simple", "button_min_simple_press", "button_min_simple_hover");
      _minimizeButton.Pressed += MinimizeButtonPressed;
      _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

      _itemsToGrindSC = new SubContainer(new Rectangle(111, 80, 160, 194));

      _fuelSC = new SubContainer(new Rectangle(25, 211, 62, 62));
      _fuelSC.Label = "FUEL";
      // The fuel slot uses the POWER restriction and holds one item; PowerButtonPressed and
      // CanTurnOn only accept a NewBattery there.
      _fuelSC.CurRestrictionType = SubContainer.RestrictionType.POWER;
      _fuelSC.SingleItem = true;

      _bladeSC = new SubContainer(new Rectangle(25, 80, 62, 62));
      _bladeSC.CurRestrictionType = SubContainer.RestrictionType.ITEMTYPES;
      _bladeSC.ValidItemTypes = new List<InventoryItemType> { InventoryItemType.GRINDER_BLADE_STONE, InventoryItemType.GRINDER_BLADE_IRON, InventoryItemType.GRINDER_BLADE_STEEL };
      _bladeSC.SingleItem = true;
      _bladeSC.Label = "BLADE";

      _itemSubContainers.Add(_itemsToGrindSC);
      _itemSubContainers.Add(_fuelSC);
      _itemSubContainers.Add(_bladeSC);

      _powerButton = new GraphicalButton(new Vector2(120, 286), materialGrinderSpriteSheetPath, materialGrinderSpriteSheetMapPath, "button_power_inactive", "button_power_inactive_press",
        "button_power_inactive_hover", "button_power_active", "button_power_active_press", "button_power_active_hover");
      _powerButton.Pressed += PowerButtonPressed;
      this.CanBeSimple = false;
    }

    /// <summary>
    /// Pressing needs a battery and a blade in their slots; otherwise nothing happens. With both,
    /// it flips the current Grinding state, so the same button turns the grinder on and off.
    /// </summary>
    protected void PowerButtonPressed(object sender, EventArgs e)
    {
      bool valid = false;
      if (_fuelSC.Contents.Count > 0)
      {
        if (_fuelSC.Contents[0] is NewBattery)
        {
          if (_bladeSC.Contents.Count > 0)
          {
            if (_bladeSC.Contents[0] is GrinderBlade)
            {
              valid = true;
            }
          }
        }
      }

      if (valid)
      {
        bool grinding = false;
        if (GetPhysicalItem() is MaterialGrinder)
        {
          grinding = (((MaterialGrinder)GetPhysicalItem()).Grinding);
        }

        if (grinding)
        {
          TakeButtonActions(false);
          if (NetworkUtils.IsConnectedToRemoteServer)
          {
            SteamNetworkClient.SendPlayerPressedGUMPButton(SpaceGame._playerEntity, this, false);
          }
        }
        else
        {
          TakeButtonActions(true);
          if (NetworkUtils.IsConnectedToRemoteServer)
          {
            SteamNetworkClient.SendPlayerPressedGUMPButton(SpaceGame._playerEntity, this, true);
          }
        }
      }
    }

    /// <summary>
    /// Unlike the press handler, this also requires the grinder to be idle and to report at least
    /// one valid item; Update uses it for the button's active state.
    /// </summary>
    public bool CanTurnOn()
    {
      bool valid = false;
      if (_fuelSC.Contents.Count > 0)
      {
        if (_fuelSC.Contents[0] is NewBattery)
        {
          if (_bladeSC.Contents.Count > 0)
          {
            if (_bladeSC.Contents[0] is GrinderBlade)
            {
              valid = true;
            }
          }
        }
      }

      if (GetPhysicalItem() is MaterialGrinder mg)
      {
        if (mg.Grinding)
        {
          valid = false;
        }
      }

      if (((MaterialGrinder)GetPhysicalItem()).CountValidItems() <= 0)
      {
        valid = false;
      }

      return valid;
    }

    /// <summary>
    /// Picks a random spot where the item fits entirely inside the grind area; e.g. area x 111,
    /// width 160 and item width 32 gives x from 111 to 238, because Random.Next excludes its upper
    /// bound.
    /// </summary>
    public override IntPoint FindRandomPlaceablePosition(InventoryItem item)
    {
      int minX = _itemsToGrindSC.X;
      int maxX = _itemsToGrindSC.X + _itemsToGrindSC.Width - item.Width;
      int minY = _itemsToGrindSC.Y;
      int maxY = _itemsToGrindSC.Y + _itemsToGrindSC.Height - item.Height;

      // An item wider than the area is pinned to the left edge instead of getting an empty range.
      if (maxX <= minX)
      {
        minX = _itemsToGrindSC.X;
        maxX = minX;
      }

      // An item taller than the area is pinned so its bottom lines up with the area's bottom,
      // which puts its top above the area.
      if (maxY <= minY)
      {
        minY = _itemsToGrindSC.Y + _itemsToGrindSC.Height - item.Height;
        maxY = minY;
      }

      int x = MathUtils.random.Next(minX, maxX);
      int y = MathUtils.random.Next(minY, maxY);

      return new IntPoint(x, y);
    }

    public override void Update(GameTime gameTime, Hud hud)
    {
      base.Update(gameTime, hud);
      UpdateGUMPButtons(gameTime);

      _powerButton.Active = CanTurnOn();
    }

    public override void RemoveItem(InventoryItem item, bool transmitOverNetwork = true, int itemIndex = -1, bool removingMany = false)
    {
      base.RemoveItem(item, transmitOverNetwork, itemIndex, removingMany);

      // Runs backward so RemoveAt does not skip the next entry; every reference is taken out of
      // all three slots after the base removal.
      for (int i = _itemsToGrindSC.Contents.Count - 1; i >= 0; i--)
      {
        if (_itemsToGrindSC.Contents[i] == item)
        {
          _itemsToGrindSC.Contents.RemoveAt(i);
        }
      }
      for (int i = _fuelSC.Contents.Count - 1; i >= 0; i--)
      {
        if (_fuelSC.Contents[i] == item)
        {
          _fuelSC.Contents.RemoveAt(i);
        }
      }
      for (int i = _bladeSC.Contents.Count - 1; i >= 0; i--)
      {
        if (_bladeSC.Contents[i] == item)
        {
          _bladeSC.Contents.RemoveAt(i);
        }
      }
    }

    /// <summary>
    /// The base draws first; buttons then go in their own Begin/End batch so they are drawn over
    /// it.
    /// </summary>
    public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
    {
      base.Draw(spriteBatch, item, selected);
      spriteBatch.Begin();

      DrawGUMPButtons(spriteBatch);

      if (this._minimizeButton != null)
      {
        this._minimizeButton.Draw(spriteBatch, this.X, this.Y, 1f);
      }

      spriteBatch.End();
    }

    protected virtual void UpdateGUMPButtons(GameTime gameTime)
    {
      _powerButton.UpdateNew(gameTime, this.X, this.Y);
    }

    protected virtual void DrawGUMPButtons(SpriteBatch spriteBatch)
    {
      _powerButton.Draw(spriteBatch, this.X, this.Y, 1.0f);
    }

    protected void RefineButtonPressed(object sender, EventArgs e)
    {
      TakeButtonActions(true);
      if (NetworkUtils.IsConnectedToRemoteServer)
      {
        SteamNetworkClient.SendPlayerPressedGUMPButton(SpaceGame._playerEntity, this, true);
      }
    }
    /// <summary>
    /// Has no effect unless the physical item behind this gump is a MaterialGrinder.
    /// </summary>
    public virtual void TakeButtonActions(bool on)
    {
      if (GetPhysicalItem() is MaterialGrinder)
      {
        ((MaterialGrinder)GetPhysicalItem()).Grinding = on;
      }
    }

    /// <summary>
    /// Network entry point: applies the press locally without sending it again.
    /// </summary>
    public override void ReceivedPressedButton(bool on)
    {
      TakeButtonActions(on);
    }

    /// <summary>
    /// True once any fuel item has a positive FuelValue; an empty slot gives false.
    /// </summary>
    protected bool IsFuelValid()
    {
      foreach (var fuel in _fuelSC.Contents)
      {
        if (fuel.FuelValue > 0)
        {
          return true;
        }
      }
      return false;
    }

    protected void ConsumeFuel()
    {
      // A client connected to a remote server never consumes fuel itself.
      if (NetworkUtils.IsConnectedToRemoteServer) { return; }
      // Uses the last item with positive FuelValue and stops after one unit; when none has fuel,
      // no state changes.
      for (int i = _fuelSC.Contents.Count - 1; i >= 0; i--)
      {
        var fuel = _fuelSC.Contents[i];
        if (fuel.FuelValue <= 0) continue;

        // A stack loses one and peers get the new amount; a last single item is removed from the
        // slot, the gump and the item dictionary.
        if (fuel.Amount > 1)
        {
          fuel.Amount--;
          SteamNetworkServer.SendItemAmountToPeers(SpaceGame._playerEntity, fuel);
        }
        else
        {
          _fuelSC.RemoveItem(fuel);
          RemoveItem(fuel);
          InventoryItem.RemoveInventoryItemFromDictionaryRecursively(fuel);
        }
        // Reads FuelValue from the item just consumed, which is still held even after removal;
        // remaining and max start equal, so a fresh burn begins full.
        _fuelRemaining = fuel.FuelValue;
        _curFuelMax = _fuelRemaining;

        _burningFuel = true;
        return;
      }
    }

    public override void HandleItemAddedToSubContainer(InventoryItem item, int localX, int localY)
    {
      item.LocalX = localX;
      item.LocalY = localY;

      foreach (var subContainer in _itemSubContainers)
      {
        // Tests the item's centre against slot bounds moved left and up by half the item's size,
        // with the right and bottom edges unchanged; e.g. a 32x32 item over the blade slot (25,
        // 80, 62, 62) is tested against (9, 64, 78, 78).
        if (IsWithinBounds(item.LocalX + item.Width / 2, item.LocalY + item.Height / 2, new Rectangle(subContainer.Bounds.X - item.Width / 2, subContainer.Bounds.Y - item.Height / 2,
          subContainer.Bounds.Width + item.Width / 2, subContainer.Bounds.Height + item.Height / 2)))
        {
          if (subContainer.SingleItem)
          {
            if (subContainer.Contents.Count > 0)
            {
              // Copies the contents first because RemoveItem changes the list being read; each
              // evicted item goes to the player's inventory when a player exists.
              List<InventoryItem> removeList = new List<InventoryItem>();
              foreach (var conti in subContainer.Contents)
              {
                removeList.Add(conti);
              }
              foreach (var thing in removeList)
              {
                this.RemoveItem(thing);
                if (SpaceGame._playerEntity != null)
                {
                  SpaceGame._playerEntity.GetInventory().AddItemRandom(thing, false);
                }
              }
            }
            // Centres the new item in the single-item slot before the bounds move.
            item.LocalX = subContainer.Bounds.X + subContainer.Bounds.Width / 2 - item.Width / 2;
            item.LocalY = subContainer.Bounds.Y + subContainer.Bounds.Height / 2 - item.Height / 2;
          }
          MoveWithinBounds(item, subContainer.Bounds, subContainer);
          // First matching slot wins; an item over none of them keeps the given position.
          break;
        }
      }
    }

    /// <summary>
    /// The slot under the mouse, in gump-local coordinates, decides; a point outside all slots
    /// refuses the drop.
    /// </summary>
    public override bool CanDropAt(InventoryItem item, float mouseX, float mouseY)
    {
      float localMouseX = mouseX - this.X;
      float localMouseY = mouseY - this.Y;

      foreach (var subContainer in _itemSubContainers)
      {
        if (IsWithinBounds(localMouseX, localMouseY, subContainer.Bounds))
        {
          return subContainer.CanDropAt(item);
        }
      }

      return false;
    }

    public bool IsAtPoint(float localMouseX, float localMouseY)
    {
      // Compares against the gump's own X and Y, so arguments must be in that same space; points
      // exactly on an edge give false.
      if (localMouseX > this.X && localMouseY > this.Y && localMouseX < this.X + this.Width && localMouseY < this.Y + this.Height)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Picking an item up removes it from every slot, wherever it sat.
    /// </summary>
    public override void GrabbedItem(InventoryItem item)
    {
      foreach (var subContainer in _itemSubContainers)
      {
        subContainer.RemoveItem(item);
      }
    }

    private bool IsWithinBounds(float mouseX, float mouseY, Rectangle bounds)
    {
      // Strict comparisons: a point exactly on a border counts as outside.
      if (mouseX > bounds.X && mouseX < bounds.X + bounds.Width && mouseY > bounds.Y && mouseY < bounds.Y + bounds.Height)
      {
        return true;
      }
      return false;
    }
  }
}
