using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SignsOfLife.Maps;

namespace SignsOfLife
{
	/// <summary>
	/// Tile-based water: each cell holds a mass, where 1 is full and values slightly above 1 mean
	/// compressed water under a column.
	/// </summary>
	class OldFluid
	{
		/// <summary>
		/// Ordered by row, then column, so cells are processed top row first, left to right within
		/// a row.
		/// </summary>
		SortedSet<waterBlock> waterBlocks = new SortedSet<waterBlock>();

		private struct waterBlock : IComparable<waterBlock>
		{
			public int x;
			public int y;
			public waterBlock(int x, int y)
			{
				this.x = x;
				this.y = y;
			}

			public int CompareTo(waterBlock other)
			{
				if (this.y.CompareTo(other.y) == 0)
				{
					return this.x.CompareTo(other.x);
				}
				return this.y.CompareTo(other.y);
			}

		}

		private Map _gamemap;
		private Texture2D _watertexture;
		private Texture2D _animatedTexture;
		/// <summary>
		/// Indexed [row, column]. Update reads _mass and writes _newmass, then copies back, so
		/// flows inside one tick all read the same starting values.
		/// </summary>
		private float[,] _mass;
		private float[,] _newmass;
		public Vector2 _screenGameFieldPosition = new Vector2(0, 0);
		private const float MaxMass = 1.0f;
		private const float MaxCompress = 0.02f;
		private const float MinMass = 0.0001f;
		private const float MinFlow = 0.01f;
		private const float MaxSpeed = 1f;

		ContentManager content;
		private SpriteFont spriteFont;
		List<waterBlock> newBlocks;
		List<waterBlock> dryBlocks;

		int curanimframe = 0;
		private bool animdirup = true;
		private float timeBetweenAnimTicks = 100; //ms
		private float curTimeBetweenAnimTicks = 0;

		public OldFluid(Map m, Game g, Texture2D texture, Texture2D animatedTexture)
		{
			this.content = g.Content;

			this._watertexture = texture;
			this._animatedTexture = animatedTexture;

			this.spriteFont = content.Load<SpriteFont>("Font");

			this._gamemap = m;
			this._mass = new float[_gamemap.GetNumRows(),_gamemap.GetNumCols()];
			this._newmass = new float[_gamemap.GetNumRows(),_gamemap.GetNumCols()];
		}

		public static int TILE_WIDTH = 32;
		public static int TILE_HEIGHT = 32;

		/// <summary>
		/// Out-of-range rows and non-air tiles are ignored. A column one map width out on either
		/// side wraps to the other edge; anything further out would index outside the arrays.
		/// </summary>
		public void setFluidState(int tX, int tY, float val)
		{
			if (tY < 0 || tY >= this._gamemap.GetNumRows() || !this._gamemap.GetTileUnsafe(tX, tY).IsAir())
			{
				return;
			}
			//Wrap X position
			if (tX < 0)
			{
				waterBlocks.Add(new waterBlock(tX + this._gamemap.GetNumCols(), tY));
				this._mass[tY, this._gamemap.GetNumCols() + tX] = val;
				this._newmass[tY, this._gamemap.GetNumCols() + tX] = val;
			}
			else if (tX >= this._gamemap.GetNumCols())
			{
				waterBlocks.Add(new waterBlock(tX - this._gamemap.GetNumCols(), tY));
				this._mass[tY, tX - this._gamemap.GetNumCols()] = val;
				this._newmass[tY, tX - this._gamemap.GetNumCols()] = val;
			}
			else
			{
				waterBlocks.Add(new waterBlock(tX, tY));
				this._mass[tY, tX] = val;
				this._newmass[tY, tX] = val;
			}
		}

