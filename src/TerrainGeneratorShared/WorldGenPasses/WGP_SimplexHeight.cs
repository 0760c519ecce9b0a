/*
 * Builds a surface height profile from noise sampled along a single row (y 0), scaled by
 * HeightDeviation and lowered or raised per column by flatness regions. Initialize does all
 * placement work. It merges flatness regions into the per-column arrays _flatnessData and
 * _offsetData, seats every prefab on the resulting surface, and records each placement in
 * WorldGenDetails.SeatedPrefabs and OccupiedBounds. It then adds a fully flat region under each
 * prefab pivot so the ground stays level there. ProcessTile reads the finished arrays to decide,
 * per tile, whether it lies above or below the surface. Initialize must run before ProcessTile or
 * CalculateHighestTileYAtX.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LibNoise;
using Microsoft.Xna.Framework;
using SignsOfLife.Utils;
using TerrainGeneratorShared.Prefabs;
using TerrainGeneratorShared;
using TerrainGeneratorShared.Simplex;

namespace TerrainGeneratorShared.WorldGenPasses
{
  public class WGP_SimplexHeight : IWorldGenPass
  {
    public string UUID;
    public short TileID;

    public int UniqueSeedOffset;
    public int Octaves;
    public double Frequency;
    public double Lacunarity;
    public double Persistence;

    public int BaseSurfaceHeight;
    public int HeightDeviation;

    public double Threshhold;

    public bool Invert;

    /// <summary>
    /// Regions specific to this pass, merged after the shared list passed to Initialize.
    /// </summary>
    public List<FlatnessRegion> FlatnessRegions;

    private int _mapSeed;
    private int _mapWidth;
    private int _mapHeight;

    private SimplexBlockGenerationDetails _blockGenerationDetails;
    /// <summary>
    /// Per column, how much the noise height is suppressed: 0 keeps it, 1 removes it. Values only
    /// grow, since each region keeps the larger of old and new.
    /// </summary>
    private double[] _flatnessData;
    /// <summary>
    /// Per column, extra tiles added to the noise height when finding the surface row; also only
    /// raised, never lowered.
    /// </summary>
    private short[] _offsetData;

    void IWorldGenPass.Initialize(int mapSeed, int mapWidth, int mapHeight, List<PrefabPlacementData> prefabPlacementDatas, List<FlatnessRegion> flatnessRegions, WorldGenDetails worldGenDetails)
    {
      _mapSeed = mapSeed;
      _mapWidth = mapWidth;
      _mapHeight = mapHeight;
      // IdealTileY and TileRange are 0 because this pass samples the noise only with y 0, treating
      // it as a function of column.
      _blockGenerationDetails = new SimplexBlockGenerationDetails(_mapSeed, UniqueSeedOffset, _mapWidth, _mapHeight, 0, 0, Threshhold, Octaves, Frequency, Lacunarity, Persistence);
      _blockGenerationDetails.TileID = TileID;
      // Both arrays are indexed by tile column, so tileX must lie in 0 to mapWidth - 1.
      _flatnessData = new double[mapWidth];
      _offsetData = new short[mapWidth];

      if (FlatnessRegions == null)
        FlatnessRegions = new List<FlatnessRegion>();

      // Shared regions go in before this pass's own list. The falloff math reads the current
      // _flatnessData through GetNumTilesHeight, so order can change the offsets.
      ProcessFlatnessRegions(flatnessRegions, mapWidth, mapHeight);
      ProcessFlatnessRegions(FlatnessRegions, mapWidth, mapHeight);

      var flatRegions = new List<FlatnessRegion>();

      
      // Prefabs are placed in list order, and each adds its rect to OccupiedBounds before the next
      // one is tried. Their own flat regions are applied only after the loop, so every prefab is
      // seated on the surface without other prefabs' flattening.
      foreach (var prefabPlacementData in prefabPlacementDatas)
      {
        int worldPlacementX, worldPlacementY;

        // The first pivot anchors placement, so every prefab needs at least one pivot point.
        PrefabPivotPoint pivotPoint = prefabPlacementData.PivotPoints[0];

        // Fixed placement column: StartPercentX 0.5 on a 400-wide map gives column 200.
        var startPercentX = (int)((prefabPlacementData.StartPercentX * mapWidth));


        int numTilesHeight;

        // Random Placement.
        if (prefabPlacementData.RandStartPercentX != 0 && prefabPlacementData.RandEndPercentX != 0)
        {
          // Returns the first group listing a prefab with the same name. Its ClosenessIterations
          // sets how many free candidate spots are gathered before choosing.
          var group = GetPrefabGroup(prefabPlacementData, worldGenDetails);
          if (group != null)
          {

            var closenessIterations = group.ClosenessIterations;

            var candidateBounds = new List<Rectangle>();
            var attempts = 0;
            // Loops until enough distinct free rects are found; after mapWidth tries it keeps the
            // rects found so far, or the last rect tried if none were free.
            do
            {
              // Random column between the two fractions: RandStart 0.2, RandEnd 0.4 and a draw of
              // 0.5 give 0.3 * 400 = column 120.
              startPercentX = (int)((prefabPlacementData.RandStartPercentX + (float)(MathUtils.Random.NextDouble() * (prefabPlacementData.RandEndPercentX - prefabPlacementData.RandStartPercentX))) * mapWidth);
              worldPlacementX = startPercentX - pivotPoint.OffsetX;
              var highestY = CalculateHighestTileYAtX(startPercentX);
              numTilesHeight = GetNumTilesHeight(startPercentX);

              // Shifts the rect so the first pivot lands on the surface row at the chosen column.
              worldPlacementY = highestY - pivotPoint.OffsetY;
              var candidateRect = new Rectangle(worldPlacementX, worldPlacementY, prefabPlacementData.TilePrefabData.TileWidth, prefabPlacementData.TilePrefabData.TileHeight);
              if (!TerrainGenerator.IsRectOccupied(candidateRect, worldGenDetails.OccupiedBounds))
              {
                // Rectangle equality stops the same spot from being counted twice when the random
                // column repeats.
                if (!candidateBounds.Contains(candidateRect))
                {
                  candidateBounds.Add(candidateRect);

                  if (candidateBounds.Count >= closenessIterations)
                    break;
                }
              }

              attempts++;
              if (attempts >= mapWidth)
              {
                if (candidateBounds.Count == 0)
                  candidateBounds.Add(candidateRect);
                break;
              }
            } while (true);

            // Filter Candidate Bounds by closest bounds
            var bestCandidate = Rectangle.Empty;
            var maxMinDistance = float.MinValue;

            // Picks the candidate whose nearest already-seated member of the same group is
            // farthest away, spreading the group out. If nearest distances are 30 for A and 80 for
            // B, B wins. With no group member seated, every distance stays float.MaxValue, and the
            // first candidate wins because the test is strict.
            foreach (var candidate in candidateBounds)
            {
              var candidateRect = candidate;
              var candidateRectCenter = new Vector2(candidateRect.X + (candidateRect.Width / 2), candidateRect.Y + (candidateRect.Height / 2));
              float closestDist = float.MaxValue;
              foreach (var alreadyPlaced in worldGenDetails.SeatedPrefabs)
              {
                if (IsInPrefabGroup(alreadyPlaced, group))
                {
                  var occupiedRectCenter = new Vector2(alreadyPlaced.WorldPlacementX + (alreadyPlaced.TilePrefabData.TileWidth / 2), alreadyPlaced.WorldPlacementY + (alreadyPlaced.TilePrefabData.TileHeight / 2));
                  var centerDist = GeomUtils.distance(candidateRectCenter, occupiedRectCenter);
                  if (centerDist < closestDist)
                  {
                    closestDist = centerDist;
                  }
                }                
              }

              // Store the closest distance to the candidate group.
              if (closestDist > maxMinDistance)
              {
                bestCandidate = candidateRect;
                maxMinDistance = closestDist;                
              }
            }

            // If no candidate was chosen, pick a random one.
            if (bestCandidate == Rectangle.Empty)
              bestCandidate = candidateBounds[MathUtils.Random.Next(candidateBounds.Count)];

            worldPlacementX = bestCandidate.X;
            worldPlacementY = bestCandidate.Y;

            // The surface height is recomputed at the chosen rect's pivot column. numTilesHeight
            // becomes the vertical offset given to this prefab's flat regions below.
            var highestY2 = CalculateHighestTileYAtX(worldPlacementX + pivotPoint.OffsetX);
            numTilesHeight = GetNumTilesHeight(worldPlacementX + pivotPoint.OffsetX);
            worldGenDetails.OccupiedBounds.Add(bestCandidate);

          }
          else
          {
            // Prefab outside any group: takes the first free random rect. If all mapWidth attempts
            // overlap, the last rect is used anyway.
            Rectangle startRect;
            var attempts = 0;
            // Retries random X values until the rect is free; after mapWidth tries the last rect
            // is used.
            do
            {
              startPercentX = (int)((prefabPlacementData.RandStartPercentX + (float)(MathUtils.Random.NextDouble() * (prefabPlacementData.RandEndPercentX - prefabPlacementData.RandStartPercentX))) * mapWidth);
              worldPlacementX = startPercentX - pivotPoint.OffsetX;
              var highestY = CalculateHighestTileYAtX(startPercentX);
              numTilesHeight = GetNumTilesHeight(startPercentX);

              worldPlacementY = highestY - pivotPoint.OffsetY;
              startRect = new Rectangle(worldPlacementX, worldPlacementY, prefabPlacementData.TilePrefabData.TileWidth, prefabPlacementData.TilePrefabData.TileHeight);
              attempts++;
            } while (TerrainGenerator.IsRectOccupied(startRect, worldGenDetails.OccupiedBounds) && attempts < mapWidth);
            worldGenDetails.OccupiedBounds.Add(startRect);

          }
        }
        else
        {
          // Right-anchored placement: with StartPercentX 0 and EndPercentX 1.0 on a 400-wide map,
          // a 20-wide prefab starts at column 380, so it ends at the given edge.
          if (prefabPlacementData.StartPercentX == 0 && prefabPlacementData.EndPercentX != 0)
            startPercentX = (int)((prefabPlacementData.EndPercentX * mapWidth)) - prefabPlacementData.TilePrefabData.TileWidth;

          worldPlacementX = startPercentX - pivotPoint.OffsetX;
          var highestY = CalculateHighestTileYAtX(startPercentX);
          numTilesHeight = GetNumTilesHeight(startPercentX);

          worldPlacementY = highestY - pivotPoint.OffsetY;
          var startRect = new Rectangle(worldPlacementX, worldPlacementY, prefabPlacementData.TilePrefabData.TileWidth, prefabPlacementData.TilePrefabData.TileHeight);
          worldGenDetails.OccupiedBounds.Add(startRect);

        }

        prefabPlacementData.WorldPlacementX = worldPlacementX;
        prefabPlacementData.WorldPlacementY = worldPlacementY;
        prefabPlacementData.WorldBounds = new Rectangle(prefabPlacementData.WorldPlacementX, prefabPlacementData.WorldPlacementY, prefabPlacementData.TilePrefabData.TileWidth, prefabPlacementData.TilePrefabData.TileHeight);

        // Marks the entry as seated so GetAllSeatedAndRandomPrefabs does not list it a second time
        // among unseated prefabs.
        prefabPlacementData.DeterminedPlacement = true;

        worldGenDetails.SeatedPrefabs.Add(prefabPlacementData);

        // Each pivot gets a region FlatTileDist columns either side of it. Columns are turned back
        // into fractions because FlatnessRegion's constructor calls Initialize, which multiplies
        // by the width again with truncation.
        foreach (var pivotPoint2 in prefabPlacementData.PivotPoints)
        {
          var worldX_Loc = worldPlacementX + pivotPoint2.OffsetX;
          var worldX_start = worldX_Loc - pivotPoint2.FlatTileDist;
          var worldX_end = worldX_Loc + pivotPoint2.FlatTileDist;

          var startTile = (double)worldX_start / (double)_mapWidth;
          var endTile = (double)worldX_end / (double)_mapWidth;

          // Flatness 1 zeroes the noise height in the region, and VerticalTileOffset puts those
          // tiles back as a fixed offset. With numTilesHeight 7, the surface stays at
          // BaseSurfaceHeight - 7, the row the prefab was seated on.
          var flatRegion = new FlatnessRegion(startTile, endTile, _mapWidth, _mapHeight, 1d, pivotPoint2.TileFalloff);
          flatRegion.VerticalTileOffset = (short)numTilesHeight;

          flatRegions.Add(flatRegion);
        }
      }

      // Applied last, so prefab flattening overrides weaker values from the earlier regions
      // through the max-merge.
      ProcessFlatnessRegions(flatRegions, mapWidth, mapHeight);

    }

    private PrefabGroup GetPrefabGroup(PrefabPlacementData prefabData, WorldGenDetails worldGenDetails)
    {
      foreach (var prefabGroup in worldGenDetails.PrefabGroups)
      {
        foreach (var c in prefabGroup.PrefabPlacementDatas)
        {
          if (c.PrefabName == prefabData.PrefabName)
          {
            return prefabGroup;
          }
        }
      }

      return null;
    }

    private bool IsInPrefabGroup(PrefabPlacementData prefabData, PrefabGroup prefabGroup)
    {
      foreach(var c in prefabGroup.PrefabPlacementDatas)
      {
        if (c.PrefabName == prefabData.PrefabName)
        {
          return true;
        }
      }

      return false;
    }


    /// <summary>
    /// Noise percent times HeightDeviation times the unflattened share, truncated: 0.6 * 20 * (1 -
    /// 0.5) = 6 tiles.
    /// </summary>
    private int GetNumTilesHeight(int tileX)
    {
      return (int)(_blockGenerationDetails.GetGeneratePercent(tileX, 0) * HeightDeviation * (1d - _flatnessData[tileX]));
    }

    /// <summary>
    /// Smaller Y is higher up. BaseSurfaceHeight 100, height 6 and offset 2 give surface row 92.
    /// </summary>
    public int CalculateHighestTileYAtX(int tileX)
    {
      var numTilesHeight = GetNumTilesHeight(tileX);

      var highestY = BaseSurfaceHeight - (numTilesHeight + _offsetData[tileX]);
      // Matches ProcessTile's inverted test, which fills only rows greater than lowestY, so the
      // first filled row is one lower.
      if (Invert)
        highestY += 1;

      return highestY;
    }

    /// <summary>
    /// For each region: a rising ramp over the TileFalloffDistance columns before StartX, full
    /// values from StartX to EndX, then a falling ramp from EndX + 1 to EndX + 1 +
    /// TileFalloffDistance. Every write keeps the larger of the old and new values.
    /// </summary>
    private void ProcessFlatnessRegions(List<FlatnessRegion> flatnessRegions, int mapWidth, int mapHeight)
    {
      if (flatnessRegions != null)
      {
        foreach (var flatnessRegion in flatnessRegions)
        {
          flatnessRegion.Initialize(mapWidth, mapHeight);
          // With TileFalloffDistance 5 and StartX 100 this covers columns 95 to 99, with
          // fallOffPercent 0, 0.25, 0.5, 0.75 and 1.
          var startPos = flatnessRegion.StartX - flatnessRegion.TileFalloffDistance;
          var endPos = startPos + flatnessRegion.TileFalloffDistance - 1;
          for (int fallOffCollisionX = startPos; fallOffCollisionX <= endPos; fallOffCollisionX++)
          {
            // Columns outside 0 to mapWidth - 1 are passed through MathUtils.LoopInt before
            // indexing.
            var testX = MathUtils.LoopInt(mapWidth, fallOffCollisionX);
            var origPercent = _flatnessData[testX];
            var fallOffPercent = (double)(fallOffCollisionX - startPos) / (double)(endPos - startPos);
            var newPercent = (flatnessRegion.FlatnessPercent * fallOffPercent);

            if (newPercent > origPercent)
            {
              _flatnessData[testX] = newPercent;
            }

            var origVertPercent = GetNumTilesHeight(testX) * fallOffPercent;
            var origOffset = _offsetData[testX];
            // The offset ramps toward VerticalTileOffset, less the part of the current noise
            // height being ramped, both scaled by the same falloff fraction.
            var newOffset = (short)((flatnessRegion.VerticalTileOffset * fallOffPercent) - origVertPercent);
            if (newOffset > origOffset)
            {
              _offsetData[testX] = newOffset;
            }
          }

          for (int collisionX = flatnessRegion.StartX; collisionX <= flatnessRegion.EndX; collisionX++)
          {
            var testX = MathUtils.LoopInt(mapWidth, collisionX);

            var origFlatnessPercent = _flatnessData[testX];
            if (flatnessRegion.FlatnessPercent > origFlatnessPercent)
            {
              _flatnessData[testX] = flatnessRegion.FlatnessPercent;
            }

            var origOffset = _offsetData[testX];
            var newOffset = flatnessRegion.VerticalTileOffset;
            if (newOffset > origOffset)
            {
              _offsetData[testX] = newOffset;
            }
          }

          startPos = flatnessRegion.EndX + 1;
          endPos = flatnessRegion.EndX + 1 + flatnessRegion.TileFalloffDistance;
          for (int fallOffCollisionX = startPos; fallOffCollisionX <= endPos; fallOffCollisionX++)
          {
            var testX = MathUtils.LoopInt(mapWidth, fallOffCollisionX);
            var origPercent = _flatnessData[testX];
            var fallOffPercent = (double)(fallOffCollisionX - startPos) / (double)(endPos - startPos);
            // Mirrors the left ramp, with the fraction reversed so values fall from full at EndX +
            // 1 to zero at the far end.
            var newPercent = (flatnessRegion.FlatnessPercent * (1d - fallOffPercent));

            if (newPercent > origPercent)
            {
              _flatnessData[testX] = newPercent;
            }

            var origVertPercent = GetNumTilesHeight(testX) * (1d - fallOffPercent);
            var origOffset = _offsetData[testX];
            var newOffset = (short)((flatnessRegion.VerticalTileOffset * (1d - fallOffPercent)) - origVertPercent);
            if (newOffset > origOffset)
            {
              _offsetData[testX] = newOffset;
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns 0 or -1 in normal mode and TileID or -1 in inverted mode. The surface is computed
    /// inline, as CalculateHighestTileYAtX does.
    /// </summary>
    short IWorldGenPass.ProcessTile(int tileX, int tileY)
    {

      if (!Invert)
      {//Normal Generation
        // Rows above the highest reachable surface (BaseSurfaceHeight - HeightDeviation) exit
        // before any noise is sampled.
        if (tileY < BaseSurfaceHeight - HeightDeviation)
          return 0;

        double genPercent = _blockGenerationDetails.GetGeneratePercent(tileX, 0);
        var heightFlatPercent = _flatnessData[tileX];
        var numTilesHeight = (int)(genPercent * HeightDeviation * (1d - heightFlatPercent));
        var highestY = BaseSurfaceHeight - (numTilesHeight + _offsetData[tileX]);
        // Rows above the surface give 0; the surface row and everything below fall through to -1.
        if (tileY < highestY)
          return 0;
      }
      else
      {//Invert Generation
        if (tileY < BaseSurfaceHeight - HeightDeviation)
          return -1;

        double genPercent = _blockGenerationDetails.GetGeneratePercent(tileX, 0);
        var heightFlatPercent = _flatnessData[tileX];
        var numTilesHeight = (int)(genPercent * HeightDeviation * (1d - heightFlatPercent));
        var lowestY = BaseSurfaceHeight - (numTilesHeight + _offsetData[tileX]);
        // In inverted mode only rows strictly below the computed surface receive TileID.
        if (tileY > lowestY)
          return TileID;
      }

      return -1;
    }

    double IWorldGenPass.GetDensity(int tileX, int tileY)
    {
      // This pass reports no density; callers always get 0.
      return 0d;
    }

    string IWorldGenPass.GetUUID()
    {
      return UUID;
    }

    short IWorldGenPass.GetTileID()
    {
      return TileID;
    }
  }
}
