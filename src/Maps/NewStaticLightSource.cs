/*
 * Computes a square patch of static light around one point by casting lines from the center tile
 * to every tile on the square's edge, then merges the patch into the map's shared static lighting
 * grid. CalculateLightingData marks the source as pending. The work runs at once, or on a later
 * Update, as soon as the source's pixel rectangle overlaps the camera view. The pending flag is
 * then cleared, so each request computes the patch once. Initialize fixes all tile bounds at
 * construction, and every later step reads them.
 */
using System;
using System.Linq;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Maps
{
	class NewStaticLightSource
	{
		private Chunk _chunk;
		private StaticPrefab _staticPrefabEmitter;

		private Vector2 _centerPosition;
		private IntPoint _centerTilePosition;
		private int _lightTileRadius;

		/// <summary>
		/// Indexed [row, column] and sized 2r by 2r for radius r, so the tiles at _endTileX and
		/// _endTileY fall one past the array and their writes are skipped by the bounds checks.
		/// </summary>
		private byte[,] _localLightingData;

		private Rectangle _globalRect;
		private Rectangle _bufferedGlobalRect;

		private int _tileCenterX;
		private int _tileCenterY;
		private int _startTileX;
		private int _startTileY;
		private int _endTileX;
		private int _endTileY;
		private int _width;
		private int _height;

		private bool _isOn;
		private bool _needsCalc;
		/// <summary>
		/// Pending flag: set by CalculateLightingData and cleared only when the patch is actually
		/// computed.
		/// </summary>
		private bool _calculateWhenOnScreen;

		


		public NewStaticLightSource(Chunk chunk, StaticPrefab staticPrefabEmitter, Vector2 centerPosition, int lightTileRadius)
		{
			_chunk = chunk;
			_staticPrefabEmitter = staticPrefabEmitter;
			_centerPosition = centerPosition;
			// Floor rounds negative pixel coordinates down, e.g. -10 gives tile -1.
			_centerTilePosition = new IntPoint((int) Math.Floor(_centerPosition.X / 32f), (int) Math.Floor(_centerPosition.Y / 32f));
			_lightTileRadius = lightTileRadius;
			Initialize();
		}

		public void Update(GameTime gameTime)
		{
			CalculateAndTransferIfOnScreen();
		}

		private void CalculateAndTransferIfOnScreen()
		{
			if (_calculateWhenOnScreen)
			{
				if (_chunk == null || _chunk._map == null)
					return;
				if (SpaceGame.GetCamera() == null)
					return;
				// Rectangle.Intersect yields an empty rectangle when nothing overlaps, so a
				// positive width and height mean part of the patch is in view.
				var visibleRegion = Rectangle.Intersect(SpaceGame.GetCamera().GetCameraViewRect(), GlobalRect);
				if (visibleRegion.Width > 0 && visibleRegion.Height > 0)
				{
					_calculateWhenOnScreen = false;
					// Rays overwrite cells rather than keep a maximum, so values from an earlier
					// calculation would otherwise survive wherever no ray reaches.
					ClearLightingData();

					// Loop along top and bottom
					for (int x = _startTileX; x <= _endTileX; x++)
					{
						var y = _endTileY;
						CalcLightPath(tileCenterX: _tileCenterX, tileCenterY: _tileCenterY, destTileX: x, destTileY: y, startingLightLevel: (int)(255 * 1), startTileX: _startTileX, startTileY: _startTileY, width: _width, height: _height);
					}
					for (int x = _startTileX; x <= _endTileX; x++)
					{
						var y = _startTileY;
						CalcLightPath(tileCenterX: _tileCenterX, tileCenterY: _tileCenterY, destTileX: x, destTileY: y, startingLightLevel: (int)(255 * 1), startTileX: _startTileX, startTileY: _startTileY, width: _width, height: _height);
					}
					// Loop along left and right
					for (int y = _startTileY; y <= _endTileY; y++)
					{
						var x = _endTileX;
						CalcLightPath(tileCenterX: _tileCenterX, tileCenterY: _tileCenterY, destTileX: x, destTileY: y, startingLightLevel: (int)(255 * 1), startTileX: _startTileX, startTileY: _startTileY, width: _width, height: _height);
					}
					for (int y = _startTileY; y <= _endTileY; y++)
					{
						var x = _startTileX;
						CalcLightPath(tileCenterX: _tileCenterX, tileCenterY: _tileCenterY, destTileX: x, destTileY: y, startingLightLevel: (int)(255 * 1), startTileX: _startTileX, startTileY: _startTileY, width: _width, height: _height);
					}
					// Lighter-only merging lets overlapping sources keep the brightest value per
					// tile.
					TransferLightingData(_chunk._map._staticLightingData, true);
				}
			}
		}

		private void Initialize()
		{
			// square up to output tile array
			_localLightingData = new byte[_lightTileRadius * 2, _lightTileRadius * 2];

			// Figure out the global rectangle bounds for this source
			_tileCenterX = (int)(_centerPosition.X / 32f);
			_tileCenterY = (int)(_centerPosition.Y / 32f);
			_startTileX = _tileCenterX - _lightTileRadius;
			_startTileY = _tileCenterY - _lightTileRadius;
			_endTileX = _tileCenterX + _lightTileRadius;
			_endTileY = _tileCenterY + _lightTileRadius;
			// Dimension 1 is columns (x) and dimension 0 is rows (y).
			_width = _localLightingData.GetLength(1);
			_height = _localLightingData.GetLength(0);
			_globalRect = new Rectangle(_startTileX * 32, _startTileY * 32, _width * 32, _height * 32);
			// The same area grown by 64 pixels, two tiles, on every side.
			_bufferedGlobalRect = new Rectangle(_globalRect.X - 64, _globalRect.Y - 64, _globalRect.Width + 128, _globalRect.Height + 128);
		}


		public void CalculateLightingData()
		{
			_calculateWhenOnScreen = true;
			CalculateAndTransferIfOnScreen();
		}

		/// <summary>
		/// Walks the Bresenham line from the center to one edge tile, writing the current level
		/// into each tile and dimming after each, until the level reaches zero or below.
		/// </summary>
		private void CalcLightPath(int tileCenterX, int tileCenterY, int destTileX, int destTileY, int startingLightLevel, int startTileX, int startTileY, int width, int height)
		{
			var points = GeomUtils.bresenham2d(tileCenterX, tileCenterY, destTileX, destTileY);
			// break down light level into chunks
			var curLightingLevel = startingLightLevel;
			// Falloff per open tile; e.g. 255 with radius 8 gives ceil(31.875) = 32, so light
			// crosses about eight open tiles, while each blocking tile costs a fixed 45.
			var dLight = (int)Math.Ceiling(((float)startingLightLevel / (float)_lightTileRadius));
			foreach (var point in points)
			{
				// Tiles occupied by the emitting prefab count as open, so the source does not
				// shade itself.
				if (_chunk._map.IsTileAllowLight(point.X, point.Y) || (_staticPrefabEmitter != null && _staticPrefabEmitter.IsTileOccupied(point.X, point.Y)))
				{
					// Transparent block allows light to keep going through
					var y = point.X - startTileX;
					// Here y is the column offset and x the row offset, matching the [row, column]
					// layout.
					var x = point.Y - startTileY;
					if (y >= 0 && y < width && x >= 0 && x < height)
					{
						_localLightingData[x, y] = (byte)curLightingLevel;
					}
					curLightingLevel -= dLight;
					if (curLightingLevel > 0) continue;
					return;
				}
				// Non-transparent block dims light faster
				// Light this tile, then keep going with less light
				{
					var y = point.X - startTileX;
					var x = point.Y - startTileY;
					if (y >= 0 && y < width && x >= 0 && x < height)
					{
						_localLightingData[x, y] = (byte)curLightingLevel;
					}
					curLightingLevel -= (45);
					if (curLightingLevel > 0) continue;
					return;
				}
			}
		}

		public void ClearLightingData()
		{
			Array.Clear(_localLightingData, 0, _localLightingData.Length);
		}

		/// <summary>
		/// Copies each local tile into the map grid, which holds Map._lightingSubdivisions cells
		/// per tile on each axis, writing a 2x2 block of cells for each tile.
		/// </summary>
		public void TransferLightingData(byte[,] existingLightingData, bool onlyTransferLighter)
		{
			var numRows = _chunk._map.GetNumRows();
			for (int x = 0; x < _width; x++)
			{
				for (int y = 0; y < _height; y++)
				{
					var curLightLevel = _localLightingData[y, x];
					var tileX = x + _startTileX;
					var tileY = y + _startTileY;
					// Columns wrap around the world width; rows never wrap and are skipped when
					// out of range.
					if (tileX < 0 || tileX >= _chunk._map.WORLD_GEN_WIDTH)
						tileX = MathUtils.LoopInt(_chunk._map.WORLD_GEN_WIDTH, tileX);
					var tileIndexX = tileX * Map._lightingSubdivisions;
					var tileIndexY = tileY * Map._lightingSubdivisions;
					if (tileIndexY < 0 || tileIndexY >= numRows * Map._lightingSubdivisions)
						continue;
					// The lighter-only test reads the map's _staticLightingData, the same array
					// CalculateAndTransferIfOnScreen passes in.
					var existingLightLevel = _chunk._map._staticLightingData[tileIndexY, tileIndexX];
					if (!onlyTransferLighter || curLightLevel > existingLightLevel)
					{
						if (tileY < 0 || tileY >= _chunk._map.WORLD_GEN_HEIGHT * 2)
							continue;
						// Update the 2x2 tiles
						// Subdivision 1
						existingLightingData[tileIndexY, tileIndexX] = curLightLevel;
						// Subdivision 2
						existingLightingData[tileIndexY + 1, tileIndexX] = curLightLevel;
						// Subdivision 3
						existingLightingData[tileIndexY, tileIndexX + 1] = curLightLevel;
						// Subdivision 4
						existingLightingData[tileIndexY + 1, tileIndexX + 1] = curLightLevel;
					}
				}
			}
		}

		/// <summary>
		/// Pixel bounds of the patch, used for the on-screen test.
		/// </summary>
		public Rectangle GlobalRect
		{
			get { return _globalRect; }
		}

		public Rectangle BufferedGlobalRect
		{
			get { return _bufferedGlobalRect; }
		}

		public IntPoint CenterTileLoc
		{
			get { return _centerTilePosition; }
		}

		public Vector2 CurGlobalCenter
		{
			get { return _centerPosition; }
		}
	}


	
}
