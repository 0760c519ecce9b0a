/*
 * Shows a help window with a scrollable, categorized list of help entries on the left, a details
 * pane on the right for the selected entry's text, and a search text strip along the top. Entries
 * come in either as objects or as keys resolved through Config.HelpDataByKeyDict, and each added
 * entry is written to a shared list, a label lookup and the list box together. Each frame, Update
 * turns the screen mouse into gump-local coordinates and passes them to every button and text box.
 * MousePressed turns a click on a list line into a category toggle or a selection that fills the
 * details pane and search text. Draw renders the backdrop, a nine-slice search box and the two
 * text boxes, then the buttons and heading, and both Update and Draw stop early while the window
 * is hidden.
 */
using System;
using System.Collections.Generic;
using FontStashSharp;
using SignsOfLife.Crafting;
using SignsOfLife.Entities.Items;
using SignsOfLife.UI.Containers;
using SignsOfLife.XML;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SignsOfLife.UI.Gumps {
	class GUMP_HelpMenu : Container {
		/// <summary>
		/// Sprite sheet and its rectangle map for the arrow, collapse and expand buttons and the
		/// block sprite; each button looks up its named frames through the map path.
		/// </summary>
		private static string _spriteSheetPath = "SpriteSheets/Gumps/gump_craftingCompiled";
		private static string _spriteSheetMapPath = "SpriteSheets/Gumps/gump_craftingDict";
		public static List<string> AllCategories = new List<string>();

		/// <summary>
		/// Search box in gump-local pixels, used both for the focus hit test in Update and for the
		/// drawn box and text in Draw, so moving it moves both.
		/// </summary>
		private static Rectangle _searchBoxLocalRect = new Rectangle(294, 53, 289, 22);
		private static Rectangle _itemDisplayBounds = new Rectangle(407, 56, 137, 144);
		/// <summary>
		/// Center of the item display area: X = 407 + 137/2 = 407 + 68 = 475 and Y = 56 + 144/2 =
		/// 56 + 72 = 128, using integer division before the values become floats.
		/// </summary>
		private Vector2 _itemDisplayCenter = new Vector2(_itemDisplayBounds.X + _itemDisplayBounds.Width/2, _itemDisplayBounds.Y + _itemDisplayBounds.Height/2);
		private Rectangle _creatureDisplayBounds = new Rectangle(297, 82, 283, 136);
		/// <summary>
		/// Both list scroll rectangles are also passed to the entry list box constructor, so the
		/// arrow buttons and the box's own scroll regions share coordinates.
		/// </summary>
		private static Rectangle _scrollUpBounds = new Rectangle(264, 50, 22, 22);
		private static Rectangle _scrollDownBounds = new Rectangle(264, 371, 22, 22);
		private static Rectangle _detailsScrollUpBounds = new Rectangle(558, 76, 22, 22);
		private static Rectangle _detailsScrollDownBounds = new Rectangle(558, 371, 22, 22);
		private static Vector2 _minimizePos = new Vector2(680, 28);
		/// <summary>
		/// Static, so every instance of this menu shares the list of added entries, while the label
		/// lookup below belongs to each instance; AddEntry fills both and Reset clears both.
		/// </summary>
		private static List<HelpData> _helpDatas = new List<HelpData>();
		/// <summary>
		/// Maps the text of a clicked list line back to its entry; keys are labels, so two entries
		/// with the same label cannot both be stored.
		/// </summary>
		private Dictionary<string, HelpData> _helpDataByLabel = new Dictionary<string, HelpData>();
		private static Texture2D _uiTexture;
		/// <summary>
		/// HUD sprite sheet and its map, the source of the background pieces used by
		/// DrawBoxWithBackground.
		/// </summary>
		private static string _textureMapPath = "SpriteSheets/hudSpriteSheetMap";
		private static string _compiledTexturePath = "SpriteSheets/hudSpriteSheet";
		/// <summary>
		/// Pieces of a nine-slice frame cut from the HUD sheet and trimmed in the constructor;
		/// corners are drawn unscaled and the rest are stretched.
		/// </summary>
		private Rectangle _backgroundBottomHorizBounds;
		private Rectangle _backgroundBottomLeftCornerBounds;
		private Rectangle _backgroundBottomRightCornerBounds;
		private Rectangle _backgroundLeftVertBounds;
		private Rectangle _backgroundRightVertBounds;
		private Rectangle _backgroundSquareBounds;
		private Rectangle _backgroundTopHorizBounds;
		private Rectangle _backgroundTopLeftCornerBounds;
		private Rectangle _backgroundTopRightCornerBounds;
		private int _chatLineIndex;
		public HelpBox _creatureTextBox;
		private GraphicalButton _scrollDownButton;

		private GraphicalButton _scrollUpButton;
		private GraphicalButton _detailsScrollDownButton;
		private GraphicalButton _detailsScrollUpButton;
		private RecipeBox _searchRecipeBox;
		/// <summary>
		/// Text shown in the search box; MousePressed sets it to the label of the entry that was
		/// clicked.
		/// </summary>
		public string _searchString = "";
		public List<Recipe> _recipes = new List<Recipe>();
		public Recipe _selectedRecipe;
		private int _textLineHeight;
		private Texture2D _UITexture;
		/// <summary>
		/// Set by a fresh left click inside the search box; any other fresh left click, or any
		/// scroll wheel movement, clears it.
		/// </summary>
		public bool SearchHasFocus;
		private Rectangle _blockBounds;
		public TextBox _detailsTextBox;
		private GraphicalButton _collapseAllButton;
		private GraphicalButton _expandAllButton;

		public GUMP_HelpMenu(int posX, int posY)
			: base(posX, posY, ContentHandler.GetTexture("Sprites/Gumps/helpMenuGump"), new Rectangle(0, 0, 709, 411)) {
			_titleBoxStart = new Vector2(44, 15);
			_iconDisplayBounds = ContentHandler.GetCompiledRectangle(_simpleSpriteSheetMapPath, "icon_help");

			_detailsTextBox = new TextBox(new Rectangle(297, 82, 264, 310), new Rectangle(561, 79, 22, 21), new Rectangle(561, 374, 22, 21), new Rectangle(561, 82, 22, 316), new Rectangle(561, 100, 22, 274),
								true);

			// Line height in pixels, taken from the Y size of a sample string measured in the
			// default sprite font.
			_textLineHeight = (int)ContentHandler.SpriteFont.MeasureString("Butts").Y;
			_UITexture = ContentHandler.GetTexture(_compiledTexturePath);

			_backgroundTopLeftCornerBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, "backgroundTopLeftCorner");
			_backgroundTopRightCornerBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, "backgroundTopRightCorner");
			_backgroundBottomLeftCornerBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, "backgroundBottomLeftCorner");
			_backgroundBottomRightCornerBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, "backgroundBottomRightCorner");
			_backgroundLeftVertBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, "backgroundLeftVert");
			// Edge pieces lose one pixel at each end along the direction they are stretched, and
			// the fill square loses one on every side, so only the inner pixels of each piece get
			// scaled.
			_backgroundLeftVertBounds.Y += 1;
			_backgroundLeftVertBounds.Height -= 2;
			_backgroundRightVertBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, "backgroundRightVert");
			_backgroundRightVertBounds.Y += 1;
			_backgroundRightVertBounds.Height -= 2;
			_backgroundTopHorizBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, "backgroundTopHoriz");
			_backgroundTopHorizBounds.X += 1;
			_backgroundTopHorizBounds.Width -= 2;
			_backgroundBottomHorizBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, "backgroundBottomHoriz");
			_backgroundBottomHorizBounds.X += 1;
			_backgroundBottomHorizBounds.Width -= 2;
			_backgroundSquareBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, "backgroundSquare");
			_backgroundSquareBounds.X += 1;
			_backgroundSquareBounds.Width -= 2;
			_backgroundSquareBounds.Y += 1;
			_backgroundSquareBounds.Height -= 2;

			// Entry list on the left; it receives the list scroll rectangles so that its scroll
			// areas line up with _scrollUpButton and _scrollDownButton.
			_creatureTextBox = new HelpBox(new Rectangle(19, 56, 248, 336), _scrollUpBounds, _scrollDownBounds, new Rectangle(267, 53, 22, 342), new Rectangle(267, 74, 22, 300), true);

			_uiTexture = ContentHandler.GetTexture(_spriteSheetPath);
			_blockBounds = ContentHandler.GetCompiledRectangle(_spriteSheetMapPath, "crafting_menu_materialSlotInactive");

			_scrollUpButton = new GraphicalButton(new Vector2(_scrollUpBounds.X, _scrollUpBounds.Y), _spriteSheetPath, _spriteSheetMapPath,
												"upArrow_big", "upArrow_press_big", "upArrow_hover_big", "upArrow_big", "upArrow_press_big", "upArrow_hover_big");
			_scrollDownButton = new GraphicalButton(new Vector2(_scrollDownBounds.X, _scrollDownBounds.Y), _spriteSheetPath, _spriteSheetMapPath,
												"downArrow_big", "downArrow_press_big", "downArrow_hover_big", "downArrow_big", "downArrow_press_big", "downArrow_hover_big");

			_detailsScrollUpButton = new GraphicalButton(new Vector2(_detailsScrollUpBounds.X, _detailsScrollUpBounds.Y), _spriteSheetPath, _spriteSheetMapPath,
												"upArrow_big", "upArrow_press_big", "upArrow_hover_big", "upArrow_big", "upArrow_press_big", "upArrow_hover_big");
			_detailsScrollDownButton = new GraphicalButton(new Vector2(_detailsScrollDownBounds.X, _detailsScrollDownBounds.Y), _spriteSheetPath,
														_spriteSheetMapPath, "downArrow_big", "downArrow_press_big", "downArrow_hover_big", "downArrow_big",
														"downArrow_press_big", "downArrow_hover_big");

			_minimizeButton = new GraphicalButton(new Vector2(548, 3), _simpleSpriteSheetPath, _simpleSpriteSheetMapPath, "button_min_simple",
												"button_min_simple_press", "button_min_simple_hover", "button_min_simple", "button_min_simple_press", "button_min_simple_hover", UIELEMENT_SCALE_VECTOR);


			// Tooltip regions use gump-local rectangles built from each button's position and
			// size, the same coordinate space the buttons receive for mouse input.
			_minimizeButton.Pressed += MinimizeButtonPressed;
			_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));


			// Starts hidden, and the container features for organizing, looting and shifting items
			// are switched off.
			Hidden = true;
			HasOrganizeButton = false;
			HasLootAllButton = false;
			AllowShiftItems = false;

			Rectangle collapseAllBounds = ContentHandler.GetCompiledRectangle(_spriteSheetMapPath, "collapseAll");
			// The collapse button sits 8 pixels to the right of the measured Help heading and is
			// centered on the middle of the title bar; with a mid height of 20 and a button height
			// of 16, for example, its Y is 15 + 10 - 8 = 17.
			int headingWidth = GetHeadingWidth("Help", null, _iconDisplayBounds);

			Vector2 lastStart = new Vector2(_titleBoxStart.X + headingWidth + 8, _titleBoxStart.Y + _titleBoxMidBounds.Height/2);

			_collapseAllButton = new GraphicalButton(new Vector2(lastStart.X, lastStart.Y - collapseAllBounds.Height/2),
												_spriteSheetPath, _spriteSheetMapPath, "collapseAll", "collapseAll_press", "collapseAll_hover", "collapseAll", "collapseAll_press", "collapseAll_hover");
			_collapseAllButton.Pressed += CollapseAllButtonPressed;
			_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_collapseAllButton.X, (int)_collapseAllButton.Y, _collapseAllButton.Width, _collapseAllButton.Height),
												TooltipRegionType.COLLAPSE_ALL));

			// The expand button follows the collapse button's sprite width plus another 8 pixels,
			// on the same center line.
			lastStart.X += collapseAllBounds.Width+8;

			Rectangle expandAllBounds = ContentHandler.GetCompiledRectangle(_spriteSheetMapPath, "expandAll");

			_expandAllButton = new GraphicalButton(new Vector2(lastStart.X, lastStart.Y - expandAllBounds.Height/2),
												_spriteSheetPath, _spriteSheetMapPath, "expandAll", "expandAll_press", "expandAll_hover", "expandAll", "expandAll_press", "expandAll_hover");
			_expandAllButton.Pressed += ExpandAllButtonPressed;
			_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_expandAllButton.X, (int)_expandAllButton.Y, _expandAllButton.Width, _expandAllButton.Height),
												TooltipRegionType.EXPAND_ALL));

		}

		/// <summary>
		/// Returns the shared static list itself, not a copy, so any change the caller makes
		/// affects this menu.
		/// </summary>
		public List<HelpData> GetHelpData() {
			return _helpDatas;
		}

		/// <summary>
		/// Adds an entry only once, with List.Contains deciding by the entry's equality, and only
		/// then is the entry passed to the list box, the shared list and the label map in that
		/// order. A different entry whose label is already in use makes Dictionary.Add throw after
		/// the list box and the list have already taken it.
		/// </summary>
		public void AddEntry(HelpData helpData, bool openCategory = false) {
			if(!_helpDatas.Contains(helpData)) {
				_creatureTextBox.AddHelpEntry(helpData, true);
				_helpDatas.Add(helpData);
				_helpDataByLabel.Add(helpData._label, helpData);
			}
		}

	    /// <summary>
	    /// Looks the key up in Config.HelpDataByKeyDict; unknown keys are ignored without any
	    /// error.
	    /// </summary>
	    public void AddEntry(string helpDataKey, bool openCategory = false) {
			if(Config.HelpDataByKeyDict.ContainsKey(helpDataKey)) {
				HelpData helpData = Config.HelpDataByKeyDict[helpDataKey];
				AddEntry(helpData, openCategory);
			}
	    }

		/// <summary>
		/// Empties the shared entry list, this instance's label map and the list box; the details
		/// pane keeps its current text.
		/// </summary>
		public void Reset() {
			_helpDatas.Clear();
			_helpDataByLabel.Clear();
			_creatureTextBox.Clear();
		}

		/// <summary>
		/// Replaces the details pane contents with the entry's help text; the cast selects the
		/// SpriteFontBase overload of AddChatLine.
		/// </summary>
		public void UpdateDescription(HelpData helpData) {
			_detailsTextBox.Clear();
			_detailsTextBox.AddChatLine(helpData._helpText, (SpriteFontBase)null);
		}

		/// <summary>
		/// Sets the font on both text boxes and then lets each one react to it, whereas
		/// HandlePossibleFontChange below only asks them to recheck.
		/// </summary>
		public void SetBasicFont(SpriteFontBase spriteFont) {
			_creatureTextBox.SetFont(spriteFont);
			_creatureTextBox.HandlePossibleFontChange();
			_detailsTextBox.SetFont(spriteFont);
			_detailsTextBox.HandlePossibleFontChange();
		}

		public void HandlePossibleFontChange() {
			_creatureTextBox.HandlePossibleFontChange();
			_detailsTextBox.HandlePossibleFontChange();
		}

		/// <summary>
		/// Base logic runs even while hidden, then the method stops. Otherwise the gump's X and Y
		/// are subtracted from the mouse to give the local coordinates that every child Update
		/// expects.
		/// </summary>
		public override void Update(GameTime gameTime, Hud hud) {
			base.Update(gameTime, hud);
			if(Hidden) {
				return;
			}

			float localMouseX = GameInput._currentMouseState.X - X;
			float localMouseY = GameInput._currentMouseState.Y - Y;

			_expandAllButton.Update(gameTime, localMouseX, localMouseY);
			_collapseAllButton.Update(gameTime, localMouseX, localMouseY);
			// Focus changes only on the frame the left button goes down. Each such click clears
			// focus, which returns only when the click lands strictly inside the search box; for
			// whole pixels that means X from 295 to 582, since the box starts at 294 with width
			// 289.
			if(GameInput._currentMouseState.LeftButton == ButtonState.Pressed &&
				GameInput._oldMouseState.LeftButton != ButtonState.Pressed) {
				SearchHasFocus = false;
				if(localMouseX > _searchBoxLocalRect.X && localMouseX < _searchBoxLocalRect.X + _searchBoxLocalRect.Width &&
					localMouseY > _searchBoxLocalRect.Y && localMouseY < _searchBoxLocalRect.Y + _searchBoxLocalRect.Height) {
					SearchHasFocus = true;
				}
			}

			// Any scroll wheel movement also drops focus, even when no click happens.
			if(GameInput._currentMouseState.ScrollWheelValue != GameInput._oldMouseState.ScrollWheelValue) {
				SearchHasFocus = false;
			}

			_creatureTextBox.Update(gameTime, localMouseX, localMouseY);
			_detailsTextBox.Update(gameTime, localMouseX, localMouseY);


			_scrollUpButton.Update(gameTime, localMouseX, localMouseY);
			_scrollDownButton.Update(gameTime, localMouseX, localMouseY);
			_detailsScrollUpButton.Update(gameTime, localMouseX, localMouseY);
			_detailsScrollDownButton.Update(gameTime, localMouseX, localMouseY);
		}

		/// <summary>
		/// Draws a nine-slice box. The fill square goes first, scaled by the box size minus the
		/// corner sizes, then the four corners unscaled, then the top and bottom edges scaled only
		/// across and the left and right edges scaled only down. For the search box the fill's
		/// horizontal factor is 289 minus the two top corner widths.
		/// </summary>
		private void DrawBoxWithBackground(SpriteBatch spriteBatch, int x, int y, int width, int height) {
			spriteBatch.Draw(_UITexture, new Vector2(x + _backgroundTopLeftCornerBounds.Width, y + _backgroundTopLeftCornerBounds.Height), _backgroundSquareBounds,
							Color.White, 0f,
							Vector2.Zero, new Vector2(width - _backgroundTopLeftCornerBounds.Width - _backgroundTopRightCornerBounds.Width,
								height - _backgroundTopLeftCornerBounds.Height - _backgroundBottomLeftCornerBounds.Height),
							SpriteEffects.None, 0);

			spriteBatch.Draw(_UITexture, new Vector2(x, y), _backgroundTopLeftCornerBounds, Color.White);
			spriteBatch.Draw(_UITexture, new Vector2(x + width - _backgroundTopRightCornerBounds.Width, y), _backgroundTopRightCornerBounds, Color.White);
			spriteBatch.Draw(_UITexture, new Vector2(x, y + height - _backgroundBottomLeftCornerBounds.Height), _backgroundBottomLeftCornerBounds,
							Color.White);
			spriteBatch.Draw(_UITexture, new Vector2(x + width - _backgroundBottomRightCornerBounds.Width, y + height - _backgroundBottomRightCornerBounds.Height),
							_backgroundBottomRightCornerBounds, Color.White);

			spriteBatch.Draw(_UITexture, new Vector2(x + _backgroundTopLeftCornerBounds.Width, y), _backgroundTopHorizBounds,
							Color.White, 0f, Vector2.Zero, new Vector2(width - _backgroundTopLeftCornerBounds.Width - _backgroundTopRightCornerBounds.Width, 1), SpriteEffects.None, 0);
			spriteBatch.Draw(_UITexture, new Vector2(x + _backgroundTopLeftCornerBounds.Width, y + height - _backgroundBottomHorizBounds.Height),
							_backgroundBottomHorizBounds,
							Color.White, 0f, Vector2.Zero, new Vector2(width - _backgroundTopLeftCornerBounds.Width - _backgroundTopRightCornerBounds.Width, 1), SpriteEffects.None, 0);

			spriteBatch.Draw(_UITexture, new Vector2(x, y + _backgroundTopLeftCornerBounds.Height), _backgroundLeftVertBounds,
							Color.White, 0f, Vector2.Zero, new Vector2(1, height - _backgroundTopLeftCornerBounds.Height - _backgroundBottomLeftCornerBounds.Height),
							SpriteEffects.None, 0);
			spriteBatch.Draw(_UITexture, new Vector2(x + width - _backgroundRightVertBounds.Width, y + _backgroundTopLeftCornerBounds.Height), _backgroundRightVertBounds,
							Color.White, 0f, Vector2.Zero, new Vector2(1, height - _backgroundTopLeftCornerBounds.Height - _backgroundBottomLeftCornerBounds.Height),
							SpriteEffects.None, 0);
		}

		/// <summary>
		/// Drawing uses two sprite batches: the backdrop, search box and search text come first,
		/// the batch ends while both text boxes draw, and a second batch holds the buttons, labels
		/// and heading.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected) {
			if(Hidden) {
				return;
			}

			spriteBatch.Begin();

			spriteBatch.Draw(_texture, new Vector2(X, Y), _spriteBounds, Color.White);

			DrawBoxWithBackground(spriteBatch, (int)X + _searchBoxLocalRect.X, (int)Y + _searchBoxLocalRect.Y, _searchBoxLocalRect.Width,
								_searchBoxLocalRect.Height);


			string drawString = _searchString;

			// A bar is appended as a cursor only while the search box has focus and the HUD's
			// visibility timer is above zero, so it blinks with that timer.
			if(SearchHasFocus && SpaceGame._hud._lineThingVisibleTime > 0) {
				drawString += "|";
			}
			// Text starts 3 pixels to the right of and 2 pixels below the box's top-left corner.
			Graphics.DrawString(spriteBatch,
							drawString, new Vector2(3 + X + _searchBoxLocalRect.X, Y + _searchBoxLocalRect.Y + 2),
							DrawStringParams.Create(Color.Cyan, ContentHandler.SpriteFontMedium));

			spriteBatch.End();

			_creatureTextBox.Draw(spriteBatch, new Vector2(X, Y));
			_detailsTextBox.Draw(spriteBatch, new Vector2(X, Y));

			spriteBatch.Begin();

			_scrollUpButton.Draw(spriteBatch, X, Y);
			_scrollDownButton.Draw(spriteBatch, X, Y);
			_detailsScrollUpButton.Draw(spriteBatch, X, Y);
			_detailsScrollDownButton.Draw(spriteBatch, X, Y);
			_expandAllButton.Draw(spriteBatch, X, Y);
			_collapseAllButton.Draw(spriteBatch, X, Y);
			if(_minimizeButton != null) {
				_minimizeButton.Draw(spriteBatch, X, Y);
			}

			DrawLabels(spriteBatch);

			DrawLabel(spriteBatch, "Help", null, _iconDisplayBounds);

			spriteBatch.End();
		}

		private void ExpandAllButtonPressed(object sender, EventArgs e) {
			ExpandAllCategories();
		}

		private void CollapseAllButtonPressed(object sender, EventArgs e) {
			CollapseAllCategories();
		}

		/// <summary>
		/// The base class runs first, then every child gets the same gump-local coordinates so that
		/// all hover states stay in step.
		/// </summary>
		public override void MouseMove(float localMouseX, float localMouseY) {
			base.MouseMove(localMouseX, localMouseY);
			_creatureTextBox.MouseMove(localMouseX, localMouseY);
			_detailsTextBox.MouseMove(localMouseX, localMouseY);
			_scrollUpButton.MouseMove(localMouseX, localMouseY);
			_scrollDownButton.MouseMove(localMouseX, localMouseY);
			_detailsScrollUpButton.MouseMove(localMouseX, localMouseY);
			_detailsScrollDownButton.MouseMove(localMouseX, localMouseY);
			_expandAllButton.MouseMove(localMouseX, localMouseY);
			_collapseAllButton.MouseMove(localMouseX, localMouseY);
		}

		/// <summary>
		/// Buttons and text boxes receive the press first; only after that is a hit on a list line
		/// resolved.
		/// </summary>
		public override void MousePressed(float localMouseX, float localMouseY) {
			base.MousePressed(localMouseX, localMouseY);
			_creatureTextBox.MousePressed(localMouseX, localMouseY);
			_detailsTextBox.MousePressed(localMouseX, localMouseY);
			_scrollUpButton.MouseDown(localMouseX, localMouseY);
			_scrollDownButton.MouseDown(localMouseX, localMouseY);
			_detailsScrollUpButton.MouseDown(localMouseX, localMouseY);
			_detailsScrollDownButton.MouseDown(localMouseX, localMouseY);
			_expandAllButton.MouseDown(localMouseX, localMouseY);
			_collapseAllButton.MouseDown(localMouseX, localMouseY);



			// Clicking a category line toggles that category by its text. Any other line becomes
			// the selection, and if its text matches a stored label, that label goes into the
			// search text and the details pane shows the entry; a line with no matching label is
			// selected but changes nothing else.
			ChatLine chatLine = _creatureTextBox.GetChatLineAtPoint(localMouseX, localMouseY);
			if(chatLine != null) {
				if(chatLine.IsCategory) {
					_creatureTextBox.ToggleCategory(chatLine.ChatString);
				} else {
					_creatureTextBox.SelectedChatLine = chatLine;

					if(_helpDataByLabel.ContainsKey(chatLine.ChatString)) {
						HelpData helpData = _helpDataByLabel[chatLine.ChatString];
						_searchString = helpData._label;
						UpdateDescription(helpData);
					}
				}
			}
		}

		/// <summary>
		/// Mirrors MousePressed, so every child that received the press also receives the release.
		/// </summary>
		public override void MouseUp(float localMouseX, float localMouseY) {
			base.MouseUp(localMouseX, localMouseY);
			_creatureTextBox.MouseReleased();
			_detailsTextBox.MouseReleased();

			_scrollUpButton.MouseUp(localMouseX, localMouseY);
			_scrollDownButton.MouseUp(localMouseX, localMouseY);
			_detailsScrollUpButton.MouseUp(localMouseX, localMouseY);
			_detailsScrollDownButton.MouseUp(localMouseX, localMouseY);
			_expandAllButton.MouseUp(localMouseX, localMouseY);
			_collapseAllButton.MouseUp(localMouseX, localMouseY);
		}

		/// <summary>
		/// Checks the children in a fixed order and returns true at the first hit, including any
		/// list line under the point; only when nothing matches does the base class decide.
		/// </summary>
		public override bool IsButtonAtPoint(float localMouseX, float localMouseY) {
			if(_creatureTextBox.IsButtonAtPoint(localMouseX, localMouseY)) {
				return true;
			}

			if(_detailsTextBox.IsButtonAtPoint(localMouseX, localMouseY)) {
				return true;
			}

			if(_scrollUpButton.IsAtPoint(localMouseX, localMouseY)) {
				return true;
			}

			if(_scrollDownButton.IsAtPoint(localMouseX, localMouseY)) {
				return true;
			}

			if(_detailsScrollUpButton.IsAtPoint(localMouseX, localMouseY)) {
				return true;
			}

			if(_detailsScrollDownButton.IsAtPoint(localMouseX, localMouseY)) {
				return true;
			}

			if(_expandAllButton.IsAtPoint(localMouseX, localMouseY)) {
				return true;
			}

			if(_collapseAllButton.IsAtPoint(localMouseX, localMouseY)) {
				return true;
			}

			if(_creatureTextBox.GetChatLineAtPoint(localMouseX, localMouseY) != null) {
				return true;
			}
			return base.IsButtonAtPoint(localMouseX, localMouseY);
		}

		/// <summary>
		/// Expanding and collapsing only forward to the entry list box; the handlers for the expand
		/// and collapse buttons call these same methods.
		/// </summary>
		public void ExpandAllCategories() {
			_creatureTextBox.ExpandAllCategories();
		}

		public void CollapseAllCategories() {
			_creatureTextBox.CollapseAllCategories();
		}
	}
}
