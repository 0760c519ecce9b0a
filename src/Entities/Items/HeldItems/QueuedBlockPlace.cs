/*
 * Holds one pending block placement that builds up over two seconds before the tile is really set.
 * Update drives it. It sets IsDead when no chunk covers the tile or when a nearby mob or any
 * player overlaps the 32-pixel tile. Otherwise it advances _buildPercent, and once that reaches 1
 * it passes itself to TileHandler.PlaceQueuedBlock and sets IsDead. Draw and DrawGlow read
 * _buildPercent to reveal the hologram from the bottom up.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SignsOfLife.Maps;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities;
using SignsOfLife.Utils;
using SignsOfLife.Effects.AnimatedSpriteFX;

namespace SignsOfLife.Entities.Items.HeldItems
{
    class QueuedBlockPlace
    {
        public Map Map;
        public PlayerEntity PlacingPlayer;
        public BlockItem BlockItem;
        public int TileX;
        public int TileY;
        /// <summary>
        /// TileID, Flipped and RotByte are not read in this class; they go along when the object is
        /// passed to TileHandler.PlaceQueuedBlock.
        /// </summary>
        public int TileID;
        public bool Flipped;
        public byte RotByte;

        /// <summary>
        /// Set both on cancellation and on completion, so true alone does not tell which one
        /// happened.
        /// </summary>
        public bool IsDead = false;

        private float _buildPercent = 0f;
        private SpriteFX_TileHologram _tileHoloEffect = new SpriteFX_TileHologram();
        private SpriteFX_TileHologramGlow _tileHoloGlowEffect = new SpriteFX_TileHologramGlow();

        public QueuedBlockPlace(Map map, PlayerEntity placingPlayer, BlockItem blockItem, int tileX, int tileY, int tileID, bool flipped, byte rotByte)
        {
            Map = map;
            PlacingPlayer = placingPlayer;
            BlockItem = blockItem;
            TileX = tileX;
            TileY = tileY;
            TileID = tileID;
            Flipped = flipped;
            RotByte = rotByte;
        }

        public void Update(GameTime gameTime)
        {
            // Tiles are 32 pixels square, so tile (3, 5) is centered at (112, 176) and covers x 96
            // to 127, y 160 to 191.
            Vector2 tileCenter = new Vector2(TileX * 32 + 16, TileY * 32 + 16);
            Rectangle tileRect = new Rectangle(TileX * 32, TileY * 32, 32, 32);

            Chunk nearChunk = Map.GetChunkAtPoint(tileCenter);
            if (nearChunk == null)
            {
                IsDead = true;
                return;
            }

            // Only the chunk's NearbyMobs are tested, with each box built from the entity's
            // truncated X and Y as its top-left corner.
            foreach (LivingEntity nearEntity in nearChunk.NearbyMobs)
            {
                Rectangle entRect = new Rectangle((int)nearEntity.X, (int)nearEntity.Y, nearEntity.Width, nearEntity.Height);

                Rectangle intersectRect = Rectangle.Intersect(tileRect, entRect);
                // Any overlap abandons the placement at once instead of finishing the block on top
                // of the entity.
                if (intersectRect.Width > 0 || intersectRect.Height > 0)
                {
                    //CANCEL THE BLOCK PLACING.
                    IsDead = true;
                    return;
                }
            }

            foreach (PlayerEntity player in Map.Players)
            {
                Rectangle entRect = new Rectangle((int)player.X, (int)player.Y, player.Width, player.Height);

                Rectangle intersectRect = Rectangle.Intersect(tileRect, entRect);
                if (intersectRect.Width > 0 || intersectRect.Height > 0)
                {
                    IsDead = true;
                    return;
                }
            }

            // Half the elapsed seconds per tick gives a two-second build, so after one second the
            // value is 0.5.
            _buildPercent += (float)gameTime.ElapsedGameTime.TotalSeconds / 2.0f;

            if (_buildPercent >= 1.0f)
            {
                TileHandler.PlaceQueuedBlock(this);
                IsDead = true;
            }

            _tileHoloEffect.Update(gameTime);
            _tileHoloGlowEffect.Update(gameTime);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Vector2 tileCenter = new Vector2(TileX * 32 + 16, TileY * 32 + 16);
            Texture2D placeholderTileTexture = Map.GetTileTexture();
            Rectangle spriteBounds = BlockItem.TileData.SpriteBounds[0];

            // The revealed height grows from the bottom: at 0.5, 16 pixels show, starting 16
            // pixels below the tile's top edge.
            int drawPixelAmount = (int)(_buildPercent * 32);
            Rectangle drawRect = new Rectangle(TileX * 32, (TileY * 32) + 32 - drawPixelAmount, 32, drawPixelAmount);

            Rectangle tileRect = SpaceGame.GetCamera().GetScreenIntersection(drawRect);
            if (tileRect.Width > 0 && tileRect.Height > 0)
            {
                Rectangle oldScissorRect = spriteBatch.GraphicsDevice.ScissorRectangle;
                // The scissor clips the full-size sprite and hologram to the revealed strip, and
                // restoring the old rectangle keeps later draws unclipped.
                spriteBatch.GraphicsDevice.ScissorRectangle = tileRect;

                spriteBatch.Draw(placeholderTileTexture, tileCenter, spriteBounds, Color.White, 0, new Vector2(spriteBounds.Width / 2, spriteBounds.Height / 2), new Vector2(1, 1), SpriteEffects.None, 0);
             
                _tileHoloEffect.Draw(spriteBatch, tileCenter, 1.0f, Color.Cyan);

                spriteBatch.GraphicsDevice.ScissorRectangle = oldScissorRect;
            }

            // Drawn outside the scissor, so the whole tile outline shows from the first tick of
            // the build.
            _tileHoloEffect.DrawOutline(spriteBatch, tileCenter, 1.0f, Color.Cyan);
        }

        /// <summary>
        /// Uses the same bottom-up clip as Draw, but draws only the hologram effect, with no tile
        /// sprite and no outline.
        /// </summary>
        public void DrawGlow(SpriteBatch spriteBatch)
        {
            Vector2 tileCenter = new Vector2(TileX * 32 + 16, TileY * 32 + 16);
            Texture2D placeholderTileTexture = Map.GetTileTexture();
            Rectangle spriteBounds = BlockItem.TileData.SpriteBounds[0];

            int drawPixelAmount = (int)(_buildPercent * 32);
            Rectangle drawRect = new Rectangle(TileX * 32, (TileY * 32) + 32 - drawPixelAmount, 32, drawPixelAmount);

            Rectangle tileRect = SpaceGame.GetCamera().GetScreenIntersection(drawRect);
            if (tileRect.Width > 0 && tileRect.Height > 0)
            {
                Rectangle oldScissorRect = spriteBatch.GraphicsDevice.ScissorRectangle;
                spriteBatch.GraphicsDevice.ScissorRectangle = tileRect;

                _tileHoloEffect.Draw(spriteBatch, tileCenter, 1.0f, Color.Cyan);

                spriteBatch.GraphicsDevice.ScissorRectangle = oldScissorRect;
            }
        }
    }
}
