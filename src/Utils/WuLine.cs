/*
 * Turns a segment between two points in cell coordinates into a list of grid cells, with several
 * variants. FindLineSimple walks the cell boundaries along the unit direction vector. The other
 * variants step one cell at a time along the longer axis and take the minor-axis cell from the
 * floor of an interpolated coordinate. They differ in whether endpoint cells are included, whether
 * each cell is paired with its neighbor across the minor axis, and whether the list is reordered
 * to run from the caller's first point. The stepping variants share the ipart and round helpers
 * and use Swap to normalize direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SignsOfLife.Maps;

namespace SignsOfLife.Utils
{
    class WuLine
    {
        public static int ipart(double x)
        {
            // This floors rather than truncates, so ipart(-1.5) is -2, where a cast to int would
            // give -1.
            return (int)Math.Floor(x);
        }
        public static int round(double x)
        {
            // Halves round upward: round(2.5) is 3 and round(-2.5) is -2.
            return ipart(x + 0.5f);
        }
        public static double fpart(double x)
        {
            // For negative input the result is still positive: fpart(-1.25) is 0.75.
            return x - ipart(x);
        }
        public static double rfpart(double x)
        {
            return 1 - fpart(x);
        }

        static void Swap(ref double s0, ref double s1)
        {
            var temp = s0;
            s0 = s1;
            s1 = temp;
        }

        static IntPoint MakePoint(bool steep, int x, int y)
        {
            // Undoes the axis exchange made for steep lines, so callers can work in swapped x and
            // y and still emit map cells.
            return steep ? new IntPoint(y, x) : new IntPoint(x, y);
        }

        static float worldCoordToMapCoord(float val)
        {
            // Both conversions return their input, so coordinates are treated as cell units and
            // become cells through the int casts below.
            return val;
        }

        static float mapToWorld(float val)
        {
            return val;
        }

        public static List<IntPoint> FindLineSimple(Map map, float startX, float startY, float endX, float endY)
        {
            // Tracks, for each axis, how far along the unit direction the next cell boundary lies,
            // and steps on whichever axis reaches its boundary first. The start cell is not added;
            // each step adds the cell it enters. For example, (0.5, 0.5) to (2.5, 0.5) gives rx
            // 0.5 and an infinite ry, so two x steps add (1, 0) and (2, 0).
            var _plotArray = new List<IntPoint>();
            //Get the simple direction
            float xDir = endX - startX;
            float yDir = endY - startY;

            //convert magnitude to 1 - this is the defined length that needs to be covered per tile
            float length = (float)Math.Sqrt(xDir * xDir + yDir * yDir);
            // A zero-length segment has no direction and gives no cells.
            if (length == 0)
                return _plotArray;
            xDir /= length;
            yDir /= length;

            //Get the Amount to cover along the direction to account for smaller angles
            float xMax = 1f / Math.Abs(xDir);
            // For an axis with zero direction this becomes infinite, and so does that axis's first
            // boundary distance below, so the axis never steps.
            float yMax = 1f / Math.Abs(yDir);

            //Get the start and end
            int sx = (int)worldCoordToMapCoord(startX);
            int sy = (int)worldCoordToMapCoord(startY);
            int ex = (int)worldCoordToMapCoord(endX);
            int ey = (int)worldCoordToMapCoord(endY);

            int iX = Math.Sign(xDir);
            int iY = Math.Sign(yDir);

            // rx and ry start as the distance along the line to the first boundary crossed on each
            // axis: the cell's low edge when moving negatively, its high edge otherwise.
            float rx;
            if (xDir < 0)
                rx = (mapToWorld(sx) - startX) / xDir;
            else
                rx = (mapToWorld(sx + 1) - startX) / xDir;
            float ry;
            if (yDir < 0)
                ry = (mapToWorld(sy) - startY) / yDir; 
            else
                ry = (mapToWorld(sy + 1) - startY) / yDir;

            bool xDone = false;
            bool yDone = false;
            do
            {
                // Each iteration moves one cell on one axis, so a diagonal crossing becomes two
                // steps and consecutive cells share an edge.
                if (rx < ry)
                {
                    rx += xMax ;
                    sx += iX;
                }
                else
                {
                    ry += yMax;
                    sy += iY;
                }
                // An axis's done flag stays set once its cell reaches or passes the end cell, and
                // the loop stops only when both flags are set. An axis that does not move is done
                // at once, because its cell already equals the end cell.
                if (iX > 0)
                {
                    if (sx >= ex) xDone = true;
                }
                else if (sx <= ex) xDone = true;
                if (iY > 0)
                {
                    if (sy >= ey) yDone = true;
                }
                else if (sy <= ey) yDone = true;

                _plotArray.Add(new IntPoint(sx, sy));
            } while (!(xDone && yDone));
            return _plotArray;
        }
        
        public static List<IntPoint> NewFindLine(Map map, double x0, double y0, double x1, double y1)
        {
            // Emits one cell per step along the longer axis, from the rounded start column through
            // the end column. The row of each cell is the floor of the interpolated minor
            // coordinate. Points are swapped back as they are added, and the list is reversed when
            // the endpoints were exchanged, so it runs from (x0, y0).
            var _plotArray = new List<IntPoint>();

            bool steep = false;
            // A line is steep when its y extent is larger. In that case x and y are exchanged, so
            // the loop always steps along the longer axis and the gradient has a magnitude of at
            // most 1.
            if (Math.Abs(y1 - y0) > Math.Abs(x1 - x0))
            {
                steep = true;
            }
            if (steep)
            {
                Swap(ref x0, ref y0);
                Swap(ref x1, ref y1);
            }
            bool reverse = false;
            if (x0 > x1)
            {
                reverse = true;
                Swap(ref x0, ref x1);
                Swap(ref y0, ref y1);
            }

            double dx = x1 - x0;
            double dy = y1 - y0;
            double gradient = dy / dx;

            // The start column is rounded and y is moved along the line to that column, which
            // gives the start cell (round(x0), floor of that y).
            double xend = round(x0);
            double yend = y0 + gradient * (xend - x0);
            var _ax = xend; // must be int
            var _ay = ipart(yend);

            if (steep)
                _plotArray.Add(new IntPoint((int)(_ay), (int)(_ax)));
            else
                _plotArray.Add(new IntPoint((int)_ax, (int)_ay));

            // intery is the line's y at the first interior column. For example, (0, 0) to (5, 2)
            // has gradient 0.4, giving rows 0, 0, 1, 1 for columns 1 to 4 and the end cell (5, 2).
            double intery = yend + gradient;

            // handle second endpoint
            xend = round(x1);
            yend = y1 + gradient * (xend - x1);
            var _bx = xend;
            var _by = ipart(yend);

            // Covers every column between the start and end columns, so no cell before the end is
            // skipped. Example: from column 0 to column 5, interior columns 1 to 4 are added, then
            // column 5.
            for (var x = (int)_ax + 1; x <= (int)_bx - 1; x++)
            {
                if (steep)
                    _plotArray.Add(new IntPoint((ipart(intery)), x));
                else
                    _plotArray.Add(new IntPoint(x, (ipart(intery))));
                
                intery += gradient;
            }
            if (steep)
                _plotArray.Add(new IntPoint((int)(_by), (int)(_bx)));
            else
                _plotArray.Add(new IntPoint((int)_bx, (int)(_by)));

            // The endpoints were swapped to run in increasing x, and reversing restores the order
            // from the caller's first point.
            if (reverse)
                _plotArray.Reverse();
            return _plotArray;
        }
        
        public static List<IntPoint> FindLine(double x1, double y1, double x2, double y2)
        {
            // Returns only the interior cells strictly between the two rounded endpoint positions
            // on the longer axis, one per step, and never the endpoint cells themselves. x-major
            // and y-major lines are handled in separate branches, each iterating its own major
            // axis without exchanging coordinates. Here steep marks that the endpoints were
            // swapped into increasing order; the list is then reversed to run from (x1, y1).
            var _plotArray = new List<IntPoint>();

            bool steep = false;

            double xDif = x2 - x1;
            double yDif = y2 - y1;
            if (Math.Abs(xDif) > Math.Abs(yDif))
            {
                if (x2 < x1)
                {
                    steep = true;
                    Swap(ref x1, ref x2);
                    Swap(ref y1, ref y2);
                }

                // xDif and yDif were taken before any swap, but a swap negates both, so their
                // ratio is still the slope.
                double gradient = yDif / xDif;
                double xend = round(x1);
                double yend = y1 + gradient * (xend - x1);
                int xBegin = (int)xend;

                double intery = yend + gradient;

                xend = round(x2);
                yend = y2 + gradient * (xend - x2);
                int xEnd = (int)xend;


                // For (0, 0) to (4, 1), the columns are 1 to 3 with rows floor(0.25), floor(0.5)
                // and floor(0.75), all 0. Endpoints that round to the same or adjacent columns
                // give an empty list.
                for (var x = xBegin + 1; x <= xEnd - 1; x++)
                {
                    _plotArray.Add(new IntPoint(x, ipart(intery)));

                    intery += gradient;
                }
            }
            else
            {
                if (y2 < y1)
                {
                    steep = true;
                    Swap(ref x1, ref x2);
                    Swap(ref y1, ref y2);
                }

                // In this branch x is the minor axis, so the gradient is the change in x per unit
                // of y, and the loop steps through rows.
                double gradient = xDif / yDif;
                double yend = round(y1);
                double xend = x1 + gradient * (yend - y1);
                int yBegin = (int)yend;

                double interx = xend + gradient;

                yend = round(y2);
                xend = x2 + gradient * (yend - y2);
                int yEnd = (int)yend;


                for (var y = yBegin + 1; y <= yEnd - 1; y++)
                {
                    _plotArray.Add(new IntPoint(ipart(interx), y));

                    interx += gradient;
                }
            }

            if (steep)
            {
                _plotArray.Reverse();
            }

            return _plotArray;
        }

        public static List<IntPoint> FindLineAccurate(double x1, double y1, double x2, double y2)
        {
            // Works like FindLine but emits two cells per step, the interpolated cell and a
            // neighbor on the minor axis. It also emits the start pair, though never the end pair.
            // The neighbor's side comes from the signs of the differences taken before the swap.
            var _plotArray = new List<IntPoint>();

            bool steep = false;

            double xDif = x2 - x1;
            double yDif = y2 - y1;

            if (Math.Abs(xDif) > Math.Abs(yDif))
            {
                if (x2 < x1)
                {
                    steep = true;
                    Swap(ref x1, ref x2);
                    Swap(ref y1, ref y2);
                }

                double gradient = yDif / xDif;
                double xend = round(x1);
                double yend = y1 + gradient * (xend - x1);
                int xBegin = (int)xend;
                int yBegin = ipart(yend);
                _plotArray.Add(new IntPoint(xBegin, yBegin));

                // In the x-major branch the neighbor is row y - 1 when x and y change in opposite
                // directions, and y + 1 otherwise. For example, (0, 0) to (4, 1) adds (0, 0), (0,
                // 1), (1, 0), (1, 1), (2, 0), (2, 1), (3, 0), (3, 1).
                if ((xDif < 0 && yDif > 0) || (xDif > 0 && yDif < 0))
                { _plotArray.Add(new IntPoint(xBegin, yBegin - 1)); }
                else 
                    _plotArray.Add(new IntPoint(xBegin, yBegin + 1));
                

                double intery = yend + gradient;

                xend = round(x2);
                yend = y2 + gradient * (xend - x2);
                int xEnd = (int)xend;


                for (var x = xBegin + 1; x <= xEnd - 1; x++)
                {
                    _plotArray.Add(new IntPoint(x, ipart(intery)));
                    if ((xDif < 0 && yDif > 0) || (xDif > 0 && yDif < 0))
                    { _plotArray.Add(new IntPoint(x, ipart(intery) - 1)); }
                    else
                        _plotArray.Add(new IntPoint(x, ipart(intery) + 1));

                    intery += gradient;
                }
            }
            else
            {
                if (y2 < y1)
                {
                    steep = true;
                    Swap(ref x1, ref x2);
                    Swap(ref y1, ref y2);
                }

                double gradient = xDif / yDif;
                double yend = round(y1);
                double xend = x1 + gradient * (yend - y1);
                int yBegin = (int)yend;
                int xBegin = ipart(xend);
                _plotArray.Add(new IntPoint(xBegin, yBegin));

                // In the y-major branch the start neighbor is (x, y - 1) for opposite signs, (x +
                // 1, y) when both differences are positive, and (x, y + 1) otherwise. The loop
                // below uses only (x, y - 1) or (x + 1, y).
                if ((xDif < 0 && yDif > 0) || (xDif > 0 && yDif < 0))
                { _plotArray.Add(new IntPoint(xBegin, yBegin - 1)); }
                else if (xDif > 0 && yDif > 0)
                {
                    _plotArray.Add(new IntPoint(xBegin + 1, yBegin));
                }
                else
                    _plotArray.Add(new IntPoint(xBegin, yBegin + 1));

                double interx = xend + gradient;

                yend = round(y2);
                xend = x2 + gradient * (yend - y2);
                int yEnd = (int)yend;


                for (var y = yBegin + 1; y <= yEnd - 1; y++)
                {
                    _plotArray.Add(new IntPoint(ipart(interx), y));
                    if ((xDif < 0 && yDif > 0) || (xDif > 0 && yDif < 0))
                    { _plotArray.Add(new IntPoint(ipart(interx), y - 1)); }
                    else
                        _plotArray.Add(new IntPoint(ipart(interx) + 1, y));

                    interx += gradient;
                }
            }

            if (steep)
            {
                _plotArray.Reverse();
            }

            return _plotArray;
        }

        public static List<IntPoint> NewFindLineAccurate(Map map, double x0, double y0, double x1, double y1)
        {
            // Follows NewFindLine step for step, including both endpoint cells and the final
            // reversal. Each cell is added together with the next cell along the minor axis, so
            // there are two cells per step: the partner is at x + 1 for steep lines and at y + 1
            // otherwise.
            var _plotArray = new List<IntPoint>();

            bool steep = false;
            if (Math.Abs(y1 - y0) > Math.Abs(x1 - x0))
            {
                steep = true;
            }
            if (steep)
            {
                Swap(ref x0, ref y0);
                Swap(ref x1, ref y1);
            }
            bool reverse = false;
            if (x0 > x1)
            {
                reverse = true;
                Swap(ref x0, ref x1);
                Swap(ref y0, ref y1);
            }

            double dx = x1 - x0;
            double dy = y1 - y0;
            double gradient = dy / dx;

            double xend = round(x0);
            double yend = y0 + gradient * (xend - x0);
            var _ax = xend; // must be int
            var _ay = ipart(yend);

            if (steep)
            {
                _plotArray.Add(new IntPoint((int)(_ay), (int)(_ax)));
                _plotArray.Add(new IntPoint((int)_ay + 1, (int)_ax));
            }
            else
            {
                _plotArray.Add(new IntPoint((int)_ax, (int)_ay));
                _plotArray.Add(new IntPoint((int)_ax, (int)_ay + 1));
            }

            double intery = yend + gradient;

            // handle second endpoint
            xend = round(x1);
            yend = y1 + gradient * (xend - x1);
            var _bx = xend;
            var _by = ipart(yend);

            // For example, (0, 0) to (2, 1) yields (0, 0), (0, 1), then (1, 0), (1, 1) from this
            // loop, then (2, 1), (2, 2).
            for (var x = (int)_ax + 1; x <= (int)_bx - 1; x++)
            {
                if (steep)
                {
                    _plotArray.Add(new IntPoint((ipart(intery)), x));
                    _plotArray.Add(new IntPoint((ipart(intery)) + 1, x));
                }
                else
                {
                    _plotArray.Add(new IntPoint(x, (ipart(intery))));
                    _plotArray.Add(new IntPoint(x, (ipart(intery)) + 1));
                }

                intery += gradient;
            }
            if (steep)
            {
                _plotArray.Add(new IntPoint((int)(_by), (int)(_bx)));
                _plotArray.Add(new IntPoint((int)_by + 1, (int)_bx));
            }
            else
            {
                _plotArray.Add(new IntPoint((int)_bx, (int)(_by)));
                _plotArray.Add(new IntPoint((int)_bx, (int)_by + 1));
            }
            if (reverse)
                _plotArray.Reverse();

            return _plotArray;
        }

        public static List<IntPoint> FuckingWorkYouShit(double x1, double y1, double x2, double y2)
        {
            // Builds the same two-cell pairs as NewFindLineAccurate, mapping swapped coordinates
            // back through MakePoint. The list is never reversed, so it runs from the endpoint
            // with the smaller major-axis coordinate, whichever point the caller passed first.
            var result = new List<IntPoint>();
            double xDif = x2 - x1;
            double yDif = y2 - y1;
            bool steep = Math.Abs(xDif) < Math.Abs(yDif);
            if (steep)
            {
                Swap(ref x1, ref y1);
                Swap(ref x2, ref y2);
                // The swap leaves x and y exchanged for steep lines; each point is swapped back
                // when it is added.
                Swap(ref xDif, ref yDif);
            }
            if (x2 < x1)
            {
                Swap(ref x1, ref x2);
                Swap(ref y1, ref y2);
            }
            // The endpoint swap does not negate xDif and yDif, but their ratio is the slope either
            // way. After the steep swap they hold the major and minor differences, so the
            // gradient's magnitude is at most 1.
            double gradient = yDif / xDif;
            double xend = round(x1);
            double yend = y1 + gradient * (xend - x1);
            int xBegin = (int)xend;
            int yBegin = ipart(yend);
            result.Add(MakePoint(steep, xBegin, yBegin));
            result.Add(MakePoint(steep, xBegin, yBegin + 1));

            double intery = yend + gradient;
            xend = round(x2);
            yend = y2 + gradient * (xend - x2);
            int xEnd = (int)xend;
            int yEnd = ipart(yend);
            result.Add(MakePoint(steep, xEnd, yEnd));
            result.Add(MakePoint(steep, xEnd, yEnd + 1));

            // Like NewFindLine, this includes column xEnd-1, and both endpoints are added before
            // the interior.
            for (var x = xBegin + 1; x <= xEnd - 1; x++)
            {
                result.Add(MakePoint(steep, x, ipart(intery)));
                result.Add(MakePoint(steep, x, ipart(intery) + 1));

                intery += gradient;
            }

            return result;
        }

    }
}
