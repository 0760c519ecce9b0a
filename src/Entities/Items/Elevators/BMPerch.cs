/*
 * Elevator2 platform whose texture's top 50 pixels are drawn but left out of its size and bounds.
 * It has no buttons, and while the map is powered and it is locked in, it lights points along its
 * body and a glow above it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Audio;
using SignsOfLife.Particles;
using SignsOfLife.Entities.Player;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.Elevators
{
	internal class BMPerch : Elevator2
	{
		private Rectangle _fullBounds;

		public BMPerch ()
			: base ("bm2_perch", null, null, null)
		{
			NewInventoryItemType = InventoryItemType.BMPERCH;
			_fullBounds = ContentHandler.GetItemTextureBounds ("bm2_perch");
			// Only the lower part sets Width, Height and the corners; DrawInWorld draws the
			// cropped 50 rows back above.
			_spriteBounds = new Rectangle (_fullBounds.X, _fullBounds.Y + 50, _fullBounds.Width, _fullBounds.Height - 50);
			Width = _spriteBounds.Width;
			Height = _spriteBounds.Height;
			findCorners ();
			HasButtons = false;
		}

		private float distanceBetweenLights = 64;

		protected override void UpdateLights (GameTime gameTime)
		{
			if (_map != null && _map.IsPowered () && _lockedIn) {
				// Lights are spaced evenly: Width 200 gives 3 lights 50 apart at X+50, X+100 and
				// X+150, while anything under 64 wide gives none.
				int numLights = (int)(Width / distanceBetweenLights);
				int lightDistance = (Width / (numLights + 1));

				for (int i = 0; i < numLights; i++) {
					Vector2 lightPosition = new Vector2 (X + lightDistance + (i * lightDistance), Y + (2 * (Height / 3)));

					lightPosition.Y += VelY;

					_map.LightRadiusSimple (lightPosition, 3 + (3 * _graphicsAlpha));
				}

				_map.LightRadiusSimple (CurGlobalCenter + new Vector2 (0, -75), 24);
			}
		}

		public override void DrawInWorld (SpriteBatch spriteBatch)
		{
			float offX = _map.DetermineEntityLoopOffsetX ((Entity)this);
			float offY = VelY;
			spriteBatch.Draw (ga, new Vector2 (offX + DisplayPos.X, DisplayPos.Y + offY - 50), _fullBounds, Color.White * 1.0f, _rotation, Vector2.Zero, 1, SpriteEffects.None, 0);
		}
	}
}
