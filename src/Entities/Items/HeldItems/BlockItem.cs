/*
 * A stackable held item that places one kind of tile. When the primary attack starts, and on every
 * update while it is held, the local player's cursor tile is queued as a QueuedBlockPlace. The
 * tile must be within 192 units, inside the map's rows, air and unoccupied, and not already
 * queued, and the queue must be shorter than the stack. Update advances every queued placement; a
 * finished one is dropped and uses a piece only if the tile now holds this block's tile id. XML
 * and network data store only the tile id, which is resolved through the tile config.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items.HeldItems
{
    /// <summary>
    /// A stack of one kind of block (its TileData). Held, the primary attack queues the block at
    /// the free tile under the cursor within reach; the block builds up there and one piece of
    /// the stack is used.
    /// </summary>
    class BlockItem : HeldItem
    {
        /// <summary>
        /// Reach from the player's centre to the cursor: 6 * 32 = 192 world units.
        /// </summary>
        const float PLACE_RANGE = 6 * 32;

        /// <summary>
        /// Null until a tile is set. Without it nothing is queued, and no TileID is saved.
        /// </summary>
        TileData _tileData;
        /// <summary>
        /// Placements in progress. DrawEffect draws them, and they are cleared on unequip or when
        /// the stack runs out.
        /// </summary>
        List<QueuedBlockPlace> _queuedBlockPlaces = new List<QueuedBlockPlace>();

        public BlockItem()
        {
            NewInventoryItemType = InventoryItemType.BLOCK_ITEM;
            Stackable = true;
            Category = "Block";
            LoadAnimations();
        }

        public BlockItem(TileData tileData) : this()
        {
            SetTileData(tileData);
        }

        public TileData TileData
        {
            get { return _tileData; }
        }

        public void SetTileDataByID(int tileID)
        {
            SetTileData(Config.GetTileConfigData(tileID));
        }

        void SetTileData(TileData tileData)
        {
            _tileData = tileData;
            if (tileData == null)
            {
                return;
            }
            Name = tileData.Name;
            // A tile without its own category keeps the current one.
            Category = tileData.Category ?? Category;
            Description = "A block of " + tileData.Name + ".";
            if (tileData.ItemTextureName != null)
            {
                SetSpriteBounds(ContentHandler.GetItemTextureBounds(tileData.ItemTextureName));
            }
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStart(playerEntity);
            QueuePlaceAtCursor(playerEntity);
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);
            // Runs every held frame, so dragging the cursor queues one tile after another; the
            // duplicate check stops the same tile from being queued twice.
            QueuePlaceAtCursor(playerEntity);
        }

        void QueuePlaceAtCursor(PlayerEntity playerEntity)
        {
            if (_tileData == null || playerEntity != SpaceGame._playerEntity || playerEntity._map == null)
            {
                return;
            }
            Map map = playerEntity._map;
            Vector2 mouseGlobal = GetMouseGlobalPosition(map);
            if (!GeomUtils.isWithin(playerEntity.CurGlobalCenter.X, playerEntity.CurGlobalCenter.Y, mouseGlobal.X, mouseGlobal.Y, PLACE_RANGE))
            {
                return;
            }
            IntPoint tileLoc = Map.GetTileLocAtPoint(mouseGlobal);
            // Rows outside the map are rejected. The tile itself is read with GetTileSafe and must
            // be air with nothing occupying it.
            if (tileLoc.Y < 0 || tileLoc.Y >= map.GetNumRows() || !map.GetTileSafe(tileLoc.X, tileLoc.Y).IsAir() || map.IsTileOccupied(tileLoc.X, tileLoc.Y))
            {
                return;
            }
            // Counts entries while it checks for duplicates, so when the loop ends the count is
            // the queue length.
            int queuedCount = 0;
            foreach (QueuedBlockPlace queued in _queuedBlockPlaces)
            {
                if (queued.TileX == tileLoc.X && queued.TileY == tileLoc.Y)
                {
                    return;
                }
                queuedCount++;
            }
            // Queued placements may not outnumber the pieces. With Amount 3 and 3 already queued,
            // a fourth tile is refused, so every queued placement can be paid for.
            if (queuedCount >= Amount)
            {
                return;
            }
            // Records the map, the player, this item, the tile, the tile id and the player's
            // facing at queue time.
            _queuedBlockPlaces.Add(new QueuedBlockPlace(map, playerEntity, this, tileLoc.X, tileLoc.Y, _tileData.ID, playerEntity.IsFlipped, 0));
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);
            // Runs backwards so that RemoveAt doesn't skip the next entry.
            for (int i = _queuedBlockPlaces.Count - 1; i >= 0; i--)
            {
                QueuedBlockPlace queued = _queuedBlockPlaces[i];
                queued.Update(gameTime);
                if (!queued.IsDead)
                {
                    continue;
                }
                _queuedBlockPlaces.RemoveAt(i);
                // A piece is spent only when the tile now holds this block's id; a placement that
                // ended without it costs nothing.
                if (map.GetTileSafe(queued.TileX, queued.TileY).TileID == queued.TileID)
                {
                    UsePiece(playerEntity);
                }
            }
        }

        void UsePiece(PlayerEntity playerEntity)
        {
            // Example: Amount 1 drops to 0, so the rest of the queue is cleared and the stack is
            // removed from the inventory.
            Amount -= 1;
            if (Amount <= 0)
            {
                _queuedBlockPlaces.Clear();
                playerEntity.GetInventory().RemoveItem(this, true, -1, false);
            }
        }

        public override void Unequipped()
        {
            base.Unequipped();
            // Pending placements are dropped when the item is put away, and they use no pieces.
            _queuedBlockPlaces.Clear();
        }

        public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawEffect(spriteBatch, playerEntity);
            // Drawn with the camera transform so the queued previews sit at their world positions.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, SpaceGame.GetCamera().get_transformation());
            foreach (QueuedBlockPlace queued in _queuedBlockPlaces)
            {
                queued.Draw(spriteBatch);
            }
            spriteBatch.End();
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            if (_tileData != null)
            {
                xmlWriter.WriteStartAttribute("TileID");
                xmlWriter.WriteString(_tileData.ID.ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteEndAttribute();
            }
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("TileID") != null)
            {
                // Looked up in the tile config. The name, category, description and sprite follow
                // from that entry.
                SetTileDataByID(int.Parse(itemXMLData.Attribute("TileID").Value, CultureInfo.InvariantCulture));
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            // -1 marks no tile. NetworkDeserialize skips ids below 0 and leaves the tile unset.
            outmsg.Write(_tileData != null ? _tileData.ID : -1);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            int tileID = inmsg.ReadInt32();
            if (tileID >= 0)
            {
                SetTileDataByID(tileID);
            }
        }
    }
}
