/*
 * Defines sap, a stackable forage fuel worth 10, which also runs a timed check while it is
 * floating. About once a second it scans the items near its current chunk for a TreeTap whose
 * bounds contain the sap's centre, and it clears Floating when none does. MaterialRubber in
 * RefinedMaterials.cs runs the same check with the same fields.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.Placeables.RiggedPlaceables;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.Materials
{
    class MaterialSap : Material
    {
        public MaterialSap() : base("sap")
        {
            this.Name = "Sap";
            this.Stackable = true;
            this.Description = "A sticky ooze that came out of a tree. It smells flammable and It feels slightly warm to the touch.";
            this.NewInventoryItemType = InventoryItemType.SAP;
            this.FuelValue = 10;
            this.AutoOrganizeString = "forager";
        }

        /// <summary>
        /// Milliseconds gathered since the last tap check. It is reset to 0 each time the check
        /// runs, whatever the result.
        /// </summary>
        public int _curCheckForTapTime = 0;
        /// <summary>
        /// Check interval in milliseconds. The check fires on the first frame where the total goes
        /// past it, for example the 63rd 16 ms frame at 1008 ms.
        /// </summary>
        public int _maxCheckForTapTime = 1000;
        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            // The timer only advances while the sap is floating. Once Floating is cleared below,
            // nothing in this class sets it back, so the checks stop.
            if (this.Floating)
            {
                this._curCheckForTapTime += gameTime.ElapsedGameTime.Milliseconds;
                if (this._curCheckForTapTime > this._maxCheckForTapTime)
                {
                    _curCheckForTapTime = 0;
                    bool foundTap = false;
                    foreach (InventoryItem item in this._curChunk.NearbyItems)
                    {
                        if (item is TreeTap)
                        {
                            // Strict comparisons mean a centre lying exactly on a tap's edge
                            // counts as outside. For example, a tap at X 100 with width 20 accepts
                            // centres strictly between 100 and 120.
                            if(CurGlobalCenter.X > item.X 
                            && CurGlobalCenter.X < item.X + item.Width
                            && CurGlobalCenter.Y > item.Y
                            && CurGlobalCenter.Y < item.Y + item.Height)
                            {
                                foundTap = true;
                                break;
                            }
                        }
                    }
                    // If no tap contains the centre, Floating is turned off; one containing tap is
                    // enough to keep the sap floating until the next check.
                    if (!foundTap)
                    {
                        this.Floating = false;
                    }
                }
            }
        }
    }
}
