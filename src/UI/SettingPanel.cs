/*
 * A Panel that, after the base drawing, adds a cyan label centred vertically near its left edge
 * and an optional OptionBox.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FontStashSharp;
using SignsOfLife.UI.Menus;
using SignsOfLife.UI.MenuControls;

namespace SignsOfLife.UI
{
    class SettingPanel : Panel
    {
        public string _label;

        public OptionBox _optionBox;

        public SettingPanel(SpriteFontBase spriteFont, int width, int height, string label, OptionBox optionBox) : base(spriteFont, width, height)
        {
            _label = label;
            _optionBox = optionBox;
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 position, Color color, float localX, float localY)
        {
            base.Draw(spriteBatch, position, color, localX, localY);

            // The label is measured and drawn with ContentHandler.SpriteFont; the font passed to
            // the constructor goes only to the base Panel.
            var length = ContentHandler.SpriteFont.MeasureString(_label);

            spriteBatch.DrawString(ContentHandler.SpriteFont,
                       _label,
                       position + new Vector2(4, (int)((Height / 2f) - (length.Y / 2))),
                       Color.Cyan);
            
            if (_optionBox != null)
            {
                // The option box gets the panel's own position and does its own placement from
                // there.
                _optionBox.Draw(spriteBatch, position);
            }
        }
    }
}