		public void Update(GameTime gameTime)
		{
			// Adds up milliseconds until 100 have passed, then steps the frame. The leftover time
			// is dropped rather than carried over.
			this.curTimeBetweenAnimTicks += gameTime.ElapsedGameTime.Milliseconds;
			if (this.curTimeBetweenAnimTicks >= this.timeBetweenAnimTicks)
			{
				this.curTimeBetweenAnimTicks = 0;
				// Steps the frame 0→4 and back, bouncing so the animation never jumps from the
				// last frame to the first.
				if (this.animdirup)
				{
					this.curanimframe++;
					if (this.curanimframe >= 4)
					{
						this.curanimframe = 4;
						this.animdirup = false;
					}
				}
				else
				{
					this.curanimframe--;
					if (this.curanimframe <= 0)
					{
						curanimframe = 0;
						this.animdirup = true;
					}
				}
			}

			// calculate and update
			float flow = 0;

			this.newBlocks = new List<waterBlock>();
			foreach (waterBlock wb in waterBlocks)
			{
				flow = 0;
				float massRemaining = this._mass[wb.y, wb.x];
				if (massRemaining <= 0)
				{
					continue;
				}

				// Custom push-only flow
				// bottom block
				if (this._gamemap.GetTileUnsafe(wb.x, wb.y + 1).IsAir())
				{
					flow = get_stable_state_b(massRemaining + this._mass[wb.y + 1, wb.x]) -
						   this._mass[wb.y + 1, wb.x];
					if (flow > MinFlow)
					{
						flow *= 0.5f;
					}
					// At most 1 unit and never more than this cell still holds moves per step.
					// Negative flow is clamped to 0, so water is only pushed out and never pulled
					// in.
					flow = constrain(flow, 0, System.Math.Min(1, massRemaining));
					this._newmass[wb.y, wb.x] -= flow;
					this._newmass[wb.y + 1, wb.x] += flow;
					// Targets are queued and added after the loop, because adding to waterBlocks
					// while iterating it would throw.
					newBlocks.Add(new waterBlock(wb.x, wb.y + 1));
					massRemaining -= flow;
				}


				if (massRemaining <= 0)
				{
					continue;
				}

				// Left

				if (wb.x != 0)
				{
					if (this._gamemap.GetTileUnsafe(wb.x - 1, wb.y).IsAir())
					{
						// Sideways flow evens out half the difference. It uses the cell's starting
						// mass, not massRemaining, and constrain caps it.
						flow = (this._mass[wb.y, wb.x] - this._mass[wb.y, wb.x - 1]) / 2;
						if (flow > MinFlow)
						{
							flow *= 0.5f;
						}
						flow = constrain(flow, 0, massRemaining);
						this._newmass[wb.y, wb.x] -= flow;
						this._newmass[wb.y, wb.x - 1] += flow;
						newBlocks.Add(new waterBlock(wb.x - 1, wb.y));
						massRemaining -= flow;
					}
				}

				if (massRemaining <= 0)
				{
					continue;
				}

				//Right
				if (wb.x != this._gamemap.GetNumCols() - 1)
				{
					if (this._gamemap.GetTileUnsafe(wb.x + 1, wb.y).IsAir())
					{
						flow = (this._mass[wb.y, wb.x] - this._mass[wb.y, wb.x + 1]) / 2;
						if (flow > MinFlow)
						{
							flow *= 0.5f;
						}
						flow = constrain(flow, 0, massRemaining);
						this._newmass[wb.y, wb.x] -= flow;
						this._newmass[wb.y, wb.x + 1] += flow;
						newBlocks.Add(new waterBlock(wb.x + 1, wb.y));
						massRemaining -= flow;
					}
				}

				if (massRemaining <= 0)
				{
					continue;
				}

				//top block
				if (this._gamemap.GetTileUnsafe(wb.x, wb.y - 1).IsAir())
				{
					// Moves only the mass above this cell's stable share upward, so this only
					// happens when the water is compressed.
					flow = massRemaining - get_stable_state_b(massRemaining + this._mass[wb.y - 1, wb.x]);
					if (flow > MinFlow)
					{
						flow *= 0.5f;
					}

					flow = constrain(flow, 0, System.Math.Min(1, massRemaining));
					this._newmass[wb.y, wb.x] -= flow;
					this._newmass[wb.y - 1, wb.x] += flow;
					newBlocks.Add(new waterBlock(wb.x, wb.y - 1));
					massRemaining -= flow;
				}
			}

			foreach (waterBlock wb in newBlocks)
			{
				waterBlocks.Add(wb);
			}

			// deal with remove blocks 
			dryBlocks = new List<waterBlock>();
			// Cells left with no mass drop out of the active set, but their mass is still copied
			// back first so the arrays stay consistent.
			foreach (waterBlock wb in waterBlocks)
			{
				if (this._newmass[wb.y, wb.x] <= 0)
				{
					dryBlocks.Add(wb);
				}
				this._mass[wb.y, wb.x] = this._newmass[wb.y, wb.x]; // Copy the new mass into the current mass
			}

			waterBlocks.ExceptWith(dryBlocks);

		}

