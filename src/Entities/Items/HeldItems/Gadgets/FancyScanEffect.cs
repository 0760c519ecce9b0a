/*
 * Draws a pixelated scan overlay over one static prefab and reports when that structure has been
 * scanned. Each Update counts down a timeout, raises the scan level, and on the first call or any
 * level change rebuilds the tinted squares from the prefab's pixel colors. Higher levels use
 * smaller squares, so the overlay sharpens as the scan goes on. Structures already in the bestiary
 * jump straight to the top level and unlock their scan-acquired recipes. Unknown ones add
 * themselves to the bestiary when the timed scan completes.
 */
using SignsOfLife.Prefabs.StaticPrefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Text;
using SignsOfLife.Crafting;
using FontStashSharp;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
	class FancyScanEffect
	{
		private StaticPrefab _scanPrefab;
		/// <summary>
		/// Static, so every scan effect shares one pool, while each effect keeps its own _poolIndex
		/// into it.
		/// </summary>
		private static List<FancySubSquare> _pooledFancySubSquares = new List<FancySubSquare>();
		public bool IsDead;
		public double TimeoutRemainingMS = 100;
		private List<FancySubSquare> _activeSubSquares = new List<FancySubSquare>();
		private double _scanTimeMS = 0;
		private const int DEFAULT_SCAN_SIZE = 32;
		private int _scanLevel = 1;
		private int _maxScanLevel = 6;
		private bool _firstScan = true;
		public bool IsFinishedScanning = false;
		private int _poolIndex;


		public FancyScanEffect(StaticPrefab staticPrefab)
		{
			_scanPrefab = staticPrefab;
		}

		public void Update(GameTime gameTime)
		{
			TimeoutRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;

			// Once the countdown reaches zero, the effect is marked dead and stops updating its
			// scan.
			if (TimeoutRemainingMS <= 0)
			{
				IsDead = true;
				return;
			}

			// Saved so the grid below is rebuilt only when the level actually changes.
			int previousScanLevel = _scanLevel;

			// Check if structure is known already - If so, instantly scan.
			if (SpaceGame._hud._bestiary.GetScannedStructures().Contains(_scanPrefab.StaticPrefabType))
			{
				_scanLevel = _maxScanLevel;

				// Unlock recipes that are acquired by scanning this structure.
				foreach (Recipe recipe in Config.GetRecipes())
				{
					if (recipe.AcquireThroughScan && recipe.ResultItems[0].StaticPrefabType == _scanPrefab.StaticPrefabType)
					{
						SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
					}
				}

				IsFinishedScanning = true;
			}
			else
			{
				_scanTimeMS += gameTime.ElapsedGameTime.TotalMilliseconds;
				// Timed scans top out at level 5; the known-structure branch uses the field's
				// starting value of 6.
				_maxScanLevel = 5;
				// The level rises once per 250 ms, so 600 ms gives 1 + 2 = 3 and 1000 ms reaches
				// 5.
				_scanLevel = 1 + (int)(_scanTimeMS / 250d);

				if (_scanLevel >= _maxScanLevel)
				{
					_scanLevel = _maxScanLevel;
					IsFinishedScanning = true;
					SpaceGame._hud._bestiary.AddStructure(StaticPrefab.GetNewStaticPrefabByStaticPrefabType(_scanPrefab.StaticPrefabType));
				}
			}

			if (_firstScan || previousScanLevel != _scanLevel)
			{
				// Start from beginning.
				_firstScan = false;
				_activeSubSquares.Clear();
				_poolIndex = 0;

				// Integer division gives squares of 32, 16, 10, 8, 6 and 5 pixels for levels 1 to
				// 6.
				int gridSize = DEFAULT_SCAN_SIZE / _scanLevel;

				// Cells are aligned to world multiples of gridSize, and the right and bottom
				// bounds are inclusive. For example, X = 70 with gridSize 16 starts at cell 4,
				// which covers 64 to 79.
				int left = (int)(_scanPrefab.X / (gridSize));
				int top = (int)(_scanPrefab.Y / (gridSize));
				int right = (int)((_scanPrefab.X + _scanPrefab.Width) / (gridSize));
				int bottom = (int)((_scanPrefab.Y + _scanPrefab.Height) / (gridSize));
				int halfGrid = gridSize / 2;

				// Check pixels;
				for (int x = left; x <= right; x++)
				{
					for (int y = top; y <= bottom; y++)
					{
						var fancySubsquare = new FancySubSquare();
						fancySubsquare.X = x * gridSize;
						fancySubsquare.Y = y * gridSize;
						fancySubsquare.Width = gridSize;
						fancySubsquare.Height = gridSize;

						Vector2 pos = new Vector2(fancySubsquare.X + halfGrid, fancySubsquare.Y + halfGrid);
						// Each cell is sampled at its center, and fully transparent samples
						// produce no square.
						Color color = _scanPrefab.GetPixelColor(pos);
						if (color.A > 0)
						{
							fancySubsquare.Color = color;
							_activeSubSquares.Add(fancySubsquare);
						}
					}
				}
			}
		}

		// Return pooled subsquare.
		public FancySubSquare GetFancySubSquare()
		{
			// When the index passes the end of the shared list, a new square is appended to it;
			// otherwise the next existing entry is handed out.
			if (_pooledFancySubSquares.Count <= _poolIndex)
			{
				FancySubSquare temp = new FancySubSquare();
				_pooledFancySubSquares.Add(temp);
				_poolIndex++;
				return temp;
			}

			_poolIndex++;

			return _pooledFancySubSquares[_poolIndex - 1];
		}

		public void Draw(SpriteBatch spriteBatch)
		{
			var texture = Graphics._whiteSquare;
			var rect = new Rectangle(4, 4, 1, 1); // Grab opaque pixel in texture.

			// The 1x1 source texel is scaled by the current grid size, so each square fills its
			// whole cell.
			Vector2 maxSize = new Vector2((DEFAULT_SCAN_SIZE / _scanLevel));

			foreach (var square in _activeSubSquares)
			{
				if (square.Color != Color.Transparent)
				{
					spriteBatch.Draw(texture, new Vector2(square.X, square.Y), rect, Color.Lerp(square.Color, Color.Purple, 0.5f) * 1f, 0, Vector2.Zero, maxSize, SpriteEffects.None, 0f);
				}
			}
		}

		public void DrawText(SpriteBatch spriteBatch)
		{
			// The name label appears only once the scan has reached its top level.
			if (_scanLevel >= _maxScanLevel)
			{
				StringBuilder builder = new StringBuilder();
				builder.Append("[ ").Append(_scanPrefab.Name).Append(" ]");

				Graphics.DrawString(spriteBatch, builder.ToString(), _scanPrefab.GlobalCenter, DrawStringParams.Create(centered: true, textColor: Color.HotPink));
			}
		}

		public bool IsScanning(StaticPrefab staticPrefab)
		{
			if (staticPrefab == _scanPrefab)
			{
				return true;
			}

			return false;
		}

		public StaticPrefab GetScanningTarget()
		{
			return _scanPrefab;
		}
	}
}
