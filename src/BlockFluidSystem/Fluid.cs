using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using System.Collections.Generic;

namespace SignsOfLife.BlockFluidSystem
{
    /// <summary>
    /// A list of fluid cells whose positions in the list are the numbers IndexGrid stores in its
    /// grid cells.
    /// </summary>
    public class Fluid : List<FluidBlock>
    {
        #region << Constructors >>

        /// <summary>
        ///     Initializes a new instance of the <see cref = "Fluid" /> class.
        /// </summary>
        /// <param name = "Name">The name.</param>
        public Fluid(string Name)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref = "Fluid" /> class.
        /// </summary>
        /// <param name = "source">The source.</param>
        public Fluid(IEnumerable<FluidBlock> source)
            : base(source)
        {
        }

        #endregion

        /// <summary>
        ///     Adds the specified X.
        /// </summary>
        /// <param name = "x">The x.</param>
        /// <param name = "y">The y.</param>
        public void Add(int x, int y, float mass)
        {
            // New cells made this way start with both Mass and NewMass set, so they are visible
            // before the next Resolve.
            Add(new FluidBlock(new Point(x, y), mass, true));
        }

        /// <summary>
        ///     Adds the specified x.
        /// </summary>
        /// <param name = "x">The x.</param>
        /// <param name = "y">The y.</param>
        public void Add(int x, int y, float mass, bool forceResetBlock)
        {
            Add(new FluidBlock(new Point(x, y), mass, forceResetBlock));
        }

        /// <summary>
        ///     This resolves the mass.
        /// </summary>
        internal void Resolve(int[,] grid)
        {
            // Applies every cell's NewMass as a batch after the flow pass; the grid parameter is
            // not used.
            for (int currentIndex = 0; currentIndex < Count; currentIndex++)
            {
                this[currentIndex].ResolveMass();
            }
        }
    }
}
