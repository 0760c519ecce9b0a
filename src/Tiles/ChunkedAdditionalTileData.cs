/*
 * Keeps one random covering variation and one random fringe variation for each tile of a 64 by 64
 * block, rolled the first time a tile asks and reused until cleared or the instance is reset.
 * GetPooledData takes the first pooled instance whose InUse is false, or creates and pools a new
 * one, then marks it in use, stores the chunk position and resets every entry. Tile coordinates go
 * through MathUtils.LoopInt with the chunk size before they index the arrays, which are laid out
 * [y, x].
 */
using System.Collections.Generic;
using SignsOfLife.Utils;

namespace SignsOfLife.Tiles
{
    /// <summary>
    /// Per-tile look choices of one active chunk (covering and fringe variations), picked at
    /// random the first time a tile asks and kept until cleared. Instances are pooled and handed
    /// to chunks as they become active.
    /// </summary>
    class ChunkedAdditionalTileData
    {
        private const int CHUNK_TILES = 64;
        /// <summary>
        /// Marks a tile with no pick yet; a real pick is below numVariations, so with up to 255
        /// variations it can never equal this marker.
        /// </summary>
        private const byte UNSET = byte.MaxValue;

        /// <summary>
        /// Shared by every chunk and locked during the search, so two threads cannot claim the same
        /// free instance.
        /// </summary>
        private static List<ChunkedAdditionalTileData> _pool = new List<ChunkedAdditionalTileData>();

        private byte[,] _coveringVariations = new byte[CHUNK_TILES, CHUNK_TILES];
        private byte[,] _fringeVariations = new byte[CHUNK_TILES, CHUNK_TILES];

        public bool InUse;
        public int ChunkX;
        public int ChunkY;

        /// <summary>
        /// Only the search and the InUse claim are under the lock; the position and the reset
        /// happen afterwards on an instance that is already marked in use.
        /// </summary>
        public static ChunkedAdditionalTileData GetPooledData(int chunkX, int chunkY)
        {
            ChunkedAdditionalTileData data = null;
            lock (_pool)
            {
                foreach (ChunkedAdditionalTileData pooledData in _pool)
                {
                    if (!pooledData.InUse)
                    {
                        data = pooledData;
                        break;
                    }
                }
                // No free instance, so the pool grows by one.
                if (data == null)
                {
                    data = new ChunkedAdditionalTileData();
                    _pool.Add(data);
                }
                data.InUse = true;
            }
            data.ChunkX = chunkX;
            data.ChunkY = chunkY;
            data.Reset();
            return data;
        }

        /// <summary>
        /// Every entry goes back to UNSET, so the first request for any tile after reuse rolls a
        /// fresh pick.
        /// </summary>
        private void Reset()
        {
            for (int y = 0; y < CHUNK_TILES; y++)
            {
                for (int x = 0; x < CHUNK_TILES; x++)
                {
                    _coveringVariations[y, x] = UNSET;
                    _fringeVariations[y, x] = UNSET;
                }
            }
        }

        public byte GetCoveringVariationIndex(int tileX, int tileY, int numVariations)
        {
            return GetVariation(_coveringVariations, tileX, tileY, numVariations);
        }

        /// <summary>
        /// The next Get for this tile rolls a new covering variation.
        /// </summary>
        public void ClearCoveringVariationIndex(int tileX, int tileY)
        {
            _coveringVariations[MathUtils.LoopInt(CHUNK_TILES, tileY), MathUtils.LoopInt(CHUNK_TILES, tileX)] = UNSET;
        }

        public byte GetFringeVariationIndex(int tileX, int tileY, int numVariations)
        {
            return GetVariation(_fringeVariations, tileX, tileY, numVariations);
        }

        public void ClearFringeVariationIndex(int tileX, int tileY)
        {
            _fringeVariations[MathUtils.LoopInt(CHUNK_TILES, tileY), MathUtils.LoopInt(CHUNK_TILES, tileX)] = UNSET;
        }

        /// <summary>
        /// With fewer than two variations the answer is 0 and storage is left alone, so a pick kept
        /// for a richer covering survives.
        /// </summary>
        private static byte GetVariation(byte[,] variations, int tileX, int tileY, int numVariations)
        {
            if (numVariations <= 1)
            {
                return 0;
            }
            int localX = MathUtils.LoopInt(CHUNK_TILES, tileX);
            int localY = MathUtils.LoopInt(CHUNK_TILES, tileY);
            // A stored pick from a covering with more variations is re-rolled.
            if (variations[localY, localX] == UNSET || variations[localY, localX] >= numVariations)
            {
                variations[localY, localX] = (byte)MathUtils.random.Next(numVariations);
            }
            return variations[localY, localX];
        }
    }
}
