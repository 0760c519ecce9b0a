/*
 * Describes a large placed structure made of tiles. It pairs a TilePrefab with its pivot points
 * and with many entrance and spoke positions. Each of those positions starts at NullIntPoint, (-1,
 * -1), until assigned. The constructor copies the first pivot point as the main pivot and takes a
 * second pivot only when the list has one.
 */
using System.Collections.Generic;
using SignsOfLife.Utils;

namespace SignsOfLife.IO
{
    class TileBlueprint
    {
        public string _blueprintName;
        public TilePrefab _tilePrefab;
        public IntPoint _pivotTileRelPos;
        public IntPoint? _pivotTileRelPos2;
        public List<IntPoint> _pivotPoints;
        /// <summary>
        /// (-1, -1) is the starting value for every entrance and spoke position below, so it marks
        /// a position that has not been assigned.
        /// </summary>
        public static IntPoint NullIntPoint = new IntPoint(-1, -1);
        public IntPoint LeftEntranceTileRelPos = NullIntPoint;
        public IntPoint LeftEntranceTileRelPos2 = NullIntPoint;
        public IntPoint RightEntranceTileRelPos = NullIntPoint;
        public IntPoint RightEntranceTileRelPos2 = NullIntPoint;
        public IntPoint TopEntranceTileRelPos = NullIntPoint;
        public IntPoint TopEntranceTileRelPos2 = NullIntPoint;
        public IntPoint BottomEntranceTileRelPos = NullIntPoint;
        public IntPoint LeftSpokeStartGlobalTile = NullIntPoint;
        public IntPoint RightSpokeStartGlobalTile = NullIntPoint;
        public IntPoint LeftSpokeStartGlobalTile2 = NullIntPoint;
        public IntPoint RightSpokeStartGlobalTile2 = NullIntPoint;
        public IntPoint TopSpokeStartGlobalTile = NullIntPoint;
        public IntPoint TopSpokeStartGlobalTile2 = NullIntPoint;
        public IntPoint BottomSpokeStartGlobalTile = NullIntPoint;
        public IntPoint LeftSpokeEndGlobalTile = NullIntPoint;
        public IntPoint RightSpokeEndGlobalTile = NullIntPoint;
        public IntPoint LeftSpokeEndGlobalTile2 = NullIntPoint;
        public IntPoint RightSpokeEndGlobalTile2 = NullIntPoint;
        public IntPoint TopSpokeEndGlobalTile = NullIntPoint;
        public IntPoint TopSpokeEndGlobalTile2 = NullIntPoint;
        public IntPoint BottomSpokeEndGlobalTile = NullIntPoint;

        /// <summary>
        /// A prefab class for large, immovable objects, like Houses or Bunkers.
        /// </summary>
        /// <param name="blueprintName">the unique identifier of the prefab </param>
        /// <param name="pivotPoints">The coordinates for map piece placement in the _universe</param>
        public TileBlueprint(string blueprintName, TilePrefab tilePrefab, List<IntPoint> pivotPoints)
        {
            _blueprintName = blueprintName;
            _tilePrefab = tilePrefab;
            // The list is stored as passed in, so later changes to the caller's list show up in
            // _pivotPoints.
            _pivotPoints = pivotPoints;
            // pivotPoints must contain at least one point. An empty list makes the indexer throw
            // ArgumentOutOfRangeException, and a null list throws NullReferenceException.
            _pivotTileRelPos = new IntPoint(pivotPoints[0].X, pivotPoints[0].Y);

            // The second pivot is optional. For example, [(3,5)] leaves _pivotTileRelPos2 null,
            // while [(3,5),(7,5)] sets it to (7,5). Any points beyond the second are kept only in
            // _pivotPoints.
            if (pivotPoints.Count > 1)
            {
                _pivotTileRelPos2 = new IntPoint(pivotPoints[1].X, pivotPoints[1].Y);
            }
            else
            {
                _pivotTileRelPos2 = null;
            }
        }
    }
}
