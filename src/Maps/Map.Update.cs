/*
 * Keeps this map's tile layers, cached column heights and per-frame simulation in step. Background
 * tile setters write into row-major arrays indexed [y, x], mark the owning chunk's compressed data
 * stale, and notify subscribers. Static helpers turn world positions into tile and chunk
 * coordinates (32 units per tile, 64 tiles per chunk). Walkability, crawl, grab and spawn queries
 * read those layers. Update runs once per frame: a few systems always run, the rest only in
 * GameState. It ends by turning the queued tile changes into light-source updates on Chunk's
 * shared static lists.
 */
using Microsoft.Xna.Framework;
using ProjectMercury;
using SignsOfLife.Background;
using SignsOfLife.Entities;
using SignsOfLife.Entities.MagicStructures;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Entities.Vehicles;
using SignsOfLife.Generators.Terrain;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.States;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SignsOfLife.Maps
{
	internal partial class Map
	{
		/// <summary>
		/// Wraps x into the world width and ignores rows outside the map. It stores the tile,
		/// removes any ground scatter and decal on that cell, and notifies local subscribers. When
		/// asked, it sends the change to peers, then flags the non-air neighbours in the columns
		/// tileX-1..tileX+1 and rows y-1..y+1 so their tile and overlay graphics are recalculated.
		/// </summary>
		public void SetModifiableBackgroundTile(int x, int y, Tile newTile, bool notifyNetwork)
		{
			int num = MathUtils.LoopInt(this.WORLD_GEN_WIDTH, x);
			if (y < 0 || y >= this.WORLD_GEN_HEIGHT)
			{
				return;
			}
			Tile tileUnsafe = this.GetTileUnsafe(num, y);
			// Air is not stored as the passed tile; the cell gets SpaceGame.DummyTile instead.
			if (newTile.IsAir())
			{
				this._modifiableBackgroundTiles[y, num] = SpaceGame.DummyTile;
			}
			else
			{
				this._modifiableBackgroundTiles[y, num] = newTile;
			}
			Chunk chunkAtTile = this.GetChunkAtTile(num, y);
			int tileX = MathUtils.LoopInt(this.WORLD_GEN_WIDTH, x);
			BackgroundObject groundScatterAtTile = chunkAtTile.GetGroundScatterAtTile(tileX, y);
			if (groundScatterAtTile != null)
			{
				chunkAtTile.RemoveGroundScatter(groundScatterAtTile);
			}
			new Vector2((float)(num * 32 + Map.HALFTILE_OFFSET), (float)(y * 32 + Map.HALFTILE_OFFSET));
			this.ModifiableBackgroundTileChanged.NotifySubscribers(num, y, newTile);
			// A client connected to a remote server never broadcasts from here, even with
			// notifyNetwork set; the host or a local game sends the change to peers.
			if (!NetworkUtils.IsConnectedToRemoteServer && notifyNetwork)
			{
				SteamNetworkServer.SendTileChangeToPeers(SpaceGame._playerEntity, tileX, y, newTile, false);
			}
			chunkAtTile.RemoveDecalTile(num, y);
			int numCols = this.GetNumCols();
			int numRows = this.GetNumRows();
			int num2 = MathUtils.LoopInt(numCols, tileX - 1);
			int num3 = MathUtils.LoopInt(numCols, tileX + 1);
			int num4 = y - 1;
			int num5 = y + 1;
			for (int i = num2; i <= num3; i++)
			{
				for (int j = num4; j <= num5; j++)
				{
					// Neighbour rows above the top or below the bottom are skipped. Air neighbours
					// are left as they are, so only real tiles get their CalcTile and CalcOverlay
					// flags set.
					if (j >= 0 && j < numRows)
					{
						Tile modifiableBackgroundTileUnsafe = this.GetModifiableBackgroundTileUnsafe(i, j);
						if (!modifiableBackgroundTileUnsafe.IsAir())
						{
							modifiableBackgroundTileUnsafe.CalcTile = true;
							modifiableBackgroundTileUnsafe.CalcOverlay = true;
							this._modifiableBackgroundTiles[j, i] = modifiableBackgroundTileUnsafe;
						}
					}
				}
			}
			// Marks the chunk's compressed byte data stale after the cell and its neighbours
			// change.
			chunkAtTile.DirtyCompressedByteData();
		}

		/// <summary>
		/// Raw write with no wrapping, bounds check, notification, scatter or decal removal, or
		/// neighbour refresh. The caller must pass an in-range x and y.
		/// </summary>
		public void SetModifiableBackgroundTileUnsafe(int x, int y, Tile newTile)
		{
			this._modifiableBackgroundTiles[y, x] = newTile;
			this.GetChunkAtTile(x, y).DirtyCompressedByteData();
		}

		/// <summary>
		/// Same raw write for the permanent layer, except that PermanentBackgroundTileChanged
		/// subscribers are notified.
		/// </summary>
		public void SetPermanentBackgroundTileUnsafe(int x, int y, Tile newTile)
		{
			this._permanentBackgroundTiles[y, x] = newTile;
			this.PermanentBackgroundTileChanged.NotifySubscribers(x, y, newTile);
			this.GetChunkAtTile(x, y).DirtyCompressedByteData();
		}

		/// <summary>
		/// Row indices grow downward. The first loop scans from the skip-lighting row to the bottom
		/// and caches the first row that is neither walkable nor lets light through; if none is
		/// found, the cached value is left unchanged. The second loop looks only at the rows above
		/// that limit and defaults to the limit itself. Example: skip = 10 with blocking rows 4 and
		/// 20 gives highest = 20 and skip-highest = 4.
		/// </summary>
		public void CalculateHighestBlock(int tileX)
		{
			int num = this.WORLD_GEN_HEIGHT;
			int skipTilesLighting = TG_Old.GetSkipTilesLighting(this.MapGenType);
			for (int i = skipTilesLighting; i < num; i++)
			{
				if (!this.IsTileWalkable(tileX, i) && !this.IsTileAllowLight(tileX, i))
				{
					this._highestBlockData[tileX] = i;
					break;
				}
			}
			this._skipTilesHighestBlockData[tileX] = skipTilesLighting;
			for (int j = 0; j < skipTilesLighting; j++)
			{
				if (!this.IsTileWalkable(tileX, j) && !this.IsTileAllowLight(tileX, j))
				{
					this._skipTilesHighestBlockData[tileX] = j;
					return;
				}
			}
		}

		/// <summary>
		/// Caches and returns the first non-air permanent background row. A column that is entirely
		/// air returns WORLD_GEN_HEIGHT and leaves the cache untouched.
		/// </summary>
		public int CalculateHighestPermanentBlock(int tileX)
		{
			int num = this.WORLD_GEN_HEIGHT;
			for (int i = 0; i < num; i++)
			{
				if (!this._permanentBackgroundTiles[i, tileX].IsAir())
				{
					this._highestPermanentBlockData[tileX] = i;
					return i;
				}
			}
			return num;
		}

		/// <summary>
		/// Wraps only X into worldWidth; Y is returned as computed, even outside the map.
		/// </summary>
		public static IntPoint GetLoopedTileLocAtPoint(Vector2 pos, int worldWidth)
		{
			IntPoint tileLocAtPoint = Map.GetTileLocAtPoint(pos.X, pos.Y);
			tileLocAtPoint.X = MathUtils.LoopInt(worldWidth, tileLocAtPoint.X);
			return tileLocAtPoint;
		}

		public static IntPoint GetTileLocAtPoint(Vector2 pos)
		{
			return Map.GetTileLocAtPoint(pos.X, pos.Y);
		}

		/// <summary>
		/// Each tile spans 32 world units and fastfloor rounds down. Example: (70, -5) gives tile
		/// (2, -1).
		/// </summary>
		public static IntPoint GetTileLocAtPoint(float x, float y)
		{
			return new IntPoint(MathUtils.fastfloor(x / 32f), MathUtils.fastfloor(y / 32f));
		}

		public static IntPoint GetTileLocAtPoint(IntPoint point)
		{
			return new IntPoint(MathUtils.fastfloor((float)point.X / 32f), MathUtils.fastfloor((float)point.Y / 32f));
		}

		public static int ConvertGlobalXToTileX(float globalX)
		{
			return MathUtils.fastfloor(globalX / 32f);
		}

		public static int ConvertGlobalYToTileY(float globalY)
		{
			return MathUtils.fastfloor(globalY / 32f);
		}

		/// <summary>
		/// A chunk spans 2048 units, which is 64 tiles of 32, matching the tileX / 64 chunk lookups
		/// below. Example: globalX 4100 gives chunk 2.
		/// </summary>
		public static int ConvertGlobalXToChunkX(float globalX)
		{
			return MathUtils.fastfloor(globalX / 2048f);
		}

		public static int ConvertGlobalYToChunkY(float globalY)
		{
			return MathUtils.fastfloor(globalY / 2048f);
		}

		/// <summary>
		/// Rows above or below the map return SpaceGame.DummyTile; X is wrapped before the
		/// unchecked read.
		/// </summary>
		public Tile GetTileAtPoint(Vector2 pos)
		{
			IntPoint tileLocAtPoint = Map.GetTileLocAtPoint(pos);
			if (tileLocAtPoint.Y < 0 || tileLocAtPoint.Y >= this.GetNumRows())
			{
				return SpaceGame.DummyTile;
			}
			return this.GetTileUnsafe(MathUtils.LoopInt(this.WORLD_GEN_WIDTH, tileLocAtPoint.X), tileLocAtPoint.Y);
		}

		public Tile GetPermanentBackgroundTileAtPoint(Vector2 pos)
		{
			IntPoint tileLocAtPoint = Map.GetTileLocAtPoint(pos);
			if (tileLocAtPoint.Y < 0 || tileLocAtPoint.Y >= this.GetNumRows())
			{
				return SpaceGame.DummyTile;
			}
			return this.GetPermanentBackgroundTile(MathUtils.LoopInt(this.WORLD_GEN_WIDTH, tileLocAtPoint.X), tileLocAtPoint.Y);
		}

		public Tile GetModifiableBackgroundTileAtPoint(Vector2 pos)
		{
			IntPoint tileLocAtPoint = Map.GetTileLocAtPoint(pos);
			if (tileLocAtPoint.Y < 0 || tileLocAtPoint.Y >= this.GetNumRows())
			{
				return SpaceGame.DummyTile;
			}
			return this.GetModifiableBackgroundTileUnsafe(MathUtils.LoopInt(this.WORLD_GEN_WIDTH, tileLocAtPoint.X), tileLocAtPoint.Y);
		}

		/// <summary>
		/// Goes through the private IntPoint overload, which does not wrap X and treats rows on
		/// both sides of the map as walkable.
		/// </summary>
		public bool IsPointWalkable(Vector2 globalPosition)
		{
			return this.IsTileWalkable(Map.GetTileLocAtPoint(globalPosition));
		}

		/// <summary>
		/// A slope tile counts as flipped when unflipped with RotByte 1, or flipped with RotByte 0.
		/// For non-slope tiles only a player gets neighbour inference: open left, open above and
		/// solid below-left gives false; open right, open above and solid below-right gives true.
		/// The left case is tested first, so it wins when both sides match.
		/// </summary>
		public bool IsTileSlopeFlipped(Tile tile, int tileX, int tileY, DynamicEntity entity = null)
		{
		    if (tile.IsSlope)
		    {
		        if (!tile.Flipped && tile.RotByte == 1)
		        {
		            return true;
		        }
		        if (tile.Flipped && tile.RotByte == 0)
		        {
		            return true;
		        }
		    }
		    else if (entity is PlayerEntity)
		    {
		        if (this.IsTileWalkable(tileX - 1, tileY) && this.IsTileWalkable(tileX, tileY - 1) && !this.IsTileWalkable(tileX - 1, tileY + 1))
		        {
		            return false;
		        }
		        if (this.IsTileWalkable(tileX + 1, tileY) && this.IsTileWalkable(tileX, tileY - 1) && !this.IsTileWalkable(tileX + 1, tileY + 1))
		        {
		            return true;
		        }
		    }
		    return false;
		}

		/// <summary>
		/// Looser rule than the public overload: only air or PHANTOM tiles pass, TileData flags are
		/// ignored, and rows below the map are also walkable.
		/// </summary>
		private bool IsTileWalkable(IntPoint tileLoc)
		{
			if (tileLoc.Y >= this.WORLD_GEN_HEIGHT || tileLoc.Y < 0)
			{
				return true;
			}
			Tile tileUnsafe = this.GetTileUnsafe(tileLoc.X, tileLoc.Y);
			return tileUnsafe.IsAir() || tileUnsafe.TileFlag == TileFlag.PHANTOM;
		}

		/// <summary>
		/// Below the map counts as solid and above it as open. A tile with no TileData is walkable,
		/// as are air, PHANTOM, walk-through, ladder and up-through tiles.
		/// </summary>
		public bool IsTileWalkable(int tileX, int tileY)
		{
			if (tileY >= this.WORLD_GEN_HEIGHT)
			{
				return false;
			}
			if (tileY < 0)
			{
				return true;
			}
			Tile tileSafe = this.GetTileSafe(tileX, tileY);
			TileData tileData = tileSafe.TileData;
			return tileData == null || tileSafe.IsAir() || tileSafe.TileFlag == TileFlag.PHANTOM || tileData.WalkThrough || tileData.IsLadder || tileData.UpThrough;
		}

		/// <summary>
		/// Same rules via GetTileVeryUnsafe. TileData is dereferenced for any tile that is not air
		/// or PHANTOM, so callers need in-range coordinates and tiles that carry TileData.
		/// </summary>
		public bool IsTileWalkableUnsafe(int tileX, int tileY)
		{
			if (tileY >= this.WORLD_GEN_HEIGHT)
			{
				return false;
			}
			if (tileY < 0)
			{
				return true;
			}
			Tile tileVeryUnsafe = this.GetTileVeryUnsafe(tileX, tileY);
			TileData tileData = tileVeryUnsafe.TileData;
			return tileVeryUnsafe.IsAir() || tileVeryUnsafe.TileFlag == TileFlag.PHANTOM || tileData.WalkThrough || tileData.IsLadder || tileData.UpThrough;
		}

		/// <summary>
		/// Air and slope tiles both allow crawling; rows outside the map follow the walkable
		/// convention of solid below and open above.
		/// </summary>
		public bool IsTileCrawlable(int tileX, int tileY)
		{
			if (tileY >= this.WORLD_GEN_HEIGHT)
			{
				return false;
			}
			if (tileY < 0)
			{
				return true;
			}
			Tile tileUnsafe = this.GetTileUnsafe(tileX, tileY);
			return tileUnsafe.IsAir() || tileUnsafe.IsSlope;
		}

		/// <summary>
		/// Reads the modifiable background array directly without wrapping tileX. Rows outside the
		/// map and empty cells are never breakable.
		/// </summary>
		public bool IsTileBackgroundBreakable(int tileX, int tileY)
		{
			if (tileY >= this.WORLD_GEN_HEIGHT)
			{
				return false;
			}
			if (tileY < 0)
			{
				return false;
			}
			Tile tile = this._modifiableBackgroundTiles[tileY, tileX];
			return !tile.IsAir() && tile.TileData.BackgroundBreakable;
		}

		/// <summary>
		/// A tile qualifies if its ID is in _tilesMobCanSpawnOn or in the inclusive range 300–325.
		/// </summary>
		public bool IsTileAllowSpawnMobOn(int tileX, int tileY)
		{
			int tileID = this.GetTileID(tileX, tileY);
			return _tilesMobCanSpawnOn.Contains(tileID) || (tileID >= 300 && tileID <= 325);
		}
		
		/// <summary>
		/// Ignores _tilesMobCanSpawnOn and accepts only the inclusive ID ranges 300–328 and
		/// 1200–1209.
		/// </summary>
		public bool IsTileAllowSpawnMobOnXenoid(int tileX, int tileY)
		{
			int tileID = this.GetTileID(tileX, tileY);
			return (tileID >= 300 && tileID <= 328) || (tileID >= 1200 && tileID <= 1209);
		}

		/// <summary>
		/// True only when the modifiable background cell is empty.
		/// </summary>
		public bool IsBackgroundTileAllowSpawnMob(int tileX, int tileY)
		{
			return this.GetModifiableBackgroundTileUnsafe(tileX, tileY).IsAir();
		}

		/// <summary>
		/// Only a solid cell blocks grabbing; up-through, walk-through, elevator floor and elevator
		/// shaft tiles do not. Rows outside the map never block.
		/// </summary>
		public bool IsTileBlockingGrab(int tileX, int tileY)
		{
			if (tileY >= this.WORLD_GEN_HEIGHT)
			{
				return false;
			}
			if (tileY < 0)
			{
				return false;
			}
			Tile tileUnsafe = this.GetTileUnsafe(tileX, tileY);
			return !tileUnsafe.IsAir() && !tileUnsafe.UpThrough && !tileUnsafe.WalkThrough && !tileUnsafe.IsElevatorFloor && !tileUnsafe.IsElevatorShaft;
		}

		/// <summary>
		/// These getters wrap X and return the values last cached by the Calculate methods, so they
		/// go stale until those are rerun for the column.
		/// </summary>
		public int GetHighestBlock(int tileX)
		{
			int num = MathUtils.LoopInt(this.WORLD_GEN_WIDTH, tileX);
			return this._highestBlockData[num];
		}

		public int GetSkipTileHighestBlock(int tileX)
		{
			int num = MathUtils.LoopInt(this.WORLD_GEN_WIDTH, tileX);
			return this._skipTilesHighestBlockData[num];
		}

		public int GetHighestPermanentBlock(int tileX)
		{
			int num = MathUtils.LoopInt(this.WORLD_GEN_WIDTH, tileX);
			return this._highestPermanentBlockData[num];
		}

		/// <summary>
		/// The tag is upper-cased first, so the check is case-insensitive. Only this one tag is
		/// recognised, and it counts as active while its timer is above zero.
		/// </summary>
		public bool IsEventActive(string eventTag)
		{
			return eventTag.ToUpper() == "HALLOWEEN" && this.HalloweenEventTimeRemainingMS > 0;
		}

		/// <summary>
		/// The name is parsed case-insensitively into StatusEffectType; unknown names return null.
		/// Duration is passed before intensity.
		/// </summary>
		public StatusEffect CreateStatusEffect(string statusEffectName, float intensity, float duration, LivingEntity target)
		{
			StatusEffectType none = StatusEffectType.NULL;
			if (Enum.TryParse<StatusEffectType>(statusEffectName, true, out none))
			{
				return StatusEffect.GetStatusEffectByType(none, target, (duration), (intensity), false, false);
			}
			return null;
		}

        /// <summary>
        /// Per-frame entry point. Spawning, reservations, tree burning and escape pods run in any
        /// state; everything after the state check runs only in GameState.
        /// </summary>
        public void Update(GameTime gameTime, PlayerEntity playerEntity)
        {
            if (this.SpaceClicker != null)
                this.SpaceClicker.Update(gameTime);
            
            // Calendar check each frame: while today's date falls in either of the two
            // month-and-day windows, the timer is reset to its maximum, so it cannot expire during
            // the window, and the help entry is added.
            bool enableWorldEvents = false;
            DateTime t = DateTime.Now;
            t = t.Date;
            if (t.Month == 10 && t.Day >= 25)
            {
                enableWorldEvents = true;
            }
            else
            {
                t = DateTime.Now;
                t = t.Date;
                if (t.Month == 11 && t.Day <= 10)
                    enableWorldEvents = true;
            }
            if (enableWorldEvents)
            {
                this.HalloweenEventTimeRemainingMS = this._maxHalloweenEventTimeMS;
                SpaceGame._hud._helpMenu.AddEntry("REDCOMET", false);
            }

            // Second calendar window, handled the same way for the autumn timer.
            t = DateTime.Now;
            t = t.Date;
            if (t.Month == 11 && t.Day >= 20)
                this.AutumnEventTimeRemainingMS = this._maxHalloweenEventTimeMS;
            else
            {
                t = DateTime.Now;
                t = t.Date;
                if (t.Month == 12 && t.Day <= 5)
                    this.AutumnEventTimeRemainingMS = this._maxHalloweenEventTimeMS;
            }
            // Only the host spawns mobs, so a client has no spawns of its own.
            if (NetworkUtils.IsHost)
                MobSpawnHandler.HandleSpawning(this);
            // _reservedTypes and _reservedTimeRemainingMS are parallel lists that must stay the
            // same length and order. Walking backward lets RemoveAt drop both entries without
            // skipping one. Example: 40 ms left in a 16 ms frame leaves 24; 10 ms left removes the
            // entry.
            for (int itemIndex = this._reservedTypes.Count - 1; itemIndex >= 0; --itemIndex)
            {
                int reservedTime = this._reservedTimeRemainingMS[itemIndex] - (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (reservedTime <= 0)
                {
                    this._reservedTypes.RemoveAt(itemIndex);
                    this._reservedTimeRemainingMS.RemoveAt(itemIndex);
                }
                else
                    this._reservedTimeRemainingMS[itemIndex] = reservedTime;
            }

            this.UpdateTreeBurnGraphics(gameTime);
            this.UpdateEscapePods(gameTime);

            // Outside GameState the frame stops here.
            if (!(SpaceGame.GetState() is GameState))
            {
                return;
            }
            this.UpdateGravLifts(gameTime);
            UpdateLightingQuality();
            this.UpdateWorldRotation(gameTime);
            this.UpdateTime(gameTime);
            // Cleared each frame before the chunk updates run.
            this._sleepingItems = 0;
            UpdateElevators(gameTime);

            // Each StartTiming label is closed by a FinishTiming with the same label.
            SpaceGame.GetTimingProfiler().StartTiming("Player Update", "Misc");
            this.UpdatePlayers(gameTime);

            SpaceGame.GetTimingProfiler().FinishTiming("Player Update");
            SpaceGame.GetTimingProfiler().StartTiming("Entire Chunk Update", "Misc");
            this.UpdateActiveChunks(gameTime);
            SpaceGame.GetTimingProfiler().FinishTiming("Entire Chunk Update");

            SpaceGame.GetTimingProfiler().StartTiming("World Events Update", "Misc");
            UpdateWorldEvents(gameTime);
            SpaceGame.GetTimingProfiler().FinishTiming("World Events Update");

            this.UpdateBurningTiles(gameTime);
            this.UpdateAnimatedDecals(gameTime);
            this.UpdateDecals(gameTime);
            this.UpdateEffects(gameTime);
            // Ambient bug particles exist only on NEW_EARTH maps.
            if (this.MapGenType == MapGenType.NEW_EARTH)
                this.UpdateEnvironmentEffects(gameTime);
            this._biome.Update(gameTime);
            this.UpdateDynamicLights(gameTime);
            this.UpdateMagicStructures(gameTime);

            // Elapsed time builds up until it passes _timeTillEventChanceMS; then it resets and
            // one roll against _eventChance may start the timed event.
            CurTimeSinceLastEventMS += gameTime.ElapsedGameTime.Milliseconds;
            if(CurTimeSinceLastEventMS > _timeTillEventChanceMS)
            {
                CurTimeSinceLastEventMS = 0;
                if(MathUtils.random.NextDouble() < _eventChance)
                {
                    HalloweenEventTimeRemainingMS = _maxHalloweenEventTimeMS;
                }
            }

            // The timers may drop below zero; IsEventActive treats only a positive value as
            // active.
            if (this.HalloweenEventTimeRemainingMS > 0)
                this.HalloweenEventTimeRemainingMS -= gameTime.ElapsedGameTime.Milliseconds;
            if (this.AutumnEventTimeRemainingMS > 0)
                this.AutumnEventTimeRemainingMS -= gameTime.ElapsedGameTime.Milliseconds;

            // Recomputed every frame from the pioneer generator; IsPowered reads the result.
            this._powerOn = false;
            if (_pioneerGenerator != null && _pioneerGenerator._generatorGump.IsPowered())
            {
                _powerOn = true;
            }

            UpdatedOnce = true;


            // Chunk's light lists are static. The list is cleared, filled from every queued tile
            // change, pending removals are cleaned, and updates run only when something was
            // compiled. Clearing the queue afterwards means each change is handled in one frame
            // only.
            Chunk._lightSourcesToUpdate.Clear();
            foreach (var kv in TileChangedQueue)
            {
                Chunk.CompileLightSourcesToUpdate(this, kv.Value.X, kv.Value.Y);
            }

            if (Chunk._lightSourcesToClean.Count > 0)
            {
                Chunk.CleanLightSources(this);
            }
            if (Chunk._lightSourcesToUpdate.Count > 0)
            {
                Chunk.TileChangedAction();
            }

            TileChangedQueue.Clear();
        }

        /// <summary>
        /// Order of precedence: forced on, then forced off, then STARTING_ASTEROID is always
        /// powered, then the generator state from the last Update.
        /// </summary>
        public bool IsPowered()
        {
            if (OverridePowerOn)
                return true;
            if (OverridePowerOff)
                return false;
            if (this.MapGenType == MapGenType.STARTING_ASTEROID)
                return true;

            return _powerOn;
        }

        /// <summary>
        /// Adding the same instance twice has no effect, so a structure is updated once per frame.
        /// </summary>
        public void AddMagicStructure(SignsOfLife.Entities.MagicStructures.MagicStructure magicStructure)
        {
            if (!this.MagicStructures.Contains(magicStructure))
                this.MagicStructures.Add(magicStructure);
        }

        /// <summary>
        /// Each structure updates before its IsDead check, so it gets its final frame. The backward
        /// loop keeps RemoveAt from skipping the next item.
        /// </summary>
        private void UpdateMagicStructures(GameTime gameTime)
        {
            for (int index = this.MagicStructures.Count - 1; index >= 0; --index)
            {
                SignsOfLife.Entities.MagicStructures.MagicStructure magicStructure = this.MagicStructures[index];
                magicStructure.Update(gameTime);
                if (magicStructure.IsDead)
                    this.MagicStructures.RemoveAt(index);
            }
        }

        /// <summary>
        /// XenoidDeploymentPod gets gravity and the map-aware Update overload; other pods use the
        /// plain Update. Dead pods are removed after updating.
        /// </summary>
        private void UpdateEscapePods(GameTime gameTime)
        {
            for (int index = this._escapePods.Count - 1; index >= 0; --index)
            {
                SignsOfLife.Entities.Vehicles.Vehicle escapePod = this._escapePods[index];
                if (escapePod is SignsOfLife.Entities.Vehicles.XenoidDeploymentPod)
                {
                    Physics.ApplyGravity(escapePod, 1f);
                    escapePod.Update(gameTime, this);
                }
                else
                    escapePod.Update(gameTime);
                if (escapePod.IsDead)
                    this._escapePods.RemoveAt(index);
            }
        }

        /// <summary>
        /// Finds the chunks under the left and right ends of the camera's top edge (Y clamped to
        /// 0), walks each chunk column between them and every row index, skips null chunks, and
        /// spawns rising or falling particles in the visible part of each grav lift rectangle.
        /// </summary>
        private void UpdateGravLifts(GameTime gameTime)
        {
            Microsoft.Xna.Framework.Rectangle cameraViewRect = SpaceGame.GetCamera().GetCameraViewRect();
            Chunk chunkAtPoint1 = this.GetChunkAtPoint(new Vector2((float)cameraViewRect.X, (float)Math.Max(cameraViewRect.Y, 0)));
            Chunk chunkAtPoint2 = this.GetChunkAtPoint(new Vector2((float)(cameraViewRect.X + cameraViewRect.Width), (float)Math.Max(cameraViewRect.Y, 0)));
            if (chunkAtPoint1 != null && chunkAtPoint2 != null)
            {
                int num1 = chunkAtPoint2.X - chunkAtPoint1.X;
                for (int x = chunkAtPoint1.X; x <= chunkAtPoint1.X + num1; ++x)
                {
                    for (int y = 0; y < this.GetNumRows(); ++y)
                    {
                        Chunk chunk = this.GetChunk(x, y);
                        if (chunk != null && chunk._gravLiftRects.Count > 0)
                        {
                            foreach (Microsoft.Xna.Framework.Rectangle gravLiftRect in chunk._gravLiftRects)
                            {
                                Microsoft.Xna.Framework.Rectangle r2 = Microsoft.Xna.Framework.Rectangle.Intersect(SpaceGame.GetCamera().GetCameraViewRect(), gravLiftRect);
                                if (r2.Width > 0 && r2.Height > 0)
                                {
                                    // Count grows with the visible area relative to
                                    // _defaultGravRect. The whole part of the ratio is guaranteed
                                    // only above 1, and the rest is a chance. Example: ratio 1.5
                                    // gives one particle plus a 50% chance of a second; ratio 0.3
                                    // gives a 30% chance of one.
                                    int num2 = r2.Width * r2.Height;
                                    int num3 = this._defaultGravRect.Width * this._defaultGravRect.Height;
                                    float num4 = (float)num2 / (float)num3;
                                    int num5 = 0;
                                    if (num4 > 1f)
                                        num5 = (int)num4;
                                    float num6 = num4 - (float)num5;

                                    if (MathUtils.random.NextDouble() < (double)num6)
                                        ++num5;
                                    for (int index = 0; index < num5; ++index)
                                    {
                                        float x1 = (float)MathUtils.random.Next(r2.X, r2.X + r2.Width);
                                        // Spawn height is inset by HALFTILE_OFFSET top and bottom;
                                        // overlaps too short for that inset spawn nothing.
                                        if (r2.Y + Map.HALFTILE_OFFSET <= r2.Y + r2.Height - Map.HALFTILE_OFFSET)
                                        {
                                            float y1 = (float)MathUtils.random.Next(r2.Y + Map.HALFTILE_OFFSET, r2.Y + r2.Height - Map.HALFTILE_OFFSET);
                                            // Each particle moves at speed 5 up or down along Y,
                                            // with an even chance of either direction.
                                            SignsOfLife.Particles.CollisionParticle collisionParticle = MathUtils.random.NextDouble() >= 0.5 ? new SignsOfLife.Particles.CollisionParticle((SignsOfLife.Entities.LivingEntity)null, new Vector2(x1, y1), new Vector2(0.0f, 5f), "sg_particle", 500) : new SignsOfLife.Particles.CollisionParticle((SignsOfLife.Entities.LivingEntity)null, new Vector2(x1, y1), new Vector2(0.0f, -5f), "sg_particle", 500);
                                            collisionParticle._sticksToMobs = false;
                                            collisionParticle._sticksToPlayers = false;
                                            collisionParticle._dieOnHit = true;
                                            collisionParticle.StartAlpha = 1f;
                                            collisionParticle.EndAlpha = 0.0f;
                                            collisionParticle.DoLerpAlpha = true;
                                            // Grows from zero to 0.2 scale while alpha fades from
                                            // 1 to 0, and dies on collision without sticking to
                                            // anything.
                                            collisionParticle.Scale = new Vector2(0.0f, 0.0f);
                                            collisionParticle.StartScale = new Vector2(0.0f, 0.0f);
                                            collisionParticle.EndScale = new Vector2(0.2f, 0.2f);
                                            collisionParticle.DoLerpScale = true;
                                            collisionParticle.AffectedByGravity = false;
                                            this.AboveLightingManualParticles.Add((ManualParticle)collisionParticle);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks every chunk in the column under the point, not only the chunk at the point, and
        /// returns false when no chunk is there.
        /// </summary>
        public bool IsGravLiftAtPoint(Vector2 pointToCheck)
        {
            Chunk chunkAtPoint = this.GetChunkAtPoint(pointToCheck);
            if (chunkAtPoint == null)
                return false;
            int x = chunkAtPoint.X;
            for (int y = 0; y < this.NumChunksHeight; ++y)
            {
                Chunk chunk = this.GetChunk(x, y);
                if (chunk != null && chunk.IsGravLiftAtPoint(pointToCheck))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only in darkness (LightPercent at most 0.4, with no light override). A random 0–300 ms
        /// timer picks a random camera point, which must be air in all three layers. Each bug fades
        /// in and out over 500 ms within a 1000 ms life, with scale 0.2–0.65 and a blue or yellow
        /// colour.
        /// </summary>
        private void UpdateEnvironmentEffects(GameTime gameTime)
        {
            if (this.LightPercent > 0.4f || SpaceGame._overrideLight)
                return;
            this._nextBugTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (this._nextBugTime > 0f)
                return;
            this._nextBugTime = (float)MathUtils.random.NextDouble() * 300f;
            Microsoft.Xna.Framework.Rectangle cameraViewRect = SpaceGame.GetCamera().GetCameraViewRect();
            Vector2 pos = new Vector2((float)cameraViewRect.X + (float)MathUtils.random.NextDouble() * (float)cameraViewRect.Width, (float)cameraViewRect.Y + (float)MathUtils.random.NextDouble() * (float)cameraViewRect.Height);
            IntPoint tileLocAtPoint = Map.GetTileLocAtPoint(pos.X, pos.Y);
            int x1 = MathUtils.LoopInt(this.WORLD_GEN_WIDTH, tileLocAtPoint.X);
            if (tileLocAtPoint.Y < 0 || tileLocAtPoint.Y >= this.WORLD_GEN_HEIGHT)
                return;
            Tile backgroundTile = this._modifiableBackgroundTiles[tileLocAtPoint.Y, x1];
            Tile permanentBackgroundTile = this._permanentBackgroundTiles[tileLocAtPoint.Y, x1];
            Tile foregroundTile = this._foregroundTiles[tileLocAtPoint.Y, x1];
            if (!backgroundTile.IsAir() || !permanentBackgroundTile.IsAir() || !foregroundTile.IsAir())
                return;
            Vector2 pUnitVelocity = GeomUtils.angleRadToVector(MathUtils.random.NextDouble() * Math.PI * 2.0);
            ManualParticle manualParticle = new ManualParticle(pos, pUnitVelocity, "pixelated_circle_aura", 1000);
            manualParticle._fadeIn = true;
            manualParticle._fadeInAlpha = 1f;
            manualParticle._fadeInTime = 500f;
            manualParticle._fadeOut = true;
            manualParticle._fadeOutAlpha = 0.0f;
            manualParticle._fadeOutTime = 500f;
            manualParticle.AffectedByGravity = false;
            manualParticle.Scale = Vector2.One * ((float)MathUtils.random.NextDouble() * 0.45f + 0.2f);
            manualParticle.Color = MathUtils.random.NextDouble() >= 0.5 ? this._blueBugColor : this._yellowBugColor;
            this._aboveLightingManualParticles.Add(manualParticle);
        }

        /// <summary>
        /// The chunk is found with tile / 64 without wrapping; a missing chunk ignores the request.
        /// The chunk receives global tile coordinates.
        /// </summary>
        public void IgniteTile(int tileX, int tileY, int lifeTimeMS)
        {
            int x = tileX / 64;
            int y = tileY / 64;
            Chunk chunk = this.GetChunk(x, y);
            if (chunk == null)
                return;

			chunk.IgniteTile(tileX, tileY, lifeTimeMS);
        }

		/// <summary>
		/// Same chunk lookup; a missing chunk reports not ignited.
		/// </summary>
		public bool IsTileIgnited(int tileX, int tileY)
		{
			int x = tileX / 64;
			int y = tileY / 64;
			Chunk chunk = GetChunk(x, y);
			if (chunk == null)
				return false;

			return chunk.IsTileIgnited(tileX, tileY);
		}
		
		/// <summary>
		/// Same lookup as IgniteTile; the lifetime is passed through to the chunk.
		/// </summary>
		public void IrradiateTile(int tileX, int tileY, int lifeTimeMS)
        {
            int x = tileX / 64;
            int y = tileY / 64;
            Chunk chunk = this.GetChunk(x, y);
            if (chunk == null)
                return;

			chunk.IrradiateTile(tileX, tileY, lifeTimeMS);
        }

        /// <summary>
        /// Same lookup; intensity and lifetime go straight to the chunk.
        /// </summary>
        public void CorrodeTile(int tileX, int tileY, int lifeTimeMS, float intensity)
        {
            int x = tileX / 64;
            int y = tileY / 64;
            Chunk chunk = this.GetChunk(x, y);
            if (chunk == null)
                return;

			chunk.CorrodeTile(tileX, tileY, lifeTimeMS, intensity);
        }

		/// <summary>
		/// Advances the clock, parallax and rotation by the same amount. _timeMS is not wrapped
		/// here; UpdateTime resets it on the next frame once it passes the full cycle.
		/// </summary>
		public void SkipTimeForward(float timeMS)
		{
			this._timeMS += (int)timeMS;
			this._parallaxMap.SkipTimeForward(timeMS);
			this.WorldRotationDeg += timeMS / 1000f * this.WorldRotationDegreesPerSecond;
			if (this.WorldRotationDeg >= 360f)
				this.WorldRotationDeg -= 360f;
		}

        /// <summary>
        /// Rotation advances at WorldRotationDegreesPerSecond. Example: 350° plus 20° becomes 370°,
        /// which wraps to 10°.
        /// </summary>
        private void UpdateWorldRotation(GameTime gameTime)
        {
            this.WorldRotationDeg += (float)gameTime.ElapsedGameTime.Milliseconds / 1000f * this.WorldRotationDegreesPerSecond;
            if (this.WorldRotationDeg < 360f)
                return;
            this.WorldRotationDeg -= 360f;
        }

        /// <summary>
        /// HEPHAESTUS pins time at 0. Elsewhere time advances while UpdatingTime is set and goes
        /// back to 0 after night, dawn, day and dusk in turn. Example: a 100000 ms cycle at 100010
        /// restarts at 0, dropping the extra 10 ms. HandleSun runs every frame either way.
        /// </summary>
        private void UpdateTime(GameTime gameTime)
        {
            if (this.MapGenType == MapGenType.HEPHAESTUS)
            {
                this._timeMS = 0;
            }
            else
            {
                if (this.UpdatingTime)
                    this._timeMS += gameTime.ElapsedGameTime.Milliseconds;
                if (this._timeMS > this._nightDuration + this._dawnDuration + this._dayDuration + this._duskDuration)
                    this._timeMS = 0;
            }
            this.HandleSun();
        }

        /// <summary>
        /// Only chunks in the active list get their elevators updated.
        /// </summary>
        private void UpdateElevators(GameTime gameTime)
        {
            for (int index = this._activeChunks.Count - 1; index >= 0; --index)
                this._activeChunks[index].UpdateElevators(gameTime);
        }

        /// <summary>
        /// Chunks around players are activated first. A carrier warpgate whose chunk is inactive is
        /// updated directly, since no chunk update reaches it. Chunks holding xenoids stay active.
        /// Chunks that turn inactive during their own update lose their extra tile data and leave
        /// the list.
        /// </summary>
        private void UpdateActiveChunks(GameTime gameTime)
        {
            new List<Chunk>();

            this.ActivateChunksAroundPlayers();
            if (this._carrierWarpgate != null && !this._carrierWarpgate.CurChunk.IsActive)
                this._carrierWarpgate.Update(gameTime);
            foreach (SignsOfLife.Entities.LivingEntity xeno in this._xenoids)
            {
                if (xeno.CurChunk != null)
                    this.AddActiveChunk(xeno.CurChunk, 1f);
            }
            for (int index = this._activeChunks.Count - 1; index >= 0; --index)
            {
                Chunk activeChunk = this._activeChunks[index];
                activeChunk.Update(gameTime);
                if (!activeChunk.IsActive)
                {
                    activeChunk.ClearChunkedAdditionalTileData();
                    this._activeChunks.Remove(activeChunk);
                }
            }
        }

		/// <summary>
		/// Each chunk near any player gets its deactivation delay reset and is added once, even
		/// when players share it.
		/// </summary>
		public void ActivateChunksAroundPlayers()
		{
			List<Chunk> chunkList = new List<Chunk>();
			foreach (PlayerEntity player in this.Players)
			{
				foreach (Chunk centeredChunk in this.GetChunkAndSurroundingChunks(player.CurGlobalCenter))
				{
					centeredChunk.DeactivateDelay = Chunk.DEACTIVATE_CHUNK_DELAY_MS;
					if (!chunkList.Contains(centeredChunk))
						chunkList.Add(centeredChunk);
				}
			}
			foreach (Chunk chunk in chunkList)
				this.AddActiveChunk(chunk, 1f);
		}

		/// <summary>
		/// Neither the chunk X nor the tile X is wrapped, and the chunk is used directly, so the
		/// caller must pass coordinates whose chunk exists.
		/// </summary>
		public byte GetCoveringVariationIndex(CoveringType coveringType, int tileX, int tileY)
        {
            int chunkX = tileX / 64;
            int chunkY = tileY / 64;
            return this.GetChunk(chunkX, chunkY).GetCoveringVariationIndex(coveringType, tileX, tileY);
        }

        /// <summary>
        /// Chunk X and tile X are both wrapped before the chunk is asked to clear the cell.
        /// </summary>
        public void ClearCoveringVariationIndex(int tileX, int tileY)
        {
            int chunkX = tileX / 64;
            int chunkY = tileY / 64;
            int index1 = MathUtils.LoopInt(this.NumChunksWidth, chunkX);
            Chunk chunk = this.GetChunk(index1, chunkY);
            int index2 = MathUtils.LoopInt(this.GetNumCols(), tileX);
            chunk.ClearCoveringVariationIndex(index2, tileY);
        }

        /// <summary>
        /// Wraps chunk X but passes the unwrapped tile coordinates to the chunk; returns 0 when no
        /// chunk is there.
        /// </summary>
        public byte GetFringeVariationIndex(TileData tileData, int tileX, int tileY)
        {
            int chunkX = tileX / 64;
            int chunkY = tileY / 64;
            int index = MathUtils.LoopInt(this.NumChunksWidth, chunkX);
            Chunk chunk = this.GetChunk(index, chunkY);
            if (chunk == null)
                return 0;
            return chunk.GetFringeVariationIndex(tileData, tileX, tileY);
        }
    }
}
