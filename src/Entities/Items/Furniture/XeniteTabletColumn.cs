/*
 * A column furniture piece where a tablet can be seated. On the host, it scans its chunk's nearby
 * items every 500 ms for a XENOID_TABLET whose center lies in a slot region. It snaps the closest
 * one into the slot and raises the glow flag, or clears the flag if none is found. Each Update
 * fades _lightAlpha toward the flag, and DrawInWorld draws the overlay sprite at that alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Furniture
{
    class XeniteTabletColumn : FurnitureItem
    {
        private int _curCheckForTabletTime;
        /// <summary>
        /// The scan interval in ms. The comparison is strict, so with 16 ms frames the scan runs on
        /// the 32nd frame, at 512 ms.
        /// </summary>
        private int _maxCheckForTabletTime = 500;
        /// <summary>
        /// The glow target: true drives _lightAlpha up to 1, and false drives it down to 0.
        /// </summary>
        private bool _light;
        private float _lightAlpha;

        private Rectangle _additiveOverlayBounds;

        public XeniteTabletColumn()
            : base("xenite_tablet_column")
        {
            Name = "A strange column";
            Description = "A strange column of unknown purpose.";

            HasCustomItemCollisions = true;
            // A single collision strip, 100 wide and 10 tall, offset 3 across and 62 (64-2) down.
            _itemCollisionRects.Add(new Rectangle(3, 64-2, 100, 10));

            NewInventoryItemType = InventoryItemType.XENITE_TABLET_COLUMN;
            this.SuckableType = SuckableType.NONE;

            _additiveOverlayBounds = ContentHandler.GetItemTextureBounds("xenite_tablet_column_additiveOverlay");
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            if (NetworkUtils.IsHost)
            {
                _curCheckForTabletTime += gameTime.ElapsedGameTime.Milliseconds;
                if (_curCheckForTabletTime > _maxCheckForTabletTime)
                {
                    _curCheckForTabletTime = 0;
                    // The slot region is 32 by 42, starting 37 right and 21 down of the column. A
                    // tablet counts only if its center falls inside it.
                    var bounds = new Rectangle((int)X + 36 + 1, (int)Y + 21, 32, 42);

                    if (CurChunk != null)
                    {
                        InventoryItem finalItem = null;
                        float minDistance = float.MaxValue;
                        foreach (var item in CurChunk.NearbyItems)
                        {
                            if (item.NewInventoryItemType == InventoryItemType.XENOID_TABLET && GeomUtils.IsWithinBounds(item.CurGlobalCenter.X, item.CurGlobalCenter.Y, bounds))
                            {
                                // This measures the distance to where the tablet's center would be
                                // with its corner at the slot origin (X + 36, Y + 21). The
                                // best-seated tablet wins.
                                var curDistance = GeomUtils.distance(new Vector2(X + 36 + item.Width / 2, Y + 21 + item.Height / 2), item.CurGlobalCenter);
                                if (finalItem == null || curDistance < minDistance)
                                {
                                    finalItem = item;
                                    minDistance = curDistance;
                                }
                            }
                        }

                        if (finalItem != null)
                        {
                            _light = true;
                            // Only X is snapped; Y is left unchanged. DisplayPos is copied from
                            // Pos so the tablet is drawn at the new spot at once.
                            finalItem.X = X + 36;
                            finalItem.DisplayPos = finalItem.Pos;
                        }
                        else
                        {
                            _light = false;
                        }
                    }
                }
            }

            // The fade runs at one unit per second, clamped to 0..1; for example, a 16 ms frame
            // moves it by 0.016.
            if (_light)
            {
                _lightAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);
                if (_lightAlpha > 1)
                    _lightAlpha = 1;
            }
            else
            {
                _lightAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);
                if (_lightAlpha < 0)
                    _lightAlpha = 0;
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);

            if (_lightAlpha > 0)
            {
                var loopOffsetX = _map.DetermineEntityLoopOffsetX(this);

                spriteBatch.Draw(_texture, new Vector2(loopOffsetX + DisplayPos.X + 25 + 1, DisplayPos.Y + 10 + 1), _additiveOverlayBounds,
                    Color.White * _lightAlpha, _rotation, Vector2.Zero, 1, SpriteEffects.None, 0);
            }
        }
    }
}