		/// <summary>
		/// Stable mass for the lower of two stacked cells. Total ≤1 means the lower cell takes all
		/// of it. Up to 2.02 the lower cell holds slightly more than 1: for 1.5, that is
		/// (1+0.03)/1.02 ≈ 1.0098. Above that, it is half the total plus MaxCompress: for 3, that
		/// is 1.51.
		/// </summary>
		private float get_stable_state_b(float total_mass)
		{

			if (total_mass <= 1)
			{
				return 1;
			}
			else if (total_mass < 2 * 1.01f)
			{
				return (1 + total_mass * MaxCompress) / (1.02f);
			}
			else
			{
				return ((total_mass + MaxCompress) / 2);
			}
		}

		private float constrain(float value, float min, float max)
		{
			if (value < min)
			{
				return min;
			}
			else if (value > max)
			{
				return max;
			}

			return value;
		}

		/// <summary>
		/// Draws each water cell as a sprite scaled vertically by its fill level. When lines is set
		/// and the cell sits on a walkable tile, a widened sideways stream is drawn toward the
		/// nearest wall above it instead.
		/// </summary>
		public void draw(SpriteBatch spriteBatch, float rtPosX, float rtPosY, int rtWidth, int rtHeight, int screenWidth, int screenHeight, Map map, bool lines)
		{
			//Get the center position of where we are rendering from.	
			Vector2 renderCenterPosition = new Vector2(rtPosX + rtWidth * .5f, rtPosY + (rtHeight) * .5f);

			_screenGameFieldPosition.X = renderCenterPosition.X - screenWidth / 2f;
			_screenGameFieldPosition.Y = renderCenterPosition.Y - screenHeight / 2f;

			//Calculate the current starting tile based on the center position. Make sure to floor it so our tile count is always a whole number.
			int startingTileX = (int)System.Math.Floor(renderCenterPosition.X / TILE_WIDTH);
			int startingTileY = (int)System.Math.Floor(renderCenterPosition.Y / TILE_HEIGHT);

			//Get the approx center for our screen, again make sure this is always a whole number,
			int centerTilesX = (int)System.Math.Floor(screenWidth / 2 / (float)TILE_WIDTH);
			int centerTilesY = (int)System.Math.Floor(screenHeight / 2 / (float)TILE_HEIGHT);

			// Get the number of tiles we need to fill the screen.
			int numTilesX = screenWidth / TILE_WIDTH;
			int numTilesY = screenHeight / TILE_HEIGHT;

			//Calclulate offsets handling for odd numbers;
			int offsetX = 0;
			int offsetY = 0;
			// This is the leftover pixel count, not a flag. It shifts the grid by half the part of
			// a tile that doesn't fit.
			int isModScreenWidthZero = screenWidth % 32;
			int isModScreenHeightZero = screenHeight % 32;

			// With an even tile count no tile sits at the center, so one fewer tile is counted to
			// each side. With an odd count, a half-tile shift keeps a tile centered.
			if (numTilesX % 2 == 0)
			{
				centerTilesX -= 1;
			}
			else
			{
				offsetX = TILE_WIDTH / 2;
			}

			if (numTilesY % 2 == 0)
			{
				centerTilesY -= 1;
			}
			else
			{
				offsetY = TILE_HEIGHT / 2;
			}

			offsetX -= isModScreenWidthZero / 2;
			offsetY -= isModScreenHeightZero / 2;


			//Start, End ,X and Y
			// subtract 2 from end of start and add 3 to end of end so we don't get nothing on any screen sizes and don't draw missing data. 
			int startX = startingTileX - centerTilesX - 2;
			int startY = startingTileY - centerTilesY - 2;
			int endX = startingTileX + centerTilesX + 3;
			int endY = startingTileY + centerTilesY + 3;

			//This is our current position for scrolling purposes in pixels.
			float positionInMapX = (float)System.Math.Floor(renderCenterPosition.X % TILE_WIDTH);
			float positionInMapY = (float)System.Math.Floor(renderCenterPosition.Y % TILE_HEIGHT);

			// Make sure we handle the negative case so that it is not longer negative.
			if (positionInMapX < 0)
			{
				positionInMapX = TILE_WIDTH - System.Math.Abs(positionInMapX);
			}

			if (positionInMapY < 0)
			{
				positionInMapY = TILE_HEIGHT - System.Math.Abs(positionInMapY);
			}

			// Screen tile counters start at -1 so the first tile drawn starts one tile off-screen.
			// They advance even for cells that are skipped, so columns stay lined up.
			int x = -1;
			int y = -1;
			for (int cY = startY; cY < endY; cY++)
			{
				for (int cX = startX; cX < endX; cX++)
				{
					if (cX >= 0 && cX < this._gamemap.GetNumCols() && cY >= 0 && cY < this._gamemap.GetNumRows()) // Check bounds
					{
						float dX = this._mass[cY, cX];


						if (dX <= MinMass)
						{
							// Specks below MinMass are zeroed in _newmass during drawing, so they
							// disappear after the next Update copies the arrays.
							this._newmass[cY, cX] = 0; // remove teeny tiny bits of left over.
							x++;
							continue;
						}

						float thisX = (x * TILE_WIDTH) - (positionInMapX) - offsetX;

						float thisY = (y * TILE_HEIGHT) - (positionInMapY) - offsetY;


						if (dX > 1.0f)
						{
							dX = 1.0f; // Can't have more than 100% full
						}

						bool isbottomfluid = false;

						if (lines)
						{
							if (cY + 1 < map.GetNumRows() && map.IsTileWalkable(cX, cY + 1))
							{
								isbottomfluid = true;
							}
						}

						if (!isbottomfluid)
						{
							// Cells are drawn at least 5% high so tiny amounts stay visible.
							if (dX < 0.05f)
							{
								dX = 0.05f;
							}
							// The origin at the tile's bottom corner makes the vertical scale
							// shrink the sprite toward the floor.
							spriteBatch.Draw(this._watertexture, new Vector2(thisX + TILE_WIDTH, thisY + TILE_HEIGHT), new Rectangle(OldFluid.TILE_WIDTH * (this.curanimframe), 0, OldFluid.TILE_WIDTH, OldFluid.TILE_HEIGHT), Color.White, 0.0f, new Vector2(32, 32), new Vector2(1, dX), SpriteEffects.None, 0);
						}
						else if (cY - 1 >= 0 && cY + 1 < map.GetNumRows() && this._mass[cY - 1, cX] > OldFluid.MinMass && cX - 1 >= 0 && cX + 1 < map.GetNumCols())
						{
							if (dX < 0.05f)
							{
								dX = 0.05f;
							}

							int leftOrRight = 0;
							// Walks upward until either side has a non-walkable tile. If both
							// sides do in the same row, the right side wins.
							for (int test = cY; test >= 0 && leftOrRight == 0; test--)
							{

								if (cX - 1 >= 0 && !map.IsTileWalkable(cX - 1, test))
								{
									leftOrRight = -1;
								}
								if (cX + 1 < map.GetNumCols() && !map.IsTileWalkable(cX + 1, test))
								{
									leftOrRight = 1;
								}
							}
							if (leftOrRight == 1)
							{
								spriteBatch.Draw(this._watertexture, new Vector2(thisX + TILE_WIDTH, thisY + TILE_HEIGHT), new Rectangle(OldFluid.TILE_WIDTH * (this.curanimframe), 0, OldFluid.TILE_WIDTH, OldFluid.TILE_HEIGHT), Color.White, 0.0f, new Vector2(32, 11), new Vector2(3 * dX, 3), SpriteEffects.None, 0);
							}
							else if (leftOrRight == -1)
							{
								spriteBatch.Draw(this._watertexture, new Vector2(thisX - 32 + TILE_WIDTH, thisY + TILE_HEIGHT), new Rectangle(OldFluid.TILE_WIDTH * (this.curanimframe), 0, OldFluid.TILE_WIDTH, OldFluid.TILE_HEIGHT), Color.White, 0.0f, new Vector2(0, 11), new Vector2(3 * dX, 3), SpriteEffects.None, 0);
							}
						}
					}

					x++;

				}
				x = -1;
				y++;
			}



		}


