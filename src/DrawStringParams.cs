/*
 * Bundles the settings for drawing a string: whether it is centred, a fallback message, a text
 * colour and a font held either as a SpriteFont or as a FontStashSharp SpriteFontBase. Callers
 * build it only through the Create overloads, each of which picks one of two private constructors
 * by the type of font it passes. As a result, an instance has at most one of Font and FontBase
 * set, and the other stays null. A null colour becomes white and a null message becomes an empty
 * string.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FontStashSharp;

namespace SignsOfLife
{
    struct DrawStringParams
    {
        bool _centered;
        string _defaultMessage;
        SpriteFont _font;
        public SpriteFontBase FontBase;
        Color _textColor;

        DrawStringParams(bool centered, Color? textColor = null, SpriteFont font = null, string defaultMessage = "")
        {
            // A struct constructor must assign every field, so the unused font slot is set to null
            // here; the second constructor does the same with _font.
            FontBase = null;
            _centered = centered;
            _font = font;
            _defaultMessage = defaultMessage ?? string.Empty;
            _textColor = textColor ?? Color.White;
        }

        DrawStringParams(bool centered, Color textColor, SpriteFontBase font, string defaultMessage = "")
        {
            _font = null;
            _centered = centered;
            FontBase = font;
            _defaultMessage = defaultMessage ?? string.Empty;
            _textColor = textColor;
        }

        public static DrawStringParams Create(bool centered = false, Color? textColor = null, SpriteFontBase font = null, string defaultMessage = "")
        {
            // Unlike the other overloads, a null font here falls back to ContentHandler.SpriteFont
            // rather than staying null.
            return new DrawStringParams(centered, textColor ?? Color.White, font ?? ContentHandler.SpriteFont, defaultMessage);
        }

        public static DrawStringParams Create(Color textColor, SpriteFontBase font, bool centered = false, string defaultMessage = "")
        {
            return new DrawStringParams(centered, textColor, font, defaultMessage);
        }

        public static DrawStringParams Create(SpriteFont font, string defaultMessage = "", bool centered = false, Color? textColor = null)
        {
            return new DrawStringParams(centered, textColor ?? Color.White, font, defaultMessage);
        }

        public static DrawStringParams Create(string defaultMessage, bool centered = false, Color? textColor = null, SpriteFont font = null)
        {
            return new DrawStringParams(centered, textColor ?? Color.White, font, defaultMessage ?? string.Empty);
        }

        // Properties

        public SpriteFont Font
        {
            get { return _font; }
        }

        public string DefaultMessage
        {
            get { return _defaultMessage; }
        }

        public Color TextColor
        {
            get { return _textColor; }
        }

        public bool Centered
        {
            get { return _centered; }
        }
    }
}
