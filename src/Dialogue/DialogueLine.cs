/*
 * Draws one row of dialogue text, split on '@' into segments that alternate between cyan and a
 * blue highlight colour. Odd-indexed segments are highlighted, and StartsHighlighted inverts this
 * so a highlight opened on an earlier row continues. For example, "the @ship@ is" gives three
 * segments with only "ship" highlighted. Segments are placed left to right by their measured
 * width. The row's vertical offset is its line number times the font size.
 */
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Dialogue
{
    class DialogueLine
    {
        private static Color _defaultColor = Color.Cyan;
        private static Color _highlightColor = new Color(0, 144, 255);

        private int _lineNumber;

        private char _highlightSplitChar = '@';

        private string[] _lineSegments;

        public bool StartsHighlighted = false;

        public DialogueLine(string wholeLine, int lineNumber)
        {
            _lineNumber = lineNumber;
            // Each '@' is a boundary, so n markers give n+1 segments; a row without '@' has one
            // segment.
            _lineSegments = wholeLine.Split(_highlightSplitChar);
        }

        public int GetNumSegments()
        {
            return _lineSegments.Length;
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 dialogueStartScreenPosition)
        {
            int len = _lineSegments.Length;
            int yOff = 0;

            for (int i = 0; i < len; i++)
            {
                string line = _lineSegments[i];

                Color c = _defaultColor;

                if (StartsHighlighted)
                {
                    c = _highlightColor;

                    if (i % 2 != 0)
                    {
                        c = _defaultColor;
                    }
                }
                else
                {
                    if (i % 2 != 0)
                    {
                        c = _highlightColor;
                    }
                }
                spriteBatch.DrawString(ContentHandler.SpriteFont, line, dialogueStartScreenPosition + new Vector2(yOff, _lineNumber * ContentHandler.SpriteFont.FontSize), c);
                // This advances the horizontal offset by the segment's measured width, so the next
                // segment starts where this one ended.
                yOff += (int)ContentHandler.SpriteFont.MeasureString(line).X;
            }
        }
    }
}
