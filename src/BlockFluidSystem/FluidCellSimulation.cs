/*
 * Advances a cell-based fluid by one step on the inherited index grid. Each cell holds a fluid
 * list index, -1 for empty, or a value below -1 for a solid tile. Update visits each block present
 * at the start of the step and pushes mass toward y+1, then x-1, then x+1, then y-1. It reads
 * neighbours' committed Mass but writes only NewMass. Flow into an empty cell appends a new block.
 * Fluid.Resolve then commits every NewMass.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using System;
using System.Collections.Generic;

namespace SignsOfLife.BlockFluidSystem
{
    class FluidCellSimulation : IndexGrid
    {
        #region << Private Fields >>

        /// <summary>
        ///     The max mass
        /// </summary>
        private const float MaxMass = 1.0f;

        /// <summary>
        ///     The max compress
        /// </summary>
        private const float MaxCompress = 0;

        /// <summary>
        ///     The min mass
        /// </summary>
        private const float MinMass = 0.001f;

        /// <summary>
        ///     The min flow
        /// </summary>
        private const float MinFlow = 0.005f;

        /// <summary>
        ///     The max speed
        /// </summary>
        private const float MaxSpeed = 1.0f;

        private List<int> freeIndex = new List<int>();

        #endregion

        #region << Constructors >>

        public FluidCellSimulation(Fluid fluid, Map map) : base(fluid, map) 
        {

        }
        #endregion

        /// <summary>
        /// Returns a value in [-1, 1) multiplied by 2 raised to a random integer from -126 to 127.
        /// </summary>
        static float NextFloat(Random random)
        {
            double mantissa = (random.NextDouble() * 2.0) - 1.0;
            double exponent = Math.Pow(2.0, random.Next(-126, 128));
            return (float)(mantissa * exponent);
        }

        /// <summary>
        /// With MaxMass 1 and MaxCompress 0, this returns 1 for any total below 2 and half the
        /// total otherwise. For example, 0.9 gives 1 and 3 gives 1.5.
        /// </summary>
        float get_stable_state_b(float total_mass)                              

        {                                                                       

            if (total_mass <= MaxMass) return MaxMass;                                         

            else if (total_mass < 2 * MaxMass + MaxCompress)                                      

            {                                                                   

              return (MaxMass * MaxMass + total_mass * MaxCompress) / (MaxMass + MaxCompress);                                 

            }                                                                   

            else return (total_mass + MaxCompress) / 2;                                 

        } 
        /// <summary>
        /// Clamps into [min, max], so a negative computed flow becomes 0 and mass only ever leaves
        /// this cell.
        /// </summary>
        private float constrain(float value, float min, float max)
        {
            if (value <= min)
            {
                return min;
            }
            if (value >= max)
            {
                return max;
            }
            return value;
        }

        public void Update(GameTime gameTime)
        {
            // Blocks appended during this pass sit past startCount and are not visited until the
            // next Update. newCount is the index the next appended block will get.
            int startCount = this.fluid.Count;
            int newCount = this.fluid.Count;
            for (int i = 0; i < startCount; i++)
            {            
                
                int fluidX = this.fluid[i].Position.X;
                int fluidY= this.fluid[i].Position.Y;
                // mass1 is the mass still left to give away this step. fluid[i].Mass stays the
                // start-of-step value used to size each flow.
                float mass1 = this.fluid[i].Mass = this.fluid[i].Mass;
                int topCellIndex;
                if (fluidY < this.m_grid.GetLength(1) - 1)
                {
                    topCellIndex = this.m_grid[fluidX, fluidY + 1];
                }
                else
                {
                    // -100 marks a cell outside the grid, so the neighbour tests below skip it as
                    // they skip a solid cell.
                    topCellIndex = -100;
                }


                float flow = 0;

                if (mass1 <= 0)
                {
                    continue;
                }

                // Stable blocks are skipped entirely; ResolveMass clears Stable while StableCount
                // is at most 360.
                if (this.fluid[i].Stable)
                {             
                    continue;
                }

                if (topCellIndex == -1)
                {
               
                    // Example with Mass 0.8 and an empty cell above: the stable value 1 is halved
                    // to 0.5 because it exceeds MinFlow. Clamping to at most 0.8 leaves 0.5, which
                    // moves into a new block.
                    flow = this.get_stable_state_b(this.fluid[i].Mass);
                    if (flow > MinFlow)
                    {
                        flow *= 0.5f;
                    }
                    flow = this.constrain(flow, 0, Math.Min(MaxMass, mass1));

                    this.fluid[i].NewMass -= flow;
                    mass1 -= flow;
                    // The new index is recorded at once, so later blocks in this pass treat the
                    // cell as fluid and add to its NewMass instead of appending a second block.
                    this.fluid.Add(fluidX, fluidY + 1, flow);
                    this.m_grid[fluidX, fluidY + 1] = newCount;
                    newCount++;
                }
                else if (topCellIndex > -1)
                {
                    // Example: Mass 0.6 under a block of 0.3 gives 1 - 0.3 = 0.7, halved to 0.35.
                    // Because 0.6 + 0.3 is below MaxMass, the whole 0.6 moves up instead.
                    flow = this.get_stable_state_b(this.fluid[i].Mass + this.fluid[topCellIndex].Mass) - this.fluid[topCellIndex].Mass;
                    if (flow > MinFlow)
                    {
                        flow *= 0.5f;
                    }
                    flow = this.constrain(flow, 0, Math.Min(MaxMass, mass1));

                    if (mass1 + this.fluid[topCellIndex].Mass < MaxMass)
                    {
                        flow = mass1;
                    }

                    this.fluid[i].NewMass -= flow;
                    mass1 -= flow;
                    this.fluid[topCellIndex].NewMass += flow;
                }

                if (mass1 <= 0)
                {
                    continue;
                }

                //// at this point either top is a solid cell or fluid cell

                //// left flow
                int leftCellIndex;
                if (fluidX > 0)
                {
                    leftCellIndex = this.m_grid[fluidX - 1, fluidY];
                }
                else
                {
                    leftCellIndex = -100;
                }

                if (leftCellIndex >= -1)
                {
                    if (leftCellIndex == -1)
                    {
                        // comparing to empty space
                        flow = this.fluid[i].Mass / 2;
                    }
                    else
                    {
                        // Half the difference, halved again above MinFlow, so a block of 0.8
                        // beside an empty cell sends 0.2 sideways. A neighbour with more mass
                        // gives a negative flow, which the clamp turns into 0.
                        flow = (this.fluid[i].Mass - this.fluid[leftCellIndex].Mass) / 2;
                    }

                    if (flow > MinFlow)
                    {
                        flow *= 0.5f;
                    }
                    flow = this.constrain(flow, 0, mass1);

                    if (flow > 0)
                    {
                        this.fluid[i].NewMass -= flow;
                        mass1 -= flow;
                        if (leftCellIndex == -1)
                        {
                            this.fluid.Add(fluidX - 1, fluidY, flow);
                           this.m_grid[fluidX - 1, fluidY] = newCount;
                            newCount++;
                        }
                        else
                        {
                            // the neighbour is a fluid
                            this.fluid[leftCellIndex].NewMass += flow;
                        }
                    }
                }

                if (mass1 <= 0)
                {
                    continue;
                }

                // right flow
                int rightCellIndex;
                if (fluidX < this.m_grid.GetLength(0) - 1)
                {
                    rightCellIndex = this.m_grid[fluidX + 1, fluidY];
                }
                else
                {
                    rightCellIndex = -100;
                }

                if (rightCellIndex >= -1)
                {

                    if (rightCellIndex == -1)
                    {
                        // comparing to empty space
                        flow = this.fluid[i].Mass / 2;
                    }
                    else
                    {
                        // Same rule as the left side, but capped by what the left flow left in
                        // mass1, so left is served first.
                        flow = (this.fluid[i].Mass - this.fluid[rightCellIndex].Mass) / 2;
                    }
                    if (flow > MinFlow)
                    {
                        flow *= 0.5f;
                    }
                    flow = this.constrain(flow, 0, mass1);

                    if (flow > 0)
                    {
                        this.fluid[i].NewMass -= flow;
                        mass1 -= flow;
                        if (rightCellIndex == -1)
                        {
                            this.fluid.Add(fluidX + 1, fluidY, flow);
                           this.m_grid[fluidX + 1, fluidY] = newCount;
                            newCount++;
                        }
                        else
                        {
                            // the neighbour is a fluid
                            this.fluid[rightCellIndex].NewMass += flow;
                        }
                    }
                }

                if (mass1 <= 0)
                {
                    continue;
                }

                // bottom flow
                int bottomCellIndex;
                if (fluidY > 0)
                {
                    bottomCellIndex = this.m_grid[fluidX, fluidY - 1];
                }
                else
                {
                    bottomCellIndex = -100;
                }

                if (bottomCellIndex >= -1)
                {

                    if (bottomCellIndex == -1)
                    {
                        // Flow toward y-1 is only the excess over the stable value, which is at
                        // least 1. Mass 0.8 gives -0.2, clamped to 0, while Mass 2.4 gives 2.4 -
                        // 1.2 = 1.2, halved to 0.6.
                        flow = this.fluid[i].Mass - this.get_stable_state_b(mass1);
                    }
                    else
                    {
                        flow = this.fluid[i].Mass - this.get_stable_state_b(mass1 + this.fluid[bottomCellIndex].Mass);
                    }
                 
                    if (flow > MinFlow)
                    {
                        flow *= 0.5f;
                    }
                    flow = this.constrain(flow, 0, Math.Min(MaxMass, mass1));

                    if (flow > 0)
                    {
                        this.fluid[i].NewMass -= flow;
                        mass1 -= flow;
                        if (bottomCellIndex == -1)
                        {
                            this.fluid.Add(fluidX, fluidY - 1, flow);
                           this.m_grid[fluidX, fluidY - 1] = newCount;
                            newCount++;
                        }
                        else
                        {
                            // the neighbour is a fluid
                            this.fluid[bottomCellIndex].NewMass += flow;
                        }
                    }
                }

             }
            // Commits NewMass for every block, including those appended this pass. Zero-mass
            // blocks stay in the list and grid; IndexGrid.Refresh is what removes them.
            this.fluid.Resolve(this.m_grid);
        }

        private void ResetFluidBlock(int x, int y, float mass, int index)
        {
            // Frees the block's old cell and points the new cell at the same index. The
            // replacement block has forceResetBlock false, so its Mass starts at 0 and the given
            // mass waits in NewMass.
            this.m_grid[this.fluid[index].Position.X, this.fluid[index].Position.Y] = -1;
            this.m_grid[x, y] = index;
            this.fluid[index] = new FluidBlock(new Point(x, y), mass, false);
        }
    }
}
