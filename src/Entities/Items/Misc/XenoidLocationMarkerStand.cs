/*
 * Configures a stand variant of the location marker. After the base constructor runs, it swaps in
 * the stand sprite and resizes to it. It then flags itself and its rune gump as a stand that
 * cannot be marked or picked up manually.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.Materials;

namespace SignsOfLife.Entities.Items.Misc
{
  class XenoidLocationMarkerStand : XenoidLocationMarker
  {
    public XenoidLocationMarkerStand():base()
    {
      Name = "Strange Thing";
      SuckableType = SuckableType.NONE;
      SpriteBounds = ContentHandler.GetItemTextureBounds("xenite_rune_stand_xenolithPort");
      NewInventoryItemType = InventoryItemType.XENOID_LOCATION_MARKER_STAND;
      Width = SpriteBounds.Width;
      Height = SpriteBounds.Height;

      // Recomputed because Width and Height were just replaced with the stand sprite's size.
      findCorners();

      _gumpRune.AllowMark = false;
      _gumpRune.IsStand = true;
      _isStand = true;
      AllowManualPickup = false;
      WorldCursorOverrideType = CursorType.USE;
      InventoryCursorOverrideType = CursorType.USE;
      SuckableType = SuckableType.NONE;
    }
  }
}
