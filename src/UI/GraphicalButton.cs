/*
 * A clickable sprite-sheet button that picks one of up to six sprite regions from its active flag
 * and its depressed, selected and hover state, draws it relative to a parent position, and raises
 * Pressed when a click completes. Input arrives in one of two ways: UpdateNew polls GameInput's
 * current and previous mouse states each frame, while MouseMove, MouseDown and MouseUp take input
 * passed in by a caller. Both paths mark the button depressed when a press starts inside
 * IsAtPoint's hit area, and fire only if the release also lands inside. Update clears _selected
 * and _blinking, and UpdateNew clears _selected, so a caller must set either flag after the update
 * and before Draw for it to show.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FontStashSharp;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;

namespace SignsOfLife.UI
{
	class GraphicalButton
	{
		/// <summary>
		/// Raised through OnButtonPressed after a press and release that both land inside the hit
		/// area.
		/// </summary>
		public event ButtonPressedHandler Pressed;


		private Texture2D _texture;
		/// <summary>
		/// Regions a constructor does not look up stay Rectangle.Empty; for example, the
		/// four-sprite constructor leaves all hover regions empty.
		/// </summary>
		private Rectangle _inactiveSpriteBounds = Rectangle.Empty;
		private Rectangle _inactiveDepressedSpriteBounds = Rectangle.Empty;
		private Rectangle _inactiveHoverSpriteBounds = Rectangle.Empty;
		private Rectangle _activeSpriteBounds = Rectangle.Empty;
		private Rectangle _activeDepressedSpriteBounds = Rectangle.Empty;
		private Rectangle _activeHoverSpriteBounds = Rectangle.Empty;
		/// <summary>
		/// Only the hover-aware constructors set this; while it is false, Draw never picks a hover
		/// region for the main sprite.
		/// </summary>
		private bool _hasHover;
		private Vector2 _position;
		private bool _active;
		/// <summary>
		/// Set when a press starts inside the hit area and cleared on any tracked release; it also
		/// selects the depressed sprite and shifts the label by _labelDepressedOffset.
		/// </summary>
		public bool _buttonDepressed = false;
		public bool _hovering = false;
		public bool _blinking = false;
		/// <summary>
		/// Draws the depressed sprite without a press; it lasts only until the next update clears
		/// it.
		/// </summary>
		public bool _selected;
		/// <summary>
		/// The region chosen at construction; it is never reassigned, so Width, Height and the
		/// hit-area size come from it and not from the sprite being drawn.
		/// </summary>
		private Rectangle _curBounds;
		/// <summary>
		/// Hit area in unscaled sprite pixels, relative to the button position; X and Y start at 0
		/// and the size is copied from _curBounds.
		/// </summary>
		public Rectangle _collisionClippingRect = new Rectangle(0, 0, 0, 0);
		private Vector2 _scale = new Vector2(1f, 1f);
		public string Name;
		public bool AllowRightClick;
		private string _label;
		private Color _labelColor = Color.Cyan;
		private Color _labelInactiveColor = new Color(0, 153, 255);
		private SpriteFontBase _spriteFont;
		public float Rotation;

		public bool FlipHorizontally;
		public int DataInt;

		public IntPoint _labelDepressedOffset = new IntPoint(4, -1);
		public IntPoint _labelOffset = new IntPoint(-1, 1);

		public bool Visible = true;
		/// <summary>
		/// Multiplied into every draw tint; the container-aware UpdateNew resets it to 1 on each
		/// call.
		/// </summary>
		public float _overrideAlpha = 1.0f;

		/// <summary>
		/// Hover-aware constructor with a custom scale; the hit area and Width/Height come from the
		/// inactive depressed region, not the normal one.
		/// </summary>
		public GraphicalButton(Vector2 position,
						string spriteSheetPath,
						string spriteSheetMapPath,
						string inactiveName,
						string inactiveDepressedName,
						string inactiveHoverName,
						string activeName,
						string activeDepressedName,
						string activeHoverName,
						Vector2 scale)
		{
			_position = position;
			_hasHover = true;
			if (inactiveName != null)
			{
				_inactiveSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, inactiveName);
			}
			_inactiveDepressedSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, inactiveDepressedName);
			_inactiveHoverSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, inactiveHoverName);
			// Both normal-sprite lookups are guarded by inactiveName, so a null inactiveName
			// leaves both normal regions empty.
			if (inactiveName != null)
			{
				_activeSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, activeName);
			}
			_activeDepressedSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, activeDepressedName);
			_activeHoverSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, activeHoverName);

			_curBounds = _inactiveDepressedSpriteBounds;

			_collisionClippingRect.Width = _curBounds.Width;
			_collisionClippingRect.Height = _curBounds.Height;

			_texture = ContentHandler.GetTexture(spriteSheetPath);
			_scale = scale;
		}
		/// <summary>
		/// Same as the scaled constructor, except that _scale stays at its (1, 1) default.
		/// </summary>
		public GraphicalButton(Vector2 position,
						string spriteSheetPath,
						string spriteSheetMapPath,
						string inactiveName,
						string inactiveDepressedName,
						string inactiveHoverName,
						string activeName,
						string activeDepressedName,
						string activeHoverName)
		{
			_position = position;
			_hasHover = true;
			if (inactiveName != null)
			{
				_inactiveSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, inactiveName);
			}
			_inactiveDepressedSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, inactiveDepressedName);
			_inactiveHoverSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, inactiveHoverName);
			if (inactiveName != null)
			{
				_activeSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, activeName);
			}
			_activeDepressedSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, activeDepressedName);
			_activeHoverSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, activeHoverName);

			_curBounds = _inactiveDepressedSpriteBounds;

			_collisionClippingRect.Width = _curBounds.Width;
			_collisionClippingRect.Height = _curBounds.Height;

			
			_texture = ContentHandler.GetTexture(spriteSheetPath);
		}

		/// <summary>
		/// Four-sprite constructor without hover; _hasHover stays false, and the hit area is sized
		/// from the inactive normal region.
		/// </summary>
		public GraphicalButton(Vector2 position,
						string spriteSheetPath,
						string spriteSheetMapPath,
						string inactiveName,
						string inactiveDepressedName,
						string activeName,
						string activeDepressedName)
		{
			_position = position;
			_inactiveSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, inactiveName);
			_inactiveDepressedSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, inactiveDepressedName);
			_activeSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, activeName);
			_activeDepressedSpriteBounds = ContentHandler.GetCompiledRectangle(spriteSheetMapPath, activeDepressedName);

			_curBounds = _inactiveSpriteBounds;

			_collisionClippingRect.Width = _curBounds.Width;
			_collisionClippingRect.Height = _curBounds.Height;


			_texture = ContentHandler.GetTexture(spriteSheetPath);
		}

		/// <summary>
		/// Tracks hover only and never handles clicks.
		/// </summary>
		public void Update(GameTime gameTime, float localMouseX, float localMouseY)
		{
			_hovering = false;
			_blinking = false;

			if (IsAtPoint(localMouseX, localMouseY))
			{
				_hovering = true;
			}

			_selected = false;
		}

		/// <summary>
		/// Processes input only when no item detail lies under the mouse and the draggable UI
		/// element at the mouse is containerIn. Otherwise it drops hover, a press in progress and
		/// selection, so a covered button cannot be clicked.
		/// </summary>
		public void UpdateNew(GameTime gameTime, float parentPosX, float parentPosY, Container containerIn)
		{
			_overrideAlpha = 1.0f;
			if (SpaceGame._hud.GetItemDetailAtPoint((int)GameInput._currentMouseState.X, (int)GameInput._currentMouseState.Y, SpaceGame._hud, SpaceGame._playerEntity._map) == null && SpaceGame._hud.getDraggableUIElementAtPoint((int)GameInput._currentMouseState.X, (int)GameInput._currentMouseState.Y) == containerIn)
            {
				UpdateNew(gameTime, parentPosX, parentPosY);
			}
			else
            {
				_hovering = false;
				_buttonDepressed = false;
				_selected = false;
			}
		}

		public void UpdateNew(GameTime gameTime, float parentPosX, float parentPosY)
		{
			// Converts the screen mouse position into parent-local coordinates: a mouse at (120,
			// 80) with a parent at (100, 50) gives (20, 30).
			float localMouseX = GameInput._currentMouseState.X - parentPosX;
			float localMouseY = GameInput._currentMouseState.Y - parentPosY;
			_hovering = false;

			if (IsAtPoint(localMouseX, localMouseY))
			{
				_hovering = true;
			}

			// Edge detection: the button counts as pressed only on the frame the button goes down,
			// so holding it over the button does nothing more.
			if (GameInput._currentMouseState.LeftButton == ButtonState.Pressed && GameInput._oldMouseState.LeftButton != ButtonState.Pressed && IsAtPoint(localMouseX, localMouseY))
			{
				_buttonDepressed = true;
			}

			if (AllowRightClick && GameInput._currentMouseState.RightButton == ButtonState.Pressed && GameInput._oldMouseState.RightButton != ButtonState.Pressed && IsAtPoint(localMouseX, localMouseY))
			{
				_buttonDepressed = true;
			}

			// On the release edge, Pressed fires only if the press began on this button and the
			// mouse is still inside; dragging off before releasing cancels the click.
			if (GameInput._currentMouseState.LeftButton == ButtonState.Released && GameInput._oldMouseState.LeftButton == ButtonState.Pressed)
			{
				if (_buttonDepressed && IsAtPoint(localMouseX, localMouseY))
				{
					OnButtonPressed(System.EventArgs.Empty);
				}
				_buttonDepressed = false;
			}

			// A right release is handled only with AllowRightClick; a left release clears a
			// right-started press as well.
			if (AllowRightClick && GameInput._currentMouseState.RightButton == ButtonState.Released && GameInput._oldMouseState.RightButton == ButtonState.Pressed)
			{
				if (_buttonDepressed && IsAtPoint(localMouseX, localMouseY))
				{
					OnButtonPressed(System.EventArgs.Empty);
				}
				_buttonDepressed = false;
			}

			_selected = false;
		}

		/// <summary>
		/// The draw position adds the origin back because sprites rotate and flip around their
		/// centre. For a 40×20 region with X = 10, a scale vector of 1, parentX = 100 and _scale =
		/// 1, the sprite draws at 130 with origin 20, which puts its left edge at 110.
		/// </summary>
		public void Draw(SpriteBatch spriteBatch, float parentX, float parentY, float alpha = 1.0f)
		{
			SpriteEffects effects = SpriteEffects.None;
			if (FlipHorizontally)
			{
				effects = SpriteEffects.FlipHorizontally;
			}
			if (_active)
			{
				Rectangle spriteRect = Rectangle.Empty;
				// Priority is depressed or selected first, then hover (only with _hasHover), then
				// the normal sprite.
				if (_buttonDepressed || _selected)
				{
					//Draw Active Depressed Sprite
					spriteRect = _activeDepressedSpriteBounds;
				}
				else if (_hovering && _hasHover)
				{
					//Draw Active Hover Sprite
					spriteRect = _activeHoverSpriteBounds;
				}
				else
				{
					//Draw Active Normal Sprite
					spriteRect = _activeSpriteBounds;
				}
				// Integer division: a 41-pixel-wide region gets an origin of 20.
				Vector2 origin = new Vector2(spriteRect.Width / 2, spriteRect.Height / 2);
				spriteBatch.Draw(
					_texture,
					new Vector2(X * UIElement.UIELEMENT_SCALE_VECTOR.X + parentX + origin.X, Y * UIElement.UIELEMENT_SCALE_VECTOR.Y + parentY + origin.Y),
					spriteRect,
					Color.White * _overrideAlpha * alpha,
					Rotation,
					origin,
					_scale,
					effects,
					0f
				);
			}
			else
			{
				Rectangle spriteRect = Rectangle.Empty;
				if (_buttonDepressed || _selected)
				{
					//Draw Inactive Depressed Sprite
					spriteRect = _inactiveDepressedSpriteBounds;
				}
				else if (_hovering && _hasHover)
				{
					//Draw Inactive Hover Sprite
					spriteRect = _inactiveHoverSpriteBounds;
				}
				else
				{
					//Draw Inactive Normal Sprite
					spriteRect = _inactiveSpriteBounds;
				}
				Vector2 origin = new Vector2(spriteRect.Width / 2, spriteRect.Height / 2);
				spriteBatch.Draw(
					_texture,
					new Vector2(X * UIElement.UIELEMENT_SCALE_VECTOR.X + parentX + origin.X, Y * UIElement.UIELEMENT_SCALE_VECTOR.Y + parentY + origin.Y),
					spriteRect,
					Color.White * _overrideAlpha * alpha,
					Rotation,
					origin,
					_scale,
					effects,
					0f
				);
			}
			// Overlays the inactive hover region on top of the base sprite, faded by
			// NewHUD._blinkAlpha.
			if (_blinking)
			{
				Rectangle spriteRect = _inactiveHoverSpriteBounds;
				Vector2 origin = new Vector2(spriteRect.Width / 2, spriteRect.Height / 2);
				spriteBatch.Draw(
					_texture,
					new Vector2(X * UIElement.UIELEMENT_SCALE_VECTOR.X + parentX + origin.X, Y * UIElement.UIELEMENT_SCALE_VECTOR.Y + parentY + origin.Y),
					spriteRect,
					Color.White * NewHUD._blinkAlpha * _overrideAlpha * alpha,
					Rotation,
					origin,
					_scale,
					effects,
					0f
				);
			}

			// The label is centred using Width/2 and Height/2 from _curBounds, which _scale and
			// the UI scale vector do not affect, and then shifted by the overall offset and, while
			// pressed, by the depressed offset.
			if (_label != null)
			{
				int xOffset = 0;
				int yOffset = 0;
				if (_buttonDepressed)
				{
					xOffset = _labelDepressedOffset.X;
					yOffset = _labelDepressedOffset.Y;
				}
				int overallXOffset = _labelOffset.X;
				int overallYOffset = _labelOffset.Y;
				Color cyanLabelColor = _labelColor;
				// Inactive buttons use the colour passed to SetLabel as inactiveColor.
				if (!_active)
				{
					cyanLabelColor = _labelInactiveColor;
				}
				Graphics.DrawString(spriteBatch, _label, new Vector2(X * UIElement.UIELEMENT_SCALE_VECTOR.X + parentX + Width / 2 + xOffset + overallXOffset, Y * UIElement.UIELEMENT_SCALE_VECTOR.Y + parentY + Height / 2 + yOffset + overallYOffset), DrawStringParams.Create(cyanLabelColor, _spriteFont, true, ""));
			}
		}

		/// <summary>
		/// Uses strict comparisons, so the edges miss. With X = 10, a scale vector of 1, a clipping
		/// rect of (0, 0, 40, 20) and _scale = 1, x must lie strictly between 10 and 50.
		/// </summary>
		public bool IsAtPoint(float localMouseX, float localMouseY)
		{
			if (localMouseX > X * UIElement.UIELEMENT_SCALE_VECTOR.X + _collisionClippingRect.X * _scale.X &&
			localMouseY > Y * UIElement.UIELEMENT_SCALE_VECTOR.Y + _collisionClippingRect.Y * _scale.Y &&
			localMouseX < X * UIElement.UIELEMENT_SCALE_VECTOR.X + _collisionClippingRect.X * _scale.X + _collisionClippingRect.Width * _scale.X &&
			localMouseY < Y * UIElement.UIELEMENT_SCALE_VECTOR.Y + _collisionClippingRect.Y * _scale.Y + _collisionClippingRect.Height * _scale.Y)
			{
				//then the mouse is within this GUIButton
				return true;
			}
			return false;
		}

		/// <summary>
		/// The event-driven counterparts to UpdateNew; the caller supplies parent-local
		/// coordinates.
		/// </summary>
		public void MouseMove(float localMouseX, float localMouseY)
		{
			_hovering = IsAtPoint(localMouseX, localMouseY);
		}

		public void MouseDown(float localMouseX, float localMouseY)
		{
			if (IsAtPoint(localMouseX, localMouseY))
			{
				_buttonDepressed = true;
			}
		}

		public void MouseUp(float localMouseX, float localMouseY)
		{
			// Clears the depressed state before testing the position, so a release outside cancels
			// without firing.
			if (_buttonDepressed)
			{
				_buttonDepressed = false;
				if (IsAtPoint(localMouseX, localMouseY))
				{
					OnButtonPressed(System.EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The null check covers the case with no subscribers.
		/// </summary>
		protected virtual void OnButtonPressed(EventArgs e)
		{
			if (Pressed != null)
				Pressed(this, e);
		}

		/// <summary>
		/// The label is drawn only once this sets it to a non-null string.
		/// </summary>
		public void SetLabel(string label, Color labelColor, Color inactiveColor, SpriteFontBase spriteFont)
		{
			_spriteFont = spriteFont;
			_label = label;
			_labelColor = labelColor;
			_labelInactiveColor = inactiveColor;
		}

		public bool Active
		{
			get { return _active; }
			set { _active = value; }
		}

		public float X
		{
			get { return _position.X; }
			set { _position.X = value; }
		}

		public float Y
		{
			get { return _position.Y; }
			set { _position.Y = value; }
		}

		/// <summary>
		/// Reports the unscaled size of the construction-time region, not the scaled size on
		/// screen.
		/// </summary>
		public int Width
		{
			get { return _curBounds.Width; }
		}

		public int Height
		{
			get { return _curBounds.Height; }
		}
	}
}
