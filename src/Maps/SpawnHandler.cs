/*
 * Keeps the mob count near the local player between two thresholds, running only on the network
 * host. Initialize loads spawn groups from JSON and maps flatness regions to tile-column ranges.
 * Each HandleSpawning call samples floor tiles, counts mobs within 3000 pixels, then tries one
 * spawn when there are too few or removes one off-screen, non-important mob when there are too
 * many. AttemptSpawnMob spends up to 15 tries on points in a ring around the players' views,
 * checks the tiles, picks a spawn group and then a weighted entity, and rejects overlaps and spots
 * near recent spawns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.Entities;
using SignsOfLife.Network;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using TerrainGeneratorShared;
using TerrainGeneratorShared.WorldGenPasses;

namespace SignsOfLife.Maps
{
	class SpawnHandler
	{
		/// <summary>
		/// The last 10 sampled floor tiles, filled by UpdateCommonTileBuffer and read by
		/// FindMostCommonTileID.
		/// </summary>
		private SlidingBuffer<TileAndLoc> _tileBuffer = new SlidingBuffer<TileAndLoc>(BUFFER_SIZE);
		private const int BUFFER_SIZE = 10;

		/// <summary>
		/// Counts from 10 to 15 inclusive trigger neither a spawn nor a removal, so the population
		/// does not flip between the two actions on every call.
		/// </summary>
		public int MinNearbyMobs = 10;
		public int MaxNearbyMobs = 15;

		private List<SpawnGroup> _spawnGroups = new List<SpawnGroup>();

		private const int SPAWN_LOCATION_BUFFER_SIZE = 50;
		/// <summary>
		/// Positions of the last 50 successful spawns; a new spawn within 500 pixels of any of them
		/// is rejected.
		/// </summary>
		private SlidingBuffer<Vector2> _previousSpawnBuffer = new SlidingBuffer<Vector2>(SPAWN_LOCATION_BUFFER_SIZE);


		/// <summary>
		/// The map argument is ignored; all setup happens in Initialize.
		/// </summary>
		public SpawnHandler(Map map)
		{
		}

		/// <summary>
		/// Null details leave the group list empty, so GetMatchingSpawnGroup returns null and every
		/// spawn attempt fails. Each call appends its groups, and nothing is cleared first.
		/// </summary>
		public void Initialize(TerrainGeneratorShared.WorldGenDetails worldGenDetails, Map map)
		{
			if (worldGenDetails == null)
				return;
			var spawnGens = JSONHandler.LoadSpawnDetails("Content/JSON/Spawning");
			var spawnGenSettings = spawnGens["New Earth"];
			foreach (var spawnGroup in spawnGenSettings.SpawnGroups)
			{
				spawnGroup.Initialize();
				if (spawnGroup.FlatnessRegion != null)
				{
					var flatnessRegion = worldGenDetails.GetFlatnessRegion(spawnGroup.FlatnessRegion);
					// Percentages of the map width become tile columns, e.g. 0.25 and 0.5 on 4000
					// columns give 1000 to 2000.
					spawnGroup.MinTileX = (int)(flatnessRegion.StartPercent * map.GetNumCols());
					spawnGroup.MaxTileX = (int)(flatnessRegion.EndPercent * map.GetNumCols());
				}
				_spawnGroups.Add(spawnGroup);
			}
		}

		public void HandleSpawning(Map map)
		{
			if (!NetworkUtils.IsHost) return;
			UpdateCommonTileBuffer(map);
			var mobs = GetNearbyMobs(SpaceGame._playerEntity.CurGlobalCenter, 3000, map);
			var numMobs = mobs.Count;
			if (numMobs < MinNearbyMobs)
			{
				AttemptSpawnMob(SpaceGame._playerEntity.CurGlobalCenter, map, map.WorldGenDetails);
			} else if (numMobs > MaxNearbyMobs)
			{
				// Among non-important mobs off every player's screen, this picks the one with the
				// largest LastSeen; with >= a tie goes to the later mob. At most one mob is
				// removed per call.
				LivingEntity oldestMob = null;
				long oldestLastSeen = 0;
				foreach (var mob in mobs)
				{
					if (!mob._important)
					{
						if (mob.LastSeen >= oldestLastSeen)
						{
							var mobScreenBounds = new Rectangle((int) mob.X, (int) mob.Y, mob.Width, mob.Height);
							var onScreen = false;
							foreach (var player in map.Players)
							{
								var playerBounds = player.ScreenBounds;
								// A 100-pixel margin around each player's view also counts as on
								// screen.
								playerBounds.Inflate(100, 100);
								var intersect = Rectangle.Intersect(playerBounds, mobScreenBounds);
								if (intersect.Width > 0 || intersect.Height > 0)
								{
									onScreen = true;
									break;
								}
							}
							if (!onScreen)
							{
								oldestLastSeen = mob.LastSeen;
								oldestMob = mob;
							}
						}
					}
				}
				if (oldestMob != null)
				{
					map.RemoveMob(oldestMob);
					Console.WriteLine("Removed " + oldestMob.Name);
				}
			}
		}

		private void UpdateCommonTileBuffer(Map map)
		{
			// Offsets come from Next(64) - 32, so samples fall from 32 tiles left of or above the
			// player to 31 right of or below.
			var range = 32;

			var EXPERIMENT_TILE_COUNT = 3;
			var initialTileX = (int) SpaceGame._playerEntity.CurGlobalCenter.X / 32;
			var initialTileY = (int) SpaceGame._playerEntity.CurGlobalCenter.Y / 32;
			for (var i = 0; i < EXPERIMENT_TILE_COUNT; i++)
			{
				var tileX = initialTileX + MathUtils.random.Next(range * 2) - range;
				var loopedTileX = MathUtils.LoopInt(map.GetNumCols(), tileX);
				var tileY = initialTileY + MathUtils.random.Next(range * 2) - range;
				if (tileY < 0 || tileY >= map.GetNumRows())
					continue;
				var tile = map.GetTileVeryUnsafe(loopedTileX, tileY);
				// A sample is kept only if it is not a slope, is not walkable itself, and has a
				// walkable tile directly above it.
				if (tile.IsSlope || map.IsTileWalkable(loopedTileX, tileY) || !map.IsTileWalkable(loopedTileX, tileY - 1))
					continue;
				_tileBuffer.Add(new TileAndLoc(tile, new IntPoint(loopedTileX, tileY)));
			}
		}

		/// <summary>
		/// Counts IDs with parallel lists; strict &gt; means a tie goes to the ID seen first, and
		/// an empty buffer returns 0.
		/// </summary>
		private int FindMostCommonTileID()
		{
			var tileIDs = new List<int>();
			var tileIDCounts = new List<int>();
			foreach (var tileAndLoc in _tileBuffer)
			{
				var tileID = tileAndLoc.Tile.TileDataID;
				var index = tileIDs.IndexOf(tileID);
				if (index == -1)
				{
					tileIDs.Add(tileID);
					tileIDCounts.Add(1);
				}
				else
				{
					tileIDCounts[index]++;
				}
			}
			var commonTileID = 0;
			var maxCount = 0;
			var tileIDCount = tileIDs.Count;
			for (var i = 0; i < tileIDCount; i++)
			{
				var tileID = tileIDs[i];
				var count = tileIDCounts[i];
				if (count > maxCount)
				{
					maxCount = count;
					commonTileID = tileID;
				}
			}
			return commonTileID;
		}

		private List<LivingEntity> GetNearbyMobs(Vector2 location, float range, Map map)
		{
			// The cast applies before the division, so pixels truncate toward zero into tiles.
			var x = (int)location.X / 32;
			var y = (int)location.Y / 32;
			// A chunk spans 64 tiles, i.e. 2048 pixels; e.g. x = 5000 pixels gives tile 156 and
			// chunk 2.
			var chunkX = MathUtils.LoopInt(map.GetNumCols(), x) / 64;
			var chunkY = y / 64;
			if (chunkY < 0)
				chunkY = 0;
			if (chunkY >= map.GetNumRows())
				chunkY = map.GetNumRows() - 1;
			var mobList = new List<LivingEntity>();
			// Only this one chunk's mobs, settled and queued, are checked, so mobs in range that
			// lie in neighbouring chunks are not counted.
			var chunk = map.GetChunk(chunkX, chunkY);
			if (chunk != null)
			{
				foreach (var mob in chunk.NearbyMobs)
				{
					// TALL_GRASS_0 entities are never counted as mobs.
					if (mob.LivingEntityType == LivingEntityType.TALL_GRASS_0)
						continue;
					if (GeomUtils.isWithin(location, mob.GlobalCenter(), range))
					{
						mobList.Add(mob);
					}
				}
				foreach (var mob in chunk.GetQueuedMobs())
				{
					if (mob.LivingEntityType == LivingEntityType.TALL_GRASS_0)
						continue;
					if (GeomUtils.isWithin(location, mob.GlobalCenter(), range))
					{
						mobList.Add(mob);
					}
				}
			}
			return mobList;
		}

		public int CountNearbyMobs(Vector2 location, float range, Map map)
		{
			return GetNearbyMobs(location, range, map).Count;
		}

		/// <summary>
		/// Returns whether or not it was able to spawn something
		/// </summary>
		/// <param name="worldGenDetails">This will be used to find an appropriate choice from the SpawnGroup table based on the tile's height</param>
		/// <param name="ignoreViewBounds">Normally it will make its best attempt to only spawn things outside <br/>
		/// of the current map view to minimize spawn poppin', but when this flag is on it will ignore that and <br/>
		/// spawn things only within the current map view (i.e. for debugging)</param>
		public bool AttemptSpawnMob(Vector2 roughCenterLocation, Map map, WorldGenDetails worldGenDetails, bool ignoreViewBounds = false)
		{
			// One attempt budget is shared by every rejection path below, including retries for
			// points that land inside the inner rectangle.
			const int NUM_ATTEMPTS_PER_UNIT = 15;
			int numAttempts = NUM_ATTEMPTS_PER_UNIT;

			// Starts from the local player's bounds and widens to the largest width and height
			// among the other players, while the position stays the local player's.
			var viewportBounds = SpaceGame._playerEntity.ScreenBounds;
			foreach (var player in map.Players)
			{
				if (player == SpaceGame._playerEntity)
					continue;
				if (player.ScreenBounds.Width > viewportBounds.Width) viewportBounds.Width = player.ScreenBounds.Width;
				if (player.ScreenBounds.Height > viewportBounds.Height) viewportBounds.Height = player.ScreenBounds.Height;
			}
			var cameraSize = 2000;
			// Example: a 1280x720 view gives an inner rectangle of 3280x2720 centered on
			// roughCenterLocation, and inflating by 2000 on each side gives an outer one of
			// 7280x6720.
			var innerRect = new Rectangle((int) roughCenterLocation.X - ((viewportBounds.Width + cameraSize) / 2), (int) roughCenterLocation.Y - ((viewportBounds.Height + cameraSize) / 2), viewportBounds.Width + cameraSize, viewportBounds.Height + cameraSize);
			var outerRect = innerRect;
			outerRect.Inflate(cameraSize, cameraSize);	// Double the camera size, to ensure the spawn is in a buffer zone where it's not visible nor active
														// Might consider decreasing this a bit if movement is slow enough that there's no reason to have a buffer of 2000px off screen
			if (ignoreViewBounds)
				outerRect = new Rectangle((int) roughCenterLocation.X - 500, (int) roughCenterLocation.Y-500, 1000, 1000);
			while (numAttempts > 0)
			{
				Vector2 validGlobalLoc = Vector2.Zero;
				if (!ignoreViewBounds)
				{
					while (numAttempts > 0)
					{
						// Samples uniformly in the outer rectangle and retries points strictly
						// inside the inner one, so accepted points lie in the ring between them.
						validGlobalLoc = new Vector2(outerRect.X + MathUtils.random.Next(outerRect.Width), outerRect.Y + MathUtils.random.Next(outerRect.Height));
						if (validGlobalLoc.X > innerRect.X && validGlobalLoc.X < innerRect.X + innerRect.Width &&
						    validGlobalLoc.Y > innerRect.Y && validGlobalLoc.Y < innerRect.Y + innerRect.Height)
						{
							// Try again
							numAttempts--;
							if (numAttempts <= 0)
							{
								// Don't spawn
								return false;
							}
						}
						else
						{
							break;
						}
					}
				} else
				{
					validGlobalLoc = new Vector2(outerRect.X + MathUtils.random.Next(outerRect.Width), outerRect.Y + MathUtils.random.Next(outerRect.Height));
				}
				// We found a valid global location
				var x = (int)(validGlobalLoc.X / 32);
				var y = (int)(validGlobalLoc.Y / 32);
				// Grab relevant tiles
				var tileToBeDistrubed = map.GetTileSafe(x, y);
				var tileAbove = map.GetTileSafe(x, y - 1);
				var tileBelow = map.GetTileSafe(x, y + 1);
				
				// Validate tile options
				if (tileToBeDistrubed.IsAir())
				{
					numAttempts--;
					if (numAttempts <= 0)
					{
						// Don't spawn
						return false;
					}
					continue;
				} else if (!tileAbove.IsAir() && !tileBelow.IsAir())
				{
					numAttempts--;
					if (numAttempts <= 0)
					{
						// Don't spawn
						return false;
					}
					continue;
				} 
				// We may still spawn something!
				
				// Get all appropriate spawn groups for this tile / depth
				var appropriateSpawnGroup = GetMatchingSpawnGroup(x, y, tileToBeDistrubed, map, worldGenDetails);
				if (appropriateSpawnGroup == null)
				{
					numAttempts--;
					if (numAttempts <= 0)
					{
						// Don't spawn
						return false;
					}
					continue;
				}
				if (y < 0 || y >= map.GetNumRows())
				{
					numAttempts--;
					if (numAttempts <= 0)
					{
						// Don't spawn
						return false;
					}
					continue;
				}

				// Select a living entity type from weighted entity choices
				var weightedRandomLivingEntities = appropriateSpawnGroup.WeightedLivingEntityTypes;
				var numMatching = weightedRandomLivingEntities.Count(); 
				var choosenOne = MathUtils.random.Next(numMatching);
				var weightedOne = weightedRandomLivingEntities;
				// Chooses one entity type from the group's weighted list.
				var linqChosen = WeightedRandomization.Choose(weightedOne.Cast<IWeighted>().ToList(), MathUtils.random);
				var livingEntityChoice = linqChosen as WeightedRandomLivingEntity;
				
				// Perform tile check
				var localSpawnLocation = Vector2.Zero;
				var bounds = LivingEntity.GetLivingEntityBounds(livingEntityChoice.LivingEntityType);
				var willHang = false;
				if (!tileAbove.IsAir())
				{
					// There's something hanging down
					if (!livingEntityChoice.CanHang && !livingEntityChoice.MustHang)
					{
						numAttempts--;
						if (numAttempts <= 0)
						{
							// Don't spawn
							return false;
						}
						continue;
					}
					// The enemy can be hung from here
					localSpawnLocation = new Vector2(x * 32 + (16 - (bounds.Width / 2)), (y * 32)+32+1);
					willHang = true;
				}
				else 
				{
					// Spawn where the tile is
					localSpawnLocation = new Vector2(x * 32 + (16 - (bounds.Width / 2)), (y * 32) - bounds.Height);
				}
				// Make sure we hang if we must
				if (livingEntityChoice.MustHang && !willHang)
				{
					numAttempts--;
					if (numAttempts <= 0)
					{
						// Don't spawn
						return false;
					}
					continue;
				}
				var entityRect = new Rectangle((int) localSpawnLocation.X, (int) localSpawnLocation.Y, bounds.Width, bounds.Height);


				// Tile check
				// Make sure we can fit in there, and don't spawn something ontop of another of the chosen type
				if (map.CanEntityFit(bounds, localSpawnLocation.X, localSpawnLocation.Y, 0))
				{
					var alreadyHasMob = false;
					// Any overlap with a mob in this chunk or its neighbours blocks the spawn at
					// this spot.
					foreach (var chunk in map.GetChunkAndSurroundingChunks(localSpawnLocation))
					{
						foreach (var mob in chunk.Mobs)
						{
							var intersect = Rectangle.Intersect(new Rectangle((int)mob.X, (int)mob.Y, mob.Width, mob.Height), entityRect);
							if (intersect.Width > 0 || intersect.Height > 0)
							{
								alreadyHasMob = true;
								break;
							}
						}
						if (alreadyHasMob)
						{
							break;
						}
					}
					if (!alreadyHasMob)
					{
						var mobAreadyNear = false;
						foreach (var previousSpawnLoc in _previousSpawnBuffer)
						{
							if (GeomUtils.isWithin(previousSpawnLoc, localSpawnLocation, 500))
							{
								mobAreadyNear = true;
								break;
							}
						}
						if (mobAreadyNear)
						{
							numAttempts--;
							if (numAttempts <= 0)
							{
								// Don't spawn
								return false;
							}
							continue;
						}
						// Actually create
						var livingEntity = LivingEntity.CreateNew(livingEntityChoice.LivingEntityType);
						if (willHang)
							livingEntity.Hang();
						livingEntity.Pos = localSpawnLocation;
						map.AddMobToWorld(livingEntity, true);
						// Actually add it
						_previousSpawnBuffer.Add(livingEntity.Pos);
						// Successfully spawned
						return true;
					}
				}
				// Reached when the entity does not fit or overlaps a mob; this costs one attempt
				// as well.
				numAttempts--;
			}
			// Failed to spawn
			return false;
		}

		/// <summary>
		/// Returns a weighted random choice among the groups whose tile ID, covering, light, depth,
		/// column and surface rules all match this tile, or null when none do or the tile is in the
		/// top row.
		/// </summary>
		private SpawnGroup GetMatchingSpawnGroup(int tileX, int tileY, Tile tile, Map map, WorldGenDetails worldGenDetails)
		{
			// Determine lighting
			var looped = MathUtils.LoopInt(map.GetNumCols(), tileX);
			if (tileY - 1 < 0)
				return null;
			byte lightValue;
			// Uses the world light percentage when the column's highest block is at or above this
			// row, otherwise the stored light level of the tile above.
			if (map.GetHighestBlock(looped) <= tileY)
				lightValue = (byte)(map.LightPercent * 255);
			else
				lightValue = map.GetLightLevelAtTile(looped, tileY-1);
			// Light is compared as a fraction, e.g. a stored 128 gives about 0.502.
			var worldLightPercentage = lightValue / 255f;
			var matchingGroups = new List<SpawnGroup>();
			foreach (var spawnGroup in _spawnGroups)
			{
				if (!spawnGroup.IsValidTileID(tile.TileDataID) || 
				    !spawnGroup.IsValidTileCoveringType(tile.CoveringType))
					continue;
				// A bound of -1 disables that side of the check; this holds for every range below.
				if (spawnGroup.MinLightLevel != -1 || spawnGroup.MaxLightLevel != -1)
				{
					if (spawnGroup.MinLightLevel != -1 && worldLightPercentage < spawnGroup.MinLightLevel)
						continue;
					if (spawnGroup.MaxLightLevel != -1 && worldLightPercentage > spawnGroup.MaxLightLevel)
						continue;
				}
				if (spawnGroup.MinTileHeight != -1 || spawnGroup.MaxTileHeight != -1)
				{
					if (spawnGroup.MinTileHeight != -1 && tileY < spawnGroup.MinTileHeight)
						continue;
					if (spawnGroup.MaxTileHeight != -1 && tileY > spawnGroup.MaxTileHeight)
						continue;
				}
				if (spawnGroup.MinTileX != -1 || spawnGroup.MaxTileX != -1)
				{
					if (spawnGroup.MinTileX != -1 && looped < spawnGroup.MinTileX)
						continue;
					if (spawnGroup.MaxTileX != -1 && looped > spawnGroup.MaxTileX)
						continue;
				}
				if (spawnGroup.EnsureSurface || spawnGroup.EnsureUnderground)
				{
					var highestBlock = map.GetHighestBlock(looped);
					if (spawnGroup.EnsureSurface)
					{
						if (tileY > highestBlock)	// Remember ABOVE is LOWER y
						{
							continue;
						}
					}
					if (spawnGroup.EnsureUnderground)
					{
						if (tileY <= worldGenDetails.SurfaceTileHeight)  // again ABOVE is lower y
						{
							continue;
						}
					}
				}
				matchingGroups.Add(spawnGroup);
			}
			if (matchingGroups.Count <= 0)
				return null;
			var chosen = WeightedRandomization.Choose(matchingGroups.Cast<IWeighted>().ToList(), MathUtils.random);
			return chosen as SpawnGroup;
		}
	}
}
