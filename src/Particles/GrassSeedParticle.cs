/*
 * Turns a collision particle into a seed that puts a grass covering on a suitable tile it sticks
 * into, running the planting logic only when not connected to a remote server.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Utils;


namespace SignsOfLife.Particles
{
    internal class GrassSeedParticle : CollisionParticle
    {
        /// <summary>
        /// The particleName and lifeTime arguments are not passed on, so every seed uses the
        /// "smoke_test" sprite with a lifetime of 12000.
        /// </summary>
        public GrassSeedParticle(PlayerEntity playerEntity, Vector2 globalPosition, Vector2 velocity, string particleName, int lifeTime) : base(playerEntity, globalPosition, velocity, "smoke_test", 12000)
        {
        }

        public override void HitTile(Map map, int tileX, int tileY)
        {
            // The base runs first, so the seed is already frozen, or dead if _dieOnHit is set,
            // before the tile is checked, and _hitTileX keeps the unwrapped column.
            base.HitTile(map, tileX, tileY);
            if (!NetworkUtils.IsConnectedToRemoteServer)
            {
                // The column wraps around the map width through LoopInt, while rows outside the
                // map are ignored.
                tileX = MathUtils.LoopInt(map.GetNumCols(), tileX);
                if (tileY >= 0 && tileY < map.GetNumRows())
                {
                    Tile tile = map.GetTileUnsafe(tileX, tileY);
                    if (!tile.IsAir())
                    {
                        // Only tiles with these three IDs and no covering take grass, and the seed
                        // then dies, so each seed plants at most one tile.
                        if (tile.TileID == 2 || tile.TileID == 1110 || tile.TileID == 50)
                        {
                            if (tile.CoveringType == CoveringType.NULL)
                            {
                                tile.CoveringType = CoveringType.GRASS;
                                map.SetTile(tileX, tileY, tile, true);
                                IsDead = true;
                            }
                        }
                    }
                }
            }
        }
    }
}