		/// <summary>
		/// Draws the animated frame over every in-bounds visible tile, whatever its mass.
		/// </summary>
		public void drawAnimated(SpriteBatch spriteBatch, float rtPosX, float rtPosY, int rtWidth, int rtHeight, int screenWidth, int screenHeight, Map map)
		{
			//Get the center position of where we are rendering from.	
			Vector2 renderCenterPosition = new Vector2(rtPosX + rtWidth * .5f, rtPosY + (rtHeight) * .5f);

			_screenGameFieldPosition.X = renderCenterPosition.X - screenWidth / 2f;
			_screenGameFieldPosition.Y = renderCenterPosition.Y - screenHeight / 2f;

			//Calculate the current starting tile based on the center position. Make sure to floor it so our tile count is always a whole number.
			int startingTileX = (int)System.Math.Floor(renderCenterPosition.X / TILE_WIDTH);
			int startingTileY = (int)System.Math.Floor(renderCenterPosition.Y / TILE_HEIGHT);

			//Get the approx center for our screen, again make sure this is always a whole number,
			int centerTilesX = (int)System.Math.Floor(screenWidth / 2 / (float)TILE_WIDTH);
			int centerTilesY = (int)System.Math.Floor(screenHeight / 2 / (float)TILE_HEIGHT);

			// Get the number of tiles we need to fill the screen.
			int numTilesX = screenWidth / TILE_WIDTH;
			int numTilesY = screenHeight / TILE_HEIGHT;

			//Calclulate offsets handling for odd numbers;
			int offsetX = 0;
			int offsetY = 0;
			int isModScreenWidthZero = screenWidth % 32;
			int isModScreenHeightZero = screenHeight % 32;

			if (numTilesX % 2 == 0)
			{
				centerTilesX -= 1;
			}
			else
			{
				offsetX = TILE_WIDTH / 2;
			}

			if (numTilesY % 2 == 0)
			{
				centerTilesY -= 1;
			}
			else
			{
				offsetY = TILE_HEIGHT / 2;
			}

			offsetX -= isModScreenWidthZero / 2;
			offsetY -= isModScreenHeightZero / 2;


			//Start, End ,X and Y
			// subtract 2 from end of start and add 3 to end of end so we don't get nothing on any screen sizes and don't draw missing data. 
			int startX = startingTileX - centerTilesX - 2;
			int startY = startingTileY - centerTilesY - 2;
			int endX = startingTileX + centerTilesX + 3;
			int endY = startingTileY + centerTilesY + 3;

			//This is our current position for scrolling purposes in pixels.
			float positionInMapX = (float)System.Math.Floor(renderCenterPosition.X % TILE_WIDTH);
			float positionInMapY = (float)System.Math.Floor(renderCenterPosition.Y % TILE_HEIGHT);

			// Make sure we handle the negative case so that it is not longer negative.
			if (positionInMapX < 0)
			{
				positionInMapX = TILE_WIDTH - System.Math.Abs(positionInMapX);
			}

			if (positionInMapY < 0)
			{
				positionInMapY = TILE_HEIGHT - System.Math.Abs(positionInMapY);
			}

			int x = -1;
			int y = -1;
			for (int cY = startY; cY < endY; cY++)
			{
				for (int cX = startX; cX < endX; cX++)
				{
					if (cX >= 0 && cX < this._gamemap.GetNumCols() && cY >= 0 && cY < this._gamemap.GetNumRows()) // Check bounds
					{
						float thisX = (x * TILE_WIDTH) - (positionInMapX) - offsetX;

						float thisY = (y * TILE_HEIGHT) - (positionInMapY) - offsetY;
						spriteBatch.Draw(this._animatedTexture, new Vector2(thisX, thisY), new Rectangle(this.curanimframe * TILE_WIDTH, 0, TILE_WIDTH, TILE_HEIGHT), Color.White);
					}

					x++;

				}
				x = -1;
				y++;
			}
		}
	}
}
