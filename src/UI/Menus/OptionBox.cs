/*
 * Holds a list of labels and an index into it, and draws the selected label between arrow marks,
 * centred in the box. On a fresh left click inside the box it steps the index back or forward
 * depending on which half was hit, then plays a click and raises OptionChanged. Positions are
 * local, so every call adds the parent position it is given.
 */
using System;
using System.Collections.Generic;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SignsOfLife.UI.Menus
{
    /// <summary>
    /// A box at a position local to its parent that shows one of several options; clicking its
    /// left half picks the previous option and its right half the next, wrapping around.
    /// </summary>
    internal class OptionBox
    {
        /// <summary>
        /// Offset from the parent position passed to IsAtPoint, Update and Draw.
        /// </summary>
        protected Vector2 _localPosition;
        protected int _width;
        protected int _height;
        public string Name;
        public List<string> Options = new List<string>();
        public int SelectedIndex;
        public event EventHandler OptionChanged;

        public OptionBox(Vector2 localPosition, int width, int height, string name)
        {
            _localPosition = localPosition;
            _width = width;
            _height = height;
            Name = name;
        }

        public OptionBox(Vector2 localPosition, int width, int height, string name, List<string> options, int selectedIndex)
            : this(localPosition, width, height, name)
        {
            // The box keeps the caller's list itself, so later changes to that list show in the
            // box. Math.Max(0, ...) keeps the clamp's upper bound at 0 for an empty list; with
            // three options, 5 becomes 2 and -1 becomes 0.
            Options = options;
            SelectedIndex = MathHelper.Clamp(selectedIndex, 0, Math.Max(0, options.Count - 1));
        }

        public string SelectedOption
        {
            get { return Options.Count > 0 ? Options[SelectedIndex] : ""; }
        }

        public bool IsAtPoint(Vector2 parentPosition, float screenX, float screenY)
        {
            Vector2 pos = parentPosition + _localPosition;
            // Half-open test, so the right and bottom edges lie outside the box.
            return screenX >= pos.X && screenX < pos.X + _width && screenY >= pos.Y && screenY < pos.Y + _height;
        }

        /// <summary>
        /// parent is the window the box sits in, or null on a menu screen.
        /// </summary>
        public virtual void Update(GameTime gameTime, Vector2 parentPosition, UIElement parent)
        {
            MouseState mouse = GameInput._currentMouseState;
            // Acts only on the frame the button goes down, so holding it steps once. With fewer
            // than two options there is nothing to switch to.
            if (Options.Count < 2 || mouse.LeftButton != ButtonState.Pressed || GameInput._oldMouseState.LeftButton == ButtonState.Pressed)
            {
                return;
            }
            if (!IsAtPoint(parentPosition, mouse.X, mouse.Y))
            {
                return;
            }
            // Integer halving: for a width of 101, a click 50 px or more from the left edge steps
            // forward.
            bool next = mouse.X >= parentPosition.X + _localPosition.X + _width / 2;
            // Adding Count - 1 steps back one without going negative: index 0 of 3 gives (0 + 2) %
            // 3 = 2, and forward from 2 gives (2 + 1) % 3 = 0.
            SelectedIndex = (SelectedIndex + (next ? 1 : Options.Count - 1)) % Options.Count;
            Audio.AudioHandler.PlaySoundFX("ui_click");
            if (OptionChanged != null)
            {
                OptionChanged(this, EventArgs.Empty);
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch, Vector2 parentPosition)
        {
            if (Options.Count == 0)
            {
                return;
            }
            string text = "<  " + SelectedOption + "  >";
            Vector2 size = ContentHandler.SpriteFont.MeasureString(text);
            // The offsets are truncated to whole pixels. A label wider than the box gets a
            // negative offset and spills out evenly on both sides.
            Vector2 pos = parentPosition + _localPosition + new Vector2((int)((_width - size.X) / 2), (int)((_height - size.Y) / 2));
            spriteBatch.DrawString(ContentHandler.SpriteFont, text, pos, Color.Cyan);
        }
    }
}
