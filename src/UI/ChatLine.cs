using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Crafting;
using SignsOfLife.Entities;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;

namespace SignsOfLife.UI
{
	/// <summary>
	/// This class encapsulates an individual line of text comprising the text console / chat system. The chat system is composed at a very high level as a dynamic collection of these objects - the main components being their textual content and their position, which is managed by the Chat class.
	/// </summary>
	internal class ChatLine
	{
        /// <summary>
        /// The (non-formatted) string constituting the actual content of this text element.
        /// </summary>
        private string _chatString;

        /// <summary>
        /// A formatted representation of ChatString, such that all text fits nicely into a console of a particular dimension. This format places newline characters ('\n') into ChatString in the correct locations such that the text displayed is internally well-spaced.
        /// </summary>
        private string _formattedChatString;

        /// <summary>
        /// The width/height dimensions of the '_formattedChatString' string to be displayed as a console line, measured in pixels.
        /// </summary>
        private Vector2 _formattedChatStringBoundsSize;


        /// <summary>
        /// Marks a header line of a codex category. Draw puts a " - " or " + " marker before it and
        /// its entry count after it.
        /// </summary>
        private bool _isCategory;


        /// <summary>
        /// Set by CodexTextBox when the category is collapsed or, for a header, when the category
        /// has no entries.
        /// </summary>
        private bool _hidden;


        public bool Highlighted = false;

        /// <summary>
        /// The maximum width of any line of text displayed. This is dependent on how wide the console is; the console dimensions could become variable in the future. This is required information to reformat _chatString into _formattedChatString.
        /// </summary>
        private float _maxWidth;

        public Recipe _recipe;

        public LivingEntity _livingEntity;

        public StaticPrefab _staticPrefab;

        public HelpData _helpData;

        public XML.DatapadTextData _datapadTextData;

        /// <summary>
        /// The sprite font object used to display _formattedChatString. Different fonts result in text being displayed differently on the screen. This property is initially provided to a ChatLine upon instancing.
        /// </summary>
        private SpriteFontBase _spriteFontBase;
        /// <summary>
        /// Number of entry lines under this header. CodexTextBox.DetermineValues sets it, and Draw
        /// shows it in parentheses, e.g. "Plants(3)".
        /// </summary>
        public int _catSize;

        /// <summary>
        /// Starts at int.MaxValue. Codex entry lines set it to 0.
        /// </summary>
        public int _priority = int.MaxValue;

        public ChatLine(SpriteFontBase spriteFont, string chatString, float maxWidth)
        {
            _spriteFontBase = spriteFont;
            _chatString = chatString;
            _maxWidth = maxWidth;
            // Formatting here gives Width and Height valid values straight away. The font must be
            // set before this point, because formatting measures with it.
            FormatWithinBounds(_maxWidth);
        }

        /// <summary>
        /// Sets the font used to display this line. Two line objects that both comprise the same text, but that are rendered using different fonts may have different formatted versions of said text due to how different fonts are measured. After the font is changed, HandlePossibleFontChange should be called so that _formattedChatString is recalculated.
        /// </summary>
        /// <param name="font"></param>
        public void SetFont(SpriteFontBase font)
		{
			// This does not reformat, so Width and Height keep the old font's measurements until
			// HandlePossibleFontChange runs.
			_spriteFontBase = font;
		}

		/// <summary>
		/// Draws the '_formattedChatString' string comprising this chat line at 'position' using 'spriteBatch'.
		/// </summary>
		/// <param name="spriteBatch">The batch of sprite assets that need to be drawn on the screen.</param>
		/// <param name="position">The position at which this text line is to be drawn on the screen.</param>
		public void Draw(SpriteBatch spriteBatch, Vector2 position, Color color)
		{
			if (IsCategory)
			{
				if (Expanded)
				{
					Graphics.DrawString(spriteBatch, " - ", position, DrawStringParams.Create(color, _spriteFontBase));
				}
				else
				{
					Graphics.DrawString(spriteBatch, " + ", position, DrawStringParams.Create(color, _spriteFontBase));
				}
				// The header text starts 15 px right of the marker. Width and Height measure only
				// the wrapped text, not the marker or the count.
				Graphics.DrawString(spriteBatch, _formattedChatString + "(" + _catSize + ")", new Vector2(position.X + 15, position.Y), DrawStringParams.Create(color, _spriteFontBase));
			}
			else
			{
				Graphics.DrawString(spriteBatch, _formattedChatString, position, DrawStringParams.Create(color, _spriteFontBase));
			}
		}


		/// <summary>
		/// Used for screen resize
		/// </summary>
		public void HandlePossibleFontChange()
		{
			// This reuses the width given to the constructor. A width passed straight to
			// FormatWithinBounds is not stored, so the next call here or the next ChatString
			// change goes back to _maxWidth.
			FormatWithinBounds(_maxWidth);
		}

		/// <summary>
		/// Given a maximum width in pixels, this method formats the text contained in '_chatString' such that it fits within that width. Line breaks are inserted appropriately into '_chatString' and the result is placed into '_formattedChatString'.
		/// </summary>
		/// <param name="maxWidth">The maximum width of the console.</param>
		public void FormatWithinBounds(float maxWidth)
		{
			_formattedChatString = StringUtils.WrapText3(_spriteFontBase, _chatString, maxWidth);
			_formattedChatStringBoundsSize = _spriteFontBase.MeasureString(_formattedChatString);

			//Incase _chatString is empty or null, we need to give this object the height of a single blank line, otherwise everything breaks
			int fontHeight = ContentHandler.GetSpriteFontHeight(_spriteFontBase);
			if (_formattedChatStringBoundsSize.Y < fontHeight)
			{
				_formattedChatStringBoundsSize.Y = fontHeight;
			}
		}

        /// <summary>
        /// The (non-formatted) string constituting the actual content of this text element.
        /// </summary>
        public string ChatString
        {
            get
            {
                return _chatString;
            }
            set
            {
                _chatString = value;
                // Every change to the text rewraps it, so the measured size stays in step with the
                // content.
                FormatWithinBounds(_maxWidth);
            }
        }

		public bool IsCategory { get => _isCategory; set => _isCategory = value; }
		public bool Hidden { get => _hidden; set => _hidden = value; }
		public bool Expanded { get => _expanded; set => _expanded = value; }

		/// <summary>
		/// The width/height dimensions of the '_formattedChatString' string to be displayed as a console line, measured in pixels.
		/// </summary>
		public float Width
        {
            get
            {
                return _formattedChatStringBoundsSize.X;
            }
        }

		/// <summary>
		/// New lines start expanded, so a category added without an explicit state shows its
		/// entries.
		/// </summary>
		private bool _expanded = true;

		/// <summary>
		/// Never less than one font line, even for empty text.
		/// </summary>
		public float Height
        {
            get
            {
                return _formattedChatStringBoundsSize.Y;
            }

        }
    }
}
