/*
 * Maps every map cell to an int code shared with the fluid simulation: a fluid list index, -1 for
 * an empty cell, or -1 minus a non-zero tile ID for a solid cell. The constructor sizes the grid
 * from the map's columns and rows and fills it once. Refresh rewrites the fluid entries after
 * zero-mass blocks are removed.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using System.Collections.Generic;
using System.Linq;

namespace SignsOfLife.BlockFluidSystem
{
    class IndexGrid
    {
        #region << Constructors >>

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int[,] m_grid;
        public Fluid fluid;

        /// <summary>
        /// Total number of cells (Width times Height), not the number of fluid blocks.
        /// </summary>
        public int Count { get { return this.m_grid.Length; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="IndexGrid"/> class.
        /// </summary>
        /// <param name="fluidTiles">The fluid blocks.</param>
        /// <param name="map">The map.</param>
        public IndexGrid(Fluid fluidTiles, Map map) {

            this.Width = map.GetNumCols();
            this.Height = map.GetNumRows();
            this.fluid = fluidTiles;
            this.Initialize(this.fluid, map);

        }

        #endregion

        public void Refresh()
        {
            // RemoveAll shifts later blocks down, so every survivor's cell is rewritten with its
            // new index. Without that loop, cells would point at wrong or out-of-range indices.
            var freeIndex = this.fluid.Where(x => x.Mass == 0).ToList();
            this.fluid.RemoveAll(x => x.Mass == 0);

            foreach (FluidBlock b in freeIndex)
            {
                this.m_grid[b.Position.X, b.Position.Y] = -1;
            }

            for (int index = 0; index < this.fluid.Count; index++)
            {
                this.m_grid[this.fluid[index].Position.X, this.fluid[index].Position.Y] = index;
            }
        }

        private void Initialize(Fluid fluidTiles, Map map)
        {
            this.m_grid = new int[Width, Height];

	        for (int x=0; x<Width; x++)
            {
		        for (int y=0; y<Height; y++) 
                {
                    var maptileId = map.GetTileID(x, y);
			        this.m_grid[x,y] = -1;

                    // Tile 0 keeps the cell at -1 (empty). Tile 3 gives -4, which the simulation's
                    // neighbour tests treat as blocked.
                    this.m_grid[x, y] -= maptileId;
		        }
	        }

            if (fluidTiles != null)
            {
                for (int index = 0; index < fluidTiles.Count; index++)
                {
                    this.m_grid[fluidTiles[index].Position.X, fluidTiles[index].Position.Y] = index;
                }

            }
        }

        public IEnumerable<int> GetNeighbourIndex(FluidBlock particle)
        {
            for (int xOff = -1; xOff < 2; xOff++)
            {
                for (int yOff = -1; yOff < 2; yOff++)
                {
                    int x = particle.Position.X + xOff;
                    int y = particle.Position.Y + yOff;

                    if (x > -1 && x < Width && y > -1 && y < Height)
                    {
                        // Yields up to nine codes, including the block's own cell, and skips
                        // positions outside the grid.
                        yield return this.m_grid[x, y];
                    }
                }
            }
        }

    }
}
