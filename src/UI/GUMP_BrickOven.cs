/*
 * Sets up the brick oven's baking panel and draws its live state on top of the base refining gump.
 * The constructor lays out five item slots, registers each slot and the minimize button for
 * tooltips, and loads the sprite regions and buttons from one compiled sheet. Only one of the two
 * buttons sharing a spot is updated and drawn at a time: light while no fuel burns, put-out while
 * it does. Update turns progress into the alpha of a glow overlay, and Draw adds a fuel gauge and
 * that overlay after the base drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Tools;
using SignsOfLife.XML;
using SignsOfLife.Utils;

namespace SignsOfLife.UI
{
  class GUMP_BrickOven : GUMP_Refining
  {
    /// <summary>
    /// Sprite-sheet region of the glow overlay drawn over the oven while it works.
    /// </summary>
    Rectangle _overlay0Bounds;

    public GUMP_BrickOven() : base("Sprites/Gumps/gump_refinement_bake")
    {
      _primaryMaterialSC = new SubContainer(new Rectangle(47, 53, 82, 45));

      _additiveSC = new SubContainer(new Rectangle(196, 53, 82, 45));

      // Fuel slot accepts only items that pass the FUEL restriction.
      _fuelSC = new SubContainer(new Rectangle(230, 140, 50, 50));
      _fuelSC.CurRestrictionType = SubContainer.RestrictionType.FUEL;

      _resultSC = new SubContainer(new Rectangle(127, 259, 69, 32));

      // Firestarter slot holds a single item, and only of the FIRESTARTER type.
      _firestarterSC = new SubContainer(new Rectangle(230, 218, 50, 50));
      _firestarterSC.SingleItem = true;
      _firestarterSC.CurRestrictionType = SubContainer.RestrictionType.ITEMTYPES;
      _firestarterSC.ValidItemTypes = new List<InventoryItemType> { InventoryItemType.FIRESTARTER };
      _firestarterSC.Label = "FirestarterSC";

      // Every slot must be in this list to hold items; it is separate from the tooltip list below.
      _itemSubContainers.Add(_primaryMaterialSC);
      _itemSubContainers.Add(_firestarterSC);
      _itemSubContainers.Add(_additiveSC);
      _itemSubContainers.Add(_fuelSC);
      _itemSubContainers.Add(_resultSC);

      // Add tooltip regions
      _tooltipRegions.Add(new TooltipRegion(_primaryMaterialSC.Bounds, TooltipRegionType.INPUT_ITEMS));
      _tooltipRegions.Add(new TooltipRegion(_additiveSC.Bounds, TooltipRegionType.INPUT_ADDITIVE));
      _tooltipRegions.Add(new TooltipRegion(_fuelSC.Bounds, TooltipRegionType.INPUT_FUEL));
      _tooltipRegions.Add(new TooltipRegion(_resultSC.Bounds, TooltipRegionType.OUTPUT_ITEMS));
      _tooltipRegions.Add(new TooltipRegion(_firestarterSC.Bounds, TooltipRegionType.INPUT_FIRESTARTER));

      _hasAdditiveSlot = true;

      // The sheet and its map must be loaded before any rectangle or button lookup below uses
      // them.
      _spritesTexture = ContentHandler.GetTexture(brickOvenSpriteSheetPath);
      _overlay0Bounds = ContentHandler.GetCompiledRectangle(brickOvenSpriteSheetMapPath, "working_overlay_0");
      _fuelIndicatorTopBounds = ContentHandler.GetCompiledRectangle(brickOvenSpriteSheetMapPath, "fuelIndicatorTop");
      _fuelIndicatorMiddleBounds = ContentHandler.GetCompiledRectangle(brickOvenSpriteSheetMapPath, "fuelIndicatorMiddle");
      // Narrows the middle piece to one pixel row, one below the top of its named region, so Draw
      // can stretch it vertically to any gauge height.
      _fuelIndicatorMiddleBounds.Y += 1;
      _fuelIndicatorMiddleBounds.Height = 1;

      // Light and put-out buttons share position (130, 170); _burningFuel picks which one is live,
      // so they never overlap on screen.
      _refineButton = new GraphicalButton(new Vector2(130, 170), brickOvenSpriteSheetPath, brickOvenSpriteSheetMapPath, "light_up_inactive", "light_down_inactive", "light_up", "light_down");
      _refineButton.Pressed += RefineButtonPressed;

      _dowseButton = new GraphicalButton(new Vector2(130, 170), brickOvenSpriteSheetPath, brickOvenSpriteSheetMapPath, "putOut_up", "putOut_down", "putOut_up", "putOut_down");
      _dowseButton.Pressed += DowseButtonPressed;

      _minimizeButton = new GraphicalButton(new Vector2(278, 24), brickOvenSpriteSheetPath, brickOvenSpriteSheetMapPath, "button_min_simple_red", "button_min_simple_red_press", "button_min_simple_red_hover", "button_min_simple_red", "button_min_simple_red_press", "button_min_simple_red_hover");
      _minimizeButton.Pressed += MinimizeButtonPressed;
      _tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

      // Bottom-left of the fuel gauge, the same point (65, 182) that Draw anchors the gauge to.
      _indicatorStartPosition = new Vector2(65, 182);
    }

    protected override void UpdateGUMPButtons(GameTime gameTime)
    {
      // Buttons only take input while this gump is in the HUD's temporary element list.
      if (SpaceGame._hud._tempUIElements.Contains(this))
      {
        if (!_burningFuel) { _refineButton.UpdateNew(gameTime, this.X, this.Y); }
        else { _dowseButton.UpdateNew(gameTime, this.X, this.Y); }
      }
    }

    protected override void DrawGUMPButtons(SpriteBatch spriteBatch)
    {
      if (!_burningFuel)
      {
        _refineButton.Draw(spriteBatch, this.X, this.Y, 1.0f);
        
      }
      else
      {
        _dowseButton.Draw(spriteBatch, this.X, this.Y, 1.0f);
      }
    }

    float _overlayAlpha;
    bool _overlayBounce;
    float _overlayActiveMinAlpha = 0.75f;

    public override void Update(GameTime gameTime, Hud hud)
    {
      base.Update(gameTime, hud);

      // Overlay opacity follows progress directly, so the glow brightens as baking advances.
      _overlayAlpha = _progressPercent;

      // When fuel is lit but progress is still zero, forces full opacity so the oven visibly glows
      // from the first frame.
      if (_progressPercent == 0 && _burningFuel)
      {
        _overlayAlpha = 1;
      }
    }

    public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
    {
      base.Draw(spriteBatch, item, selected);

      spriteBatch.Begin();

      if (_fuelRemaining > 0)
      {
        // Gauge height scales to at most 46 pixels; e.g. 3 of 12 fuel left gives (int)(46 * 0.25)
        // = 11 pixels.
        int fuelIndicatorHeight = (int)(46 * (_fuelRemaining / _curFuelMax));

        // Stretches the one-pixel middle row by the gauge height, keeping the gauge bottom fixed
        // at y 182 so it shrinks downward as fuel drains.
        spriteBatch.Draw(_spritesTexture, new Vector2(this.X + 65, this.Y + (182 - fuelIndicatorHeight)), _fuelIndicatorMiddleBounds, Color.White, 0, Vector2.Zero, new Vector2(1, fuelIndicatorHeight), SpriteEffects.None, 0);
        // The top cap sits directly above the stretched column and moves down with it.
        spriteBatch.Draw(_spritesTexture, new Vector2(this.X + 65, this.Y + (182 - fuelIndicatorHeight) - _fuelIndicatorTopBounds.Height), _fuelIndicatorTopBounds, Color.White);
      }

      // No overlay is drawn at zero alpha, i.e. with no progress and no fuel burning.
      if (_overlayAlpha > 0)
      {
        spriteBatch.Draw(_spritesTexture, new Vector2(this.X + 34, this.Y), _overlay0Bounds, Color.White * _overlayAlpha);
      }

      spriteBatch.End();
    }
    static string brickOvenSpriteSheetPath = "SpriteSheets/Gumps/gump_refinement_bakeCompiled";
    static string brickOvenSpriteSheetMapPath = "SpriteSheets/Gumps/gump_refinement_bakeDict";
  }
}
