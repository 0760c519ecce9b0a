/*
 * Inventory item that switches between a small and a large sprite. Both texture bounds are looked
 * up once in the constructor. SetLarge or SetSmall copies one of them into SpriteBounds, then
 * AdjustBounds rescales Width and Height by Scale. Placing the item in the world, or dropping it
 * into a container other than a ChessBoardContainer, resets it to scale 1 with the small sprite.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.GamePieces
{
  class GamePiece : InventoryItem
  {
    Rectangle _largeSpriteBounds;
    Rectangle _smallSpriteBounds;
    public bool IsLarge = false;

    public GamePiece(string itemName, string largeItemSpriteName, string smallItemSpriteName) : 
      base(0, 0, ContentHandler.GetItemTextureBounds(smallItemSpriteName))
    {
      Name = itemName;
      _largeSpriteBounds = ContentHandler.GetItemTextureBounds(largeItemSpriteName);
      _smallSpriteBounds = ContentHandler.GetItemTextureBounds(smallItemSpriteName);
    }

    public override void PlacedInWorld(Map map)
    {
      base.PlacedInWorld(map);

      Scale = 1f;
      SetSmall();
    }

    public override void DroppedInBag()
    {
      base.DroppedInBag();

      // Inside a chess board container, the current size and scale are kept as they are.
      if (getContainer() is ChessBoardContainer)
      {
        
      }
      else
      {
        Scale = 1f;
        SetSmall();  
      }
    }

    public void SetLarge()
    {
      IsLarge = true;
      SpriteBounds = _largeSpriteBounds;
      AdjustBounds();
    }

    public void SetSmall()
    {
      IsLarge = false;
      SpriteBounds = _smallSpriteBounds;
      AdjustBounds();
    }

    public void AdjustBounds()
    {
      // The cast truncates toward zero, so a 15-pixel sprite at Scale 1.5 gives 22.
      Width = (int)(SpriteBounds.Width * Scale);
      Height = (int)(SpriteBounds.Height * Scale);

      findCorners();

      // While any GamePiece is grabbed, the grab point is centred on the unscaled sprite; a 32x48
      // sprite gives 16,24.
      if (GameInput.GetGrabbedItem() is GamePiece)
      {
        GameInput._originLocalGrabPosition.X = (SpriteBounds.Width / 2);
        GameInput._originLocalGrabPosition.Y = (SpriteBounds.Height/ 2);
      }
    }
  }
}
