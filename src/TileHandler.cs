using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Tiles;
using SignsOfLife.XML;

namespace SignsOfLife
{
    /// <summary>
    /// Makes tiles from their IDs in the tile data, and handles what happens to tiles when they are
    /// hit, dug, broken or changed.
    /// </summary>
    static class TileHandler
    {
        public static Dictionary<string, int> _tileSpriteName2ID = new Dictionary<string, int>();

        /// <summary>
        /// The reserved IDs 993 to 999 are the built-in dummy tiles; unknown IDs give air.
        /// </summary>
        public static Tile GetNewTileByID(int tileID)
        {
            switch (tileID)
            {
                case 999:
                    return new Tile(TileData.DummyTileData);
                case 998:
                    return new Tile(TileData.DummyPlatformTileData);
                case 997:
                    return new Tile(TileData.DummyPlatformSlopeLeftToRightTileData);
                case 996:
                    Tile slopeTile = new Tile(TileData.DummyPlatformSlopeRightToLeftTileData);
                    slopeTile.Flipped = true;
                    return slopeTile;
                case 995:
                    return new Tile(TileData.DummyTileDataNoFringe);
                case 994:
                    return new Tile(TileData.DummyTileDataBlockLight);
                case 993:
                    return new Tile(TileData.DummyTileDataLadder);
            }
            if (tileID < 0)
            {
                return SpaceGame.DummyTile;
            }
            TileData tileData = Config.GetTileConfigData(tileID);
            if (tileData == null)
            {
                return SpaceGame.DummyTile;
            }
            return new Tile(tileData);
        }

        /// <summary>
        /// Debris of the tile's material where it was hit.
        /// </summary>
        public static void PlaySprayTileParticle(Tile tile, Vector2 position)
        {
            if (tile.IsAir())
            {
                return;
            }
            ParticleHandler.TriggerManagedOnce(GetSprayParticlePath(tile), position, ParticleDepth.OVER_LIGHTING, 0f);
        }

        public static void PlayExplodeTileParticle(Map map, int tileX, int tileY)
        {
            if (tileY < 0 || tileY >= map.GetNumRows())
            {
                return;
            }
            Tile tile = map.GetTileSafe(tileX, tileY);
            if (tile.IsAir())
            {
                return;
            }
            Vector2 tileCenter = new Vector2(tileX * Tile.WIDTH + Tile.WIDTH / 2, tileY * Tile.TILE_HEIGHT + Tile.TILE_HEIGHT_HALF);
            ParticleHandler.TriggerManagedOnce(GetSprayParticlePath(tile), tileCenter, ParticleDepth.OVER_LIGHTING, 0f);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/generic_break", tileCenter, ParticleDepth.OVER_LIGHTING, 0f);
        }

        private static string GetSprayParticlePath(Tile tile)
        {
            TileData tileData = tile.TileData;
            string name = tileData == null || tileData.Name == null ? "" : tileData.Name.ToUpper();
            if (name.Contains("ASTEROID"))
            {
                return "ParticleEffects/asteroid_spray";
            }
            if (name.Contains("MARBLE"))
            {
                return "ParticleEffects/marble_spray";
            }
            if (name.Contains("ANT"))
            {
                return "ParticleEffects/ant_hive_spray";
            }
            if (name.Contains("DIRT") || name.Contains("MUD") || name.Contains("CLAY") || name.Contains("HUMUS") || name.Contains("LOAM") || name.Contains("GRASS") || name.Contains("SAND"))
            {
                return "ParticleEffects/dirt_spray";
            }
            return "ParticleEffects/stone_spray";
        }

        /// <summary>
        /// One dig at a tile: a dig weaker than the tile's density only sprays; otherwise the tile
        /// loses health by the times the power goes into the density and breaks at zero.
        /// </summary>
        public static void DamageTile(PlayerEntity damager, Map map, int digPower, int tileX, int tileY)
        {
            if (tileY < 0 || tileY >= map.GetNumRows() || map.IsTileOccupied(tileX, tileY))
            {
                return;
            }
            Tile tile = map.GetTileSafe(tileX, tileY);
            if (tile.IsAir())
            {
                return;
            }
            Vector2 tileCenter = new Vector2(tileX * Tile.WIDTH + Tile.WIDTH / 2, tileY * Tile.TILE_HEIGHT + Tile.TILE_HEIGHT_HALF);
            PlaySprayTileParticle(tile, tileCenter);

            int density = tile.GetDensity();
            if (density < 1)
            {
                density = 1;
            }
            if (digPower < density)
            {
                return;
            }
            int damage = digPower / density;
            if (tile.Health <= damage)
            {
                map.BreakAndDropTileAt(tileX, tileY);
            }
            else
            {
                tile.Health = (byte)(tile.Health - damage);
                map.SetTile(tileX, tileY, tile, true);
            }
        }

        /// <summary>
        /// Puts down a block whose build finished, if its spot is still free.
        /// </summary>
        public static void PlaceQueuedBlock(QueuedBlockPlace queuedBlockPlace)
        {
            Map map = queuedBlockPlace.Map;
            if (queuedBlockPlace.TileY < 0 || queuedBlockPlace.TileY >= map.GetNumRows())
            {
                return;
            }
            if (!map.GetTileSafe(queuedBlockPlace.TileX, queuedBlockPlace.TileY).IsAir() || map.IsTileOccupied(queuedBlockPlace.TileX, queuedBlockPlace.TileY))
            {
                return;
            }
            map.SetTileByID(queuedBlockPlace.TileX, queuedBlockPlace.TileY, queuedBlockPlace.TileID, queuedBlockPlace.Flipped, queuedBlockPlace.RotByte, true);
        }

        /// <summary>
        /// Host side of a foreground change: bushes rooted on a removed block come loose.
        /// </summary>
        public static void ServerChangedBlock(Map map, int tileX, int tileY, Tile oldTile, Tile newTile)
        {
            if (!oldTile.IsAir() && newTile.IsAir())
            {
                map.ReleaseBushOnTile(tileX, tileY);
            }
        }

        /// <summary>
        /// Local side of a foreground change: a removed block shows its debris.
        /// </summary>
        public static void ClientChangedBlock(Map map, int tileX, int tileY, Tile oldTile, Tile newTile)
        {
            if (!oldTile.IsAir() && newTile.IsAir() && oldTile.TileID < 993)
            {
                Vector2 tileCenter = new Vector2(tileX * Tile.WIDTH + Tile.WIDTH / 2, tileY * Tile.TILE_HEIGHT + Tile.TILE_HEIGHT_HALF);
                PlaySprayTileParticle(oldTile, tileCenter);
            }
        }
    }
}
