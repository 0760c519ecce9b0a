/*
 * Computes, stores and draws the map's light, and manages and draws the players standing on it.
 * Light lives in a byte grid, _lightingData, which is indexed [row, column] and has
 * _lightingSubdivisions cells per tile on each axis. Static sources are built per chunk. Dynamic
 * beams and rays write into the grid by keeping the higher of the old and new value. The draw
 * methods then overlay black with alpha 255 minus that value, so 255 means fully lit. Player
 * handling covers adding them, per-frame physics and update, layered drawing of players and
 * held-item effects, and nearest-player search.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Tiles;
using System.Collections.Generic;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.XML;
using SignsOfLife.Network;
using SignsOfLife.Utils;
using SignsOfLife.Prefabs;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Generators.Terrain;

namespace SignsOfLife.Maps
{
	partial class Map
	{
		/// <summary>
		/// Marches from origin toward the centre of tile (tileX, tileY) in steps of stepAmount
		/// pixels, starting at 255 light. Each step loses solidFalloff on a tile that blocks light
		/// and airFalloff on one that lets it through. The grid cell under each step keeps the
		/// larger of its value and the ray's light. The ray ends when light reaches 0, or when it
		/// leaves the map through the top or the bottom. For example, with solidFalloff 64, four
		/// solid steps take 255 to -1, which is clamped to 0, and the ray stops.
		/// </summary>
		private void NaiveLightRayToTile(Vector2 origin, int tileX, int tileY, int airFalloff, int solidFalloff, int stepAmount, ref byte[,] lightingData)
		{
			int light = 255;
			Vector2 lightCheckPos = origin;

			Vector2 targetPos = new Vector2(tileX * 32 + HALFTILE_OFFSET, tileY * 32 + HALFTILE_OFFSET);
			// With two subdivisions the target is halved into the same scale used for the lgx/lgy
			// cell lookups below.
			if (_lightingSubdivisions == 2)
			{
				targetPos /= 2f;
			}

			Vector2 targetVector = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(origin.X, origin.Y, targetPos.X, targetPos.Y));
			// This is the full lighting grid width, not half of it. It is used to wrap the column
			// index horizontally.
			int lightingArrayWidthHalf = (WORLD_GEN_WIDTH * _lightingSubdivisions);


			while (light > 0)
			{
				lightCheckPos += targetVector * stepAmount;

				//Check current TilePos
				int gx = (int)Math.Floor(lightCheckPos.X / 32f);
				// gx/gy stay in whole tiles for the IsTileAllowLight check, while lgx/lgy below
				// index the lighting grid.
				int gy = (int)(lightCheckPos.Y / 32f);

				//This means this tile is not generated and we can skip this ray
				if (gy >= WORLD_GEN_HEIGHT)
				{
					break;
				}

				int lgx = gx;
				int lgy = gy;
				int aboveAirTiles = 0; //This allows for solid tiles down to 8 shadow not 16 shadow along the top
				if (_lightingSubdivisions == 2)
				{
					lgx = (int)Math.Floor(lightCheckPos.X / (HALFTILE_OFFSET));
					lgy = (int)(lightCheckPos.Y / (HALFTILE_OFFSET));
					aboveAirTiles *= 2;
				}

				// The top of the map has no lighting rows, so a ray that climbs above row 0 is
				// finished.
				if (lgy < 0)
				{
					break;
				}

				if (!IsTileAllowLight(gx, gy))
				{
					light -= solidFalloff;
				}
				else
				{
					aboveAirTiles--;
					if (aboveAirTiles <= 0)
					{
						light -= airFalloff;
					}
				}

				// Clamping keeps the byte cast below from wrapping a negative value into a bright
				// one.
				if (light < 0)
				{
					light = 0;
				}

				// The lighting grid wraps horizontally, so a ray crossing the left or right edge
				// lands on the other side.
				int loopLightX = MathUtils.LoopInt(lightingArrayWidthHalf, lgx);
				if (light > lightingData[lgy, loopLightX])
				{
					lightingData[lgy, loopLightX] = (byte)light;
				}
			}
		}


		/// <summary>
		/// Registers a static light in the chunk containing centerPosition and returns it, or
		/// returns null when no chunk exists at that tile. The first instance only serves to
		/// compute CurGlobalCenter. The returned source is rebuilt around that center, has its
		/// lighting data calculated, and only then is added to the chunk.
		/// </summary>
		public NewStaticLightSource AddLightSource(Vector2 centerPosition, int tileRadius, StaticPrefab staticPrefabEmitter)
		{
			int atTileX = (int)Math.Floor(centerPosition.X / 32f);
			int atTileY = (int)Math.Floor(centerPosition.Y / 32f);

			Chunk atChunk = GetChunkAtTile(atTileX, atTileY);
			if (atChunk == null)
			{
				return null;
			}

			NewStaticLightSource staticLightSource = new NewStaticLightSource(atChunk, staticPrefabEmitter, centerPosition, tileRadius);
			staticLightSource = new NewStaticLightSource(atChunk, staticPrefabEmitter, staticLightSource.CurGlobalCenter, tileRadius);
			staticLightSource.CalculateLightingData();
			atChunk.AddNewStaticLightSource(staticLightSource);
			return staticLightSource;
		}

		/// <summary>
		/// Looks the chunk up again from the source's CenterTileLoc, so the source must still map
		/// to the chunk it was added to. Null sources and missing chunks are ignored.
		/// </summary>
		public void RemoveLightSource(NewStaticLightSource staticLightSource)
		{
			if (staticLightSource != null)
			{
				Chunk atChunk = GetChunkAtTile(staticLightSource.CenterTileLoc.X, staticLightSource.CenterTileLoc.Y);
				if (atChunk != null)
				{
					atChunk.RemoveNewStaticLightSource(staticLightSource);
				}
			}
		}

		/// <summary>
		/// Casts a cone of rays from pixel (posX, posY), one every two degrees of angleSpread. The
		/// cone is centred on centerRotation, which is shifted by -90 degrees and wrapped into
		/// 0..360. Each ray raises the grid cells it crosses to its current light, so overlapping
		/// lights never darken each other. For example, angleSpread 60 gives 30 steps of 2 degrees
		/// starting at centerRotation-30. Because i runs up to numRayCasts inclusive, that makes 31
		/// rays.
		/// </summary>
		public void pointLightDynamic(int posX, int posY, float centerRotation, float angleSpread, float range)
		{
			int mainX = posX;
			int mainY = posY;
			int tileX = posX / 32;
			int tileY = posY / 32;

			centerRotation -= 90;
			if (centerRotation < 0)
			{
				centerRotation += 360;
			}
			if (centerRotation > 360)
			{
				centerRotation -= 360;
			}
			int numRayCasts = (int)angleSpread / 2;
			float rayDiff = angleSpread / (float)numRayCasts;
			float currentRayAngle = centerRotation - (angleSpread / 2);


			// Step length and cell size are both divided by the subdivision count, so with good
			// lighting rays sample cells of half-tile size.
			int lightingStepAmount = (_lightingStepAmount / _lightingSubdivisions);
			int tileStepSize = 32 / _lightingSubdivisions;
			float maxRadius = range * (float)_lightingSubdivisions;
			float maxRadiusStep = range * 32f;

			double radialLimitScalePerc = 0.3;
			// radialLimitFull is 30% of the ray count, and the first rays up to it are dimmed.
			// radialLimitFade is derived from range, not from the ray count, so the range decides
			// where the trailing fade starts. For 30 rays and range 10 these are 9 and 27.
			int radialLimitFull = (int)Math.Floor((float)numRayCasts * radialLimitScalePerc);
			int radialLimitFade = (int)Math.Floor(numRayCasts - (range * radialLimitScalePerc));

			int maxSteps = (int)Math.Floor(maxRadiusStep / (float)lightingStepAmount);

			for (int i = 0; i <= numRayCasts; i++)
			{
				Vector2 stepVector = GeomUtils.angleDegToVector(currentRayAngle);
				int currentLight = 255;

				//Try slowly reducing light on the ends of the beam because it looks nicer
				if (i <= radialLimitFull)
				{
					// Ramps the leading edge: ray 0 gets 255*(1/9) = 28 when radialLimitFull is 9.
					// Rays near the limit can exceed 255 here, and the step loop clamps them.
					double reduce = ((double)(i + 1) / (double)radialLimitFull);
					currentLight = (int)Math.Floor((double)currentLight * reduce);
				}

				if (i >= radialLimitFade)
				{
					int offset = i - radialLimitFade;
					// Trailing fade: with radialLimitFade 27 and radialLimitFull 9, ray 30 keeps
					// 1-3/9 of its light, which is 170.
					double reduce = 1f - ((double)offset / (double)radialLimitFull);
					currentLight = (int)Math.Floor((double)currentLight * reduce);
				}

				for (int s = 0; s < maxSteps; s++)
				{
					float currentX = mainX + (stepVector.X * (float)(s * lightingStepAmount));
					float currentY = mainY + (stepVector.Y * (float)(s * lightingStepAmount));

					int currentTileX = (int)Math.Floor((double)currentX / (double)tileStepSize);
					int currentTileY = (int)Math.Floor((double)currentY / (double)tileStepSize);

					// The cell containing the light's own position is always set to full
					// brightness.
					if (currentTileX == tileX && currentTileY == tileY)
					{
						SetLightLevel(currentTileX, currentTileY, 255);
					}
					else
					{
						// Rows outside the grid are skipped but the ray keeps stepping, so it can
						// re-enter the map further along.
						if (currentTileY < 0 || currentTileY >= (WORLD_GEN_HEIGHT * _lightingSubdivisions))
						{
							continue;
						}

						if (!IsTileWalkable(currentTileX / _lightingSubdivisions, currentTileY / _lightingSubdivisions))
						{
							// A non-walkable tile divides the remaining light by 1.2 at every step
							// spent inside it, giving a gradual fade through walls.
							currentLight = (int)((float)currentLight / 1.2f);
							if (currentLight < 0)
							{
								currentLight = 0;
							}
							if (currentLight > 255)
							{
								currentLight = 255;
							}
						}
						else
						{
							// In open space the beam keeps full strength for its first half and
							// then loses 2*(int)(255/maxRadius) per step. With range 10 and one
							// subdivision that is 50 per step.
							if (((float)s / (float)maxSteps) >= 0.5f)
							{
								currentLight -= (int)(255f / maxRadius) * 2;
							}
							if (currentLight < 0)
							{
								currentLight = 0;
							}
							if (currentLight > 255)
							{
								currentLight = 255;
							}
						}

						int existingLight = GetLightLevel(currentTileX, currentTileY);
						if (currentLight > existingLight)
						{
							SetLightLevel(currentTileX, currentTileY, (byte)currentLight);
						}
						// A ray that has faded to zero stops, and the remaining steps are skipped.
						if (currentLight <= 0)
						{
							break;
						}
					}
				}
				currentRayAngle += rayDiff;
			}
		}


		/// <summary>
		/// Two subdivisions double the lighting grid resolution on each axis. Changing this value
		/// changes how every lighting index in this file is scaled.
		/// </summary>
		private static void UpdateLightingQuality()
		{
			if (GameInput.goodLighting)
			{
				_lightingSubdivisions = 2;
			}
			else
			{
				_lightingSubdivisions = 1;
			}
		}

		/// <summary>
		/// Runs the radius lights queued earlier, which are kept out of parallel code. Then it
		/// eases CloudDensity toward _nextCloudDensity at 0.01 per second of game time. Origins and
		/// ranges are parallel lists read by the same index, so they must be added in pairs. Both
		/// are cleared only after processing.
		/// </summary>
		private void UpdateDynamicLights(GameTime gameTime)
		{
			//Update delayed NaiveLighting that wouldve crashed if run in parallel
			int length = _delayedDynamicLightOrigins.Count;
			for (int i = 0; i < length; i++)
			{
				Vector2 origin = _delayedDynamicLightOrigins[i];
				float range = _delayedDynamicLightRanges[i];

				NaiveLightRadiusDynamic(origin, range);
			}
			if (CloudDensity < _nextCloudDensity)
			{
				CloudDensity += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f) * 0.01f;
			}
			else if (CloudDensity > _nextCloudDensity)
			{
				CloudDensity -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f) * 0.01f;
			}


			_delayedDynamicLightOrigins.Clear();
			_delayedDynamicLightRanges.Clear();
		}

		/// <summary>
		/// Draws the darkness overlay for the camera view plus LIGHTING_OVERDRAW_TILE_BUFFER tiles
		/// on each side, inside its own camera-transformed batch. Columns wrap around the map
		/// width, and rows are clamped to the map. Each lighting cell gets a black square with
		/// alpha 255 minus its light, and fully lit cells are not drawn at all.
		/// </summary>
		public void DrawLighting(SpriteBatch spriteBatch, Vector2 rtPos, int currentLightLevel)
		{
			Rectangle cameraBounds = SpaceGame.GetCamera().GetCameraViewRect();

			int xMin = (int)(cameraBounds.X / 32) - LIGHTING_OVERDRAW_TILE_BUFFER;
			int yMin = (int)(cameraBounds.Y / 32) - LIGHTING_OVERDRAW_TILE_BUFFER;
			int xMax = (int)((cameraBounds.X + cameraBounds.Width) / 32) + LIGHTING_OVERDRAW_TILE_BUFFER;
			int yMax = (int)((cameraBounds.Y + cameraBounds.Height) / 32) + LIGHTING_OVERDRAW_TILE_BUFFER;

			Color c = Color.Black;
			float scale = 1;
			byte ca = (byte)255;
			if (_lightingSubdivisions == 1)
			{
				// With one cell per tile the square is drawn twice as large, so a single cell
				// covers a whole tile.
				scale = 2f;
			}

			spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, SpaceGame.GetCamera().get_transformation());


			int rows = GetNumRows();
			int cols = GetNumCols();

			yMin = Math.Max(yMin, 0);
			yMax = Math.Min(yMax, GetNumRows() - 1);



			int skipTileLighting = TG_Old.GetSkipTilesLighting(MapGenType);
			for (int x = xMin; x <= xMax; x++)
			{
				int loopedX = MathUtils.LoopInt(cols, x);//for looping

				int lighting_highestBlock = _highestBlockData[loopedX];

				// While the local player is above the skip-tiles depth, the alternate
				// highest-block data decides where the surface starts.
				if (SpaceGame._playerEntity.Y / 32f < skipTileLighting)
				{
					lighting_highestBlock = _skipTilesHighestBlockData[loopedX];
				}

				for (int y = yMin; y <= yMax; y++)
				{

					if (y < rows)
					{
						//If we dont check this, I'm pretty sure the live on the left/right of the map is reduced light level
						Tile t3 = _modifiableBackgroundTiles[y, loopedX];
						// Where both background layers are empty (open sky), LightRectangle is
						// applied to the tile with a factor of 0.5.
						if (t3.IsAir())
						{
							Tile t = _permanentBackgroundTiles[y, loopedX];
							if (t.IsAir())
							{
								LightRectangle(new Rectangle(loopedX * 32, y * 32, 32, 32), 0.5f);
							}
						}

						// Draw position uses the unwrapped x, so tiles past the map edge appear at
						// their continued world position while data comes from loopedX.
						Vector2 loc = new Vector2(x * 32, y * 32);
						loc.X = (int)loc.X;
						loc.Y = (int)loc.Y;


						int lightingArrayCoordX = loopedX * _lightingSubdivisions;
						int lightingArrayCoordY = y * _lightingSubdivisions;

						for (int i = 0; i < _lightingSubdivisions; i++)
						{
							for (int j = 0; j < _lightingSubdivisions; j++)
							{
								if (y >= 0 && y < cols)
								{
									byte lightAmount = (byte)currentLightLevel;
									// At or below the surface, the lighting grid is used as is.
									// Above it, the ambient currentLightLevel acts as a floor that
									// brighter grid values may exceed.
									if (y >= lighting_highestBlock)
									{
										lightAmount = _lightingData[lightingArrayCoordY + j, lightingArrayCoordX + i];
									}
									else if (_lightingData[lightingArrayCoordY + j, lightingArrayCoordX + i] > (byte)currentLightLevel)
									{
										lightAmount = _lightingData[lightingArrayCoordY + j, lightingArrayCoordX + i];
									}

									// Alpha is 255 minus light, so light 255 gives alpha 0 and the
									// draw is skipped.
									c.A = (byte)(ca - lightAmount);
									if (c.A > 0)
									{
										spriteBatch.Draw(_blackSquare, loc + new Vector2(i * HALFTILE_OFFSET, j * HALFTILE_OFFSET), _blackSquare.Bounds, c, 0f, Vector2.Zero, scale * 2.0f, SpriteEffects.None, 0.0f);
									}

								}
							}
						}
					}
				}
			}
			spriteBatch.End();
		}


		/// <summary>
		/// Screen-space version of the overlay, drawn without the camera transform and positioned
		/// from rtPos, the screen size and the sub-tile scroll offset. One cell per tile draws a
		/// sub-rectangle of _tileSheet. Two cells per tile draws _blackSquare in 8-pixel steps.
		/// </summary>
		public void OldDrawLighting(SpriteBatch spriteBatch, Vector2 rtPos, int screenWidth, int screenHeight, int currentLightLevel)
		{
			int middleTileX = MathUtils.fastfloor(rtPos.X / 32.0f);
			int middleTileY = MathUtils.fastfloor(rtPos.Y / 32.0f);

			int screenHalfTilesX = MathUtils.fastfloor((((float)screenWidth / 2.0f) / 32.0f));
			int screenHalfTilesY = MathUtils.fastfloor((((float)screenHeight / 2.0f) / 32.0f));



			int fullTileScreenW = screenWidth / 32;
			int fullTileScreenH = screenHeight / 32;
			int drawOffsetX = 1;
			int drawOffsetY = 0;

			// Masking with 31 gives the pixels left over after whole tiles; for example, a width
			// of 1366 leaves 22, which shifts the draw by 11.
			int remainderX = screenWidth & (32 - 1);
			int remainderY = screenHeight & (32 - 1);

			// An even number of whole tiles has no centre tile, so one half-width is dropped. An
			// odd number instead shifts the draw by half a tile.
			if (fullTileScreenW % 2 == 0)
			{
				screenHalfTilesX--;
			}
			else
			{
				drawOffsetX = HALFTILE_OFFSET;
			}

			if (fullTileScreenH % 2 == 0)
			{
				screenHalfTilesY--;
			}
			else
			{
				drawOffsetY = HALFTILE_OFFSET;
			}

			drawOffsetX -= (remainderX / 2);
			drawOffsetY -= (remainderY / 2);

			int startTileX = middleTileX - screenHalfTilesX - 1;
			int startTileY = middleTileY - screenHalfTilesY - 1;
			int endTileX = middleTileX + screenHalfTilesX + 3; // 5 - (11 % 2)
			int endTileY = middleTileY + screenHalfTilesY + 2;// 4 - (9 % 2)

			startTileX *= _lightingSubdivisions;
			startTileY *= _lightingSubdivisions;
			endTileX *= _lightingSubdivisions;
			endTileY *= _lightingSubdivisions;


			int overflowX = 4; int overflowY = 4;

			float offsetTileX = (MathUtils.fastfloor(rtPos.X % 32.0f));
			float offsetTileY = (MathUtils.fastfloor(rtPos.Y % 32.0f));

			// The % operator keeps the sign of negative positions, so -5 becomes 27, the offset
			// inside the tile.
			if (offsetTileX < 0)
			{
				offsetTileX = 32 - Math.Abs(offsetTileX);
			}
			if (offsetTileY < 0)
			{
				offsetTileY = 32 - Math.Abs(offsetTileY);
			}


			int lightingX = -overflowX;
			int lightingY = -overflowY;

			//Correct offset
			lightingX--;
			lightingY--;
			lightingX += 2;
			lightingY += 2;


			int lightingStartX = lightingX;
			int lightingStartY = lightingY;

			// Extra offset per cell: 0 with one subdivision and 16 with two. It goes into
			// operableOffset, which is then halved.
			Vector2 subDrawSize = new Vector2((float)32 - ((float)32 / (float)_lightingSubdivisions), (float)32 - ((float)32 / (float)_lightingSubdivisions));

			float scale = (1.0f/ _lightingSubdivisions);

			int debugOverlapSubdivisionsX = endTileX + overflowX;
			int debugOverlapSubdivisionsY = endTileY + overflowY;


			Vector2 operableOffset = new Vector2(offsetTileX + drawOffsetX + subDrawSize.X, offsetTileY + drawOffsetY + subDrawSize.Y);
			Color LightColor = Color.White;

			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null);

			Vector2 offsetApplied = operableOffset / 2f;

			Rectangle srcLightRect = new Rectangle(12 * HALFTILE_OFFSET, 2 * HALFTILE_OFFSET, HALFTILE_OFFSET, HALFTILE_OFFSET);

			if (_lightingSubdivisions == 1)
			{
				overflowX = 1;
				overflowY = 1;

				lightingY--;

				int highest = 0;

				// Wrapped x indexes the lighting grid directly here because grid and tile columns
				// coincide with one subdivision.
				for (int x = startTileX - overflowX; x < debugOverlapSubdivisionsX; x++)
				{
					int loopedX = MathUtils.LoopInt(WORLD_GEN_WIDTH, x);//for looping
					highest = _highestBlockData[MathUtils.fastfloor(loopedX * ((float)1 / (float)1))];

					int skipTileLighting = TG_Old.GetSkipTilesLighting(MapGenType);
					if (rtPos.Y / 32.0f < skipTileLighting)
					{
						highest = _skipTilesHighestBlockData[MathUtils.fastfloor(loopedX * ((float)1 / (float)1))];
					}


					float drawX = lightingStartX * HALFTILE_OFFSET;
					drawX -= offsetApplied.X;
					drawX = (int)drawX;
					Vector2 drawOffset = new Vector2(drawX, 0);//left, top


					// lightingY counts screen rows from lightingStartY. It still advances for
					// skipped negative rows so later rows keep their screen position, and it
					// resets after each column.
					for (int y = startTileY - overflowY; y < debugOverlapSubdivisionsY; y++)
					{
						if (y < 0)
						{
							lightingY++;
							continue;
						}
						//Lighting math
						byte l = 0;

						int wrappedY = y;
						bool cont = true;
						if (wrappedY < WORLD_GEN_HEIGHT)
						{
							l = _lightingData[y, loopedX];
						}
						// Fully lit cells are not drawn.
						if (l >= 255)
						{
							cont = false;
						}


						if (cont)
						{
							float drawY = lightingY * HALFTILE_OFFSET;
							drawY -= offsetApplied.Y;
							drawY = (int)drawY;

							drawOffset.Y = drawY;

							// Above the surface the ambient level is a floor, as in DrawLighting.
							// Below it, or on row 0, the branches pick between grid light and
							// ambient level.
							if ((highest * scale) > y)
							{
								if (l > currentLightLevel)
								{
									LightColor.A = (byte)(255 - l);
									//Cant draw scaled
									spriteBatch.Draw(_tileSheet, drawOffset, srcLightRect, LightColor);
								}
								else
								{
									LightColor.A = (byte)(255 - currentLightLevel);
									spriteBatch.Draw(_tileSheet, drawOffset, srcLightRect, LightColor);
								}
							}
							else if (y > 0)
							{
								LightColor.A = (byte)(255 - l);
								spriteBatch.Draw(_tileSheet, drawOffset, srcLightRect, LightColor);
							}
							else
							{
								LightColor.A = (byte)(255 - currentLightLevel);
								spriteBatch.Draw(_tileSheet, drawOffset, srcLightRect, LightColor);
							}
						}
						lightingY++;
					}
					lightingStartX++;
					lightingY = lightingStartY;
				}
			}
			else if (_lightingSubdivisions == 2)
			{
				int realLightingWidth = (WORLD_GEN_WIDTH * _lightingSubdivisions);
				int realLightingHeight = (WORLD_GEN_HEIGHT * _lightingSubdivisions);
				//xof by 2 when doubling lighting because looking at bottom right "corner" aka top left of little square
				//yof by 1 when doubling lighting because looking at bottom right "corner" aka top left of little square
				for (int x = startTileX - overflowX; x < debugOverlapSubdivisionsX; x++)
				{
					// Columns wrap over the doubled grid width, and scale (0.5) maps a lighting
					// column back to its tile column for the highest-block lookup.
					int loopedX = MathUtils.LoopInt(realLightingWidth, x); //for looping
					int tmpFloor = (int)(loopedX * scale);
					int highest = _highestBlockData[tmpFloor]; //Dont subdivide loopedX here because we want actual highest loc
					int skipTileLighting = TG_Old.GetSkipTilesLighting(MapGenType);
					if (rtPos.Y / 32.0f < skipTileLighting)
					{
						highest = _skipTilesHighestBlockData[tmpFloor];
					}


					float drawX = lightingStartX * 8;
					drawX -= offsetApplied.X;
					drawX = (int)drawX;

					Vector2 drawOffset = new Vector2(drawX, 0);//left, top


					for (int y = startTileY - overflowY; y < debugOverlapSubdivisionsY; y++)
					{
						if (y < 0)
						{
							lightingY++;
							continue;
						}
						//NEW Lighting math
						byte l = 0;
						if (y < realLightingHeight)
						{
							l = _lightingData[y, loopedX];
						}
						if (l < 255)
						{
							float drawY = lightingY * 8;
							drawY -= offsetApplied.Y;
							drawY = (int)drawY;
							drawOffset.Y = drawY;

							// y*scale converts the lighting row to a tile row before comparing
							// with the surface height.
							if ((int)(y * scale) < highest)
							{
								if (l > currentLightLevel)
								{
									LightColor.A = (byte)(255 - l);
									//Cant draw scaled
									spriteBatch.Draw(_blackSquare, drawOffset, LightColor);
								}
								else
								{
									LightColor.A = (byte)(255 - currentLightLevel);
									spriteBatch.Draw(_blackSquare, drawOffset, LightColor);
								}
							}
							else if (y > 0)
							{
								LightColor.A = (byte)(255 - l);
								spriteBatch.Draw(_blackSquare, drawOffset, LightColor);
							}
							else
							{
								LightColor.A = (byte)(255 - currentLightLevel);
								spriteBatch.Draw(_blackSquare, drawOffset, LightColor);
							}
						}

						lightingY++;
					}
					lightingStartX++;
					lightingY = lightingStartY;
				}
			}
			spriteBatch.End();
		}


		/// <summary>
		/// Adds a player to this map. The local player gets the full screen as its ScreenBounds.
		/// The current chunk and the held item's map are set before AddedToMap, and inventory
		/// weight and recipes are refreshed after it. LastMapName is recorded only for maps that
		/// save to disk.
		/// </summary>
		public void AddPlayer(PlayerEntity playerEntity)
		{
			if (playerEntity == SpaceGame._playerEntity)
			{
				playerEntity.ScreenBounds.Width = SpaceGame.SCREEN_WIDTH;
				playerEntity.ScreenBounds.Height = SpaceGame.SCREEN_HEIGHT;
			}

			_players.Add(playerEntity);
			playerEntity.CurChunk = GetChunkAtPoint(playerEntity.GetGlobalCenter());
			if (playerEntity.HeldItem != null)
			{
				playerEntity.HeldItem._map = this;
			}

			if (SavesToDisk)
			{
				playerEntity.LastMapName = Name;
			}

			playerEntity.AddedToMap(this, true);
			playerEntity.GetInventory().CurItemWeight = playerEntity.GetInventory().CalculateWeight();
			playerEntity.Moved(this, false);

			//Update all recipes
			playerEntity.GetInventory().RecursivelyAddRecipeIfItemFound();
		}

		public void RemovePlayer(PlayerEntity playerEntity)
		{
			_players.Remove(playerEntity);
		}

		/// <summary>
		/// Updates each player. The count is read before the loop, so players added during an
		/// update wait for the next frame.
		/// </summary>
		private void UpdatePlayers(GameTime gameTime)
		{
			int length = _players.Count;
			for (int i = 0; i < length; i++)
			{
				PlayerEntity playerEntity = _players[i];

				// On a grav lift, gravity is skipped and IgnoreGravityThisUpdate is left set.
				// Otherwise the flag is consumed after this update.
				if (!playerEntity.Map.IsGravLiftAtPoint(playerEntity.CurGlobalCenter))
				{
					if (!playerEntity.GhostModeEnabled && !playerEntity.IgnoreGravityThisUpdate)
					{
						Physics.ApplyGravity(playerEntity, playerEntity._gravityMod);
					}
					playerEntity.IgnoreGravityThisUpdate = false;
				}

				playerEntity.Update(gameTime, this);

				Physics.ApplyFriction(playerEntity);

				//Respawn dead
				if (NetworkUtils.IsHost && playerEntity.IsDead)
				{
					playerEntity.IsDead = false;
					playerEntity.Respawned(true, Vector2.Zero, false);
				}
			}
		}

		/// <summary>
		/// Called in two passes: with drawOnlyCrouching true only crouched players are drawn, and
		/// with false only standing ones. Hidden players are skipped in both. _skipNextDraw is
		/// consumed only in the standing pass. A player with an active effect skips its own sprite,
		/// but its AIEntity is still drawn.
		/// </summary>
		public void DrawPlayers(SpriteBatch spriteBatch, GameTime gameTime, bool drawOnlyCrouching)
		{
			int length = _players.Count;
			for (int i = 0; i < length; i++)
			{
				PlayerEntity playerEntity = _players[i];
				if (playerEntity._hidden)
				{
					continue;
				}


				if (playerEntity._skipNextDraw && !drawOnlyCrouching)
				{
					playerEntity._skipNextDraw = false;
					continue;
				}

				if (drawOnlyCrouching)
				{
					if (playerEntity.isCrouched)
					{
						if (playerEntity._curEffect == null)
						{
							playerEntity.DrawInWorld(spriteBatch);
						}

						playerEntity.AIEntity.DrawInWorld(spriteBatch);
					}
				}
				else
				{
					if (!playerEntity.isCrouched)
					{
						if (playerEntity._curEffect == null)
						{
							playerEntity.DrawInWorld(spriteBatch);
						}

						playerEntity.AIEntity.DrawInWorld(spriteBatch);
					}
				}
			}
		}

		public void DrawPlayerWeaponEffectsUnderEntities(SpriteBatch spriteBatch)
		{
			int length = _players.Count;
			for (int i = 0; i < length; i++)
			{
				PlayerEntity playerEntity = _players[i];

				HeldItem heldItem = playerEntity.HeldItem;
				if (heldItem != null)
				{
					heldItem.DrawEffectUnderEntities(spriteBatch, playerEntity);
				}
			}
		}

		public void DrawPlayerWeaponEffectsUnderPlayer(SpriteBatch spriteBatch)
		{
			int length = _players.Count;
			for (int i = 0; i < length; i++)
			{
				PlayerEntity playerEntity = _players[i];

				HeldItem heldItem = playerEntity.HeldItem;
				if (heldItem != null)
				{
					heldItem.DrawEffectUnderPlayer(spriteBatch, playerEntity);
				}
			}
		}

		public void DrawPlayerWeaponEffects(SpriteBatch spriteBatch)
		{
			int length = _players.Count;
			for (int i = 0; i < length; i++)
			{
				PlayerEntity playerEntity = _players[i];

				HeldItem heldItem = playerEntity.HeldItem;
				if (heldItem != null)
				{
					heldItem.DrawEffect(spriteBatch, playerEntity);

					//Draw wrist items if holding different item
					if (playerEntity._grabLaser != null && heldItem != (HeldItem)playerEntity._grabLaser)
					{
						if (playerEntity._grabLaser.SuckingItemsCount > 0)
						{
							playerEntity._grabLaser.DrawEffect(spriteBatch, playerEntity);
						}
					}
					if (playerEntity._wristScanner != null && heldItem != (HeldItem)playerEntity._wristScanner)
					{
						if (playerEntity._mapToggledOn)
						{
							playerEntity._wristScanner.DrawEffect(spriteBatch, playerEntity);
						}
					}
				}
				else
				{
					if (playerEntity._grabLaser != null)
					{
						if (playerEntity._grabLaser.SuckingItemsCount > 0)
						{
							playerEntity._grabLaser.DrawEffect(spriteBatch, playerEntity);
						}
					}
					if (playerEntity._wristScanner != null)
					{
						if (playerEntity._mapToggledOn)
						{
							playerEntity._wristScanner.DrawEffect(spriteBatch, playerEntity);
						}
					}
				}

				if (playerEntity._previewTrajectoryPoints.Count > 0)
				{
					playerEntity.DrawTrajectories(spriteBatch);
				}
			}
		}

		/// <summary>
		/// Returns the closest player to location, or null when there are no players or, with
		/// checkLOS, none is visible. Line of sight is tested only for candidates closer than the
		/// current best, and the first player wins on equal distance.
		/// </summary>
		public PlayerEntity GetNearestPlayer(Vector2 location, bool checkLOS, StaticPrefab ignorePrefabInLOS = null)
		{
			float minDist = float.MaxValue;
			PlayerEntity nearestPlayer = null;

			foreach (PlayerEntity playerEntity in this.Players)
			{
				float dist = GeomUtils.distance(playerEntity.CurGlobalCenter, location);
				if (nearestPlayer == null || dist < minDist)
				{
					if (!checkLOS || IsLineOfSight(location, playerEntity.CurGlobalCenter, ignorePrefabInLOS, false))
					{
						nearestPlayer = playerEntity;
						minDist = dist;
					}
				}
			}

			return nearestPlayer;
		}

		/// <summary>
		/// Hands out the live list, not a copy.
		/// </summary>
		public List<PlayerEntity> Players { get => _players; set => _players = value; }

		public void DrawForegroundTiles(SpriteBatch spriteBatch, Vector2 rtPos, int screenWidth, int screenHeight)
		{
			DrawTiles(spriteBatch, ref _foregroundTiles, rtPos, screenWidth, screenHeight, Color.White, 0);
		}

		public void DrawModifiableBackgroundTiles(SpriteBatch spriteBatch, Vector2 rtPos, int screenWidth, int screenHeight)
		{
			// Background layers are tinted to 120 grey so they read darker than the foreground.
			Color tileColor = new Color(120, 120, 120);
			DrawTiles(spriteBatch, ref _modifiableBackgroundTiles, rtPos, screenWidth, screenHeight, tileColor, 1);
		}

		public void DrawPermanentBackgroundTiles(SpriteBatch spriteBatch, Vector2 rtPos, int screenWidth, int screenHeight)
		{
			Color tileColor = new Color(120, 120, 120);
			DrawTiles(spriteBatch, ref _permanentBackgroundTiles, rtPos, screenWidth, screenHeight, tileColor, 2);
		}

		/// <summary>
		/// Draws a tile layer around rtPos in three passes over the same wrapped range: tile
		/// bodies, then fringe, covering and overlay, then damage cracks. Expects a batch to be
		/// open on entry, because it ends it before the crack pass. It leaves a default batch open
		/// on return.
		/// </summary>
		public void DrawTiles(SpriteBatch spriteBatch, ref Tile[,] tiles, Vector2 rtPos, int screenWidth, int screenHeight, Color color, int layer)
		{
			for (int i = 0; i < 1; i++)
			{
				int px = (int)Math.Floor((double)rtPos.X / 32.0f);
				int py = (int)Math.Floor((double)rtPos.Y / 32.0f);

				int screenwidthHalfTile = (int)Math.Floor((double)((screenWidth / 2) / 32));
				int screenHeightHalfTile = (int)Math.Floor((double)((screenHeight / 2) / 32));

				int fullTileSizeW = screenWidth / 32;
				int fullTileSizeH = screenHeight / 32;
				if ((fullTileSizeW) % 2 == 0)
				{
					screenwidthHalfTile -= 1;
				}
				if ((fullTileSizeH) % 2 == 0)
				{
					screenHeightHalfTile -= 1;
				}

				// Extends the range two tiles before and three after the half-screen span so
				// partly visible edge tiles are drawn.
				int startTileX = px - screenwidthHalfTile - 2;
				int startTileY = py - screenHeightHalfTile - 2;
				int endTileX = px + screenwidthHalfTile + 3; // 5 - (11 % 2)
				int endTileY = py + screenHeightHalfTile + 3;// 4 - (9 % 2)

				int xIncrement = -1;
				int yIncrement = -1;

				xIncrement = -1;
				yIncrement = -1;

				for (int y = startTileY; y < endTileY; y++)
				{
					for (int x = startTileX; x < endTileX; x++)
					{
						int modX = x;
						if (x < 0)
						{
							modX = MathUtils.LoopInt(WORLD_GEN_WIDTH, x);
						}
						if (x >= WORLD_GEN_WIDTH)
						{
							modX = MathUtils.LoopInt(WORLD_GEN_WIDTH, x);
						}

						// Rows outside the map have no tiles, while columns simply wrap.
						if (y < 0 || y >= WORLD_GEN_HEIGHT)
						{
							xIncrement++;
							continue;
						}

						Tile t = tiles[y, modX];

						TileData tileConfigEntry = Config._tileConfigArray[t.TileDataID];

						if (t.IsAir())
						{
							xIncrement++;
							continue;
						}
						else if (t.TileID == 999)
						{
							xIncrement++;
							continue;
						}
						else if (tileConfigEntry.DrawBehindEntities == true)
						{
							xIncrement++;
							continue;
						}

						float drawFromPositionX = x * 32;
						float drawFromPositionY = y * 32;


						// Passes the unwrapped x, while the later passes pass modX.
						DrawTile(ref spriteBatch, x, y, drawFromPositionX, drawFromPositionY, t, tileConfigEntry, color, layer, ref tiles);

						xIncrement++;
					}
					xIncrement = -1;
					yIncrement++;
				}

				xIncrement = -1;
				yIncrement = -1;
				for (int y = startTileY; y < endTileY; y++)
				{
					for (int x = startTileX; x < endTileX; x++)
					{
						int modX = x;
						if (x < 0)
						{
							modX = MathUtils.LoopInt(WORLD_GEN_WIDTH, x);
						}
						if (x >= WORLD_GEN_WIDTH)
						{
							modX = MathUtils.LoopInt(WORLD_GEN_WIDTH, x);
						}
						if (y < 0 || y >= WORLD_GEN_HEIGHT)
						{
							xIncrement++;
							continue;
						}
						float drawFromPositionX = x * 32;
						float drawFromPositionY = y * 32;
						Tile t = tiles[y, modX];
						if (t.IsAir())
						{
							xIncrement++;
							continue;
						}

						DrawTileFringe(ref spriteBatch, ref tiles, modX, y, drawFromPositionX, drawFromPositionY, t, color);
						DrawTileCovering(ref spriteBatch, ref tiles, modX, y, drawFromPositionX, drawFromPositionY, t);
						t.DrawTileOverlay(ref spriteBatch, ref _oreTileSheet, this, drawFromPositionX, drawFromPositionY, modX, y, t, ref tiles);
						xIncrement++;
					}
					xIncrement = -1;
					yIncrement++;
				}
				spriteBatch.End();

				//Cracks
				BlendState blendState = new BlendState();
				blendState.AlphaSourceBlend = Blend.Zero;
				blendState.AlphaDestinationBlend = Blend.SourceColor;
				blendState.ColorSourceBlend = Blend.Zero;
				blendState.ColorDestinationBlend = Blend.SourceColor;
				blendState.ColorBlendFunction = BlendFunction.Add;
				spriteBatch.Begin(SpriteSortMode.Deferred, blendState, null, null, null, null, SpaceGame.GetCamera().get_transformation());
				xIncrement = -1;
				yIncrement = -1;
				for (int y = startTileY; y < endTileY; y++)
				{
					for (int x = startTileX; x < endTileX; x++)
					{
						int modX = x;
						if (x < 0)
						{
							modX = MathUtils.LoopInt(WORLD_GEN_WIDTH, x);
						}
						if (x >= WORLD_GEN_WIDTH)
						{
							modX = MathUtils.LoopInt(WORLD_GEN_WIDTH, x);
						}
						if (y < 0 || y >= WORLD_GEN_HEIGHT)
						{
							xIncrement++;
							continue;
						}
						float drawFromPositionX = x * 32;
						float drawFromPositionY = y * 32;
						Tile t = tiles[y, modX];
						// Cracks appear only on solid tiles whose Health is below 4.
						if (!t.IsAir() && t.Health < 4)
						{
							DrawTileDamage(ref spriteBatch, x, y, drawFromPositionX, drawFromPositionY, t, color);
						}
						xIncrement++;
					}
					xIncrement = -1;
					yIncrement++;
				}
			}


			spriteBatch.End();

			// Reopens a default batch for the caller.
			spriteBatch.Begin();
		}
	}

}
