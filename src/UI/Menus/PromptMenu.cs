/*
 * Shows a wrapped message in a box centred on the screen. It closes on Accept (the button or
 * Enter) or on Cancel (the button or Escape): it first marks itself dead in _isDead and then calls
 * the handlers attached for that button. Update first checks whether a watched Workshop upload has
 * ended, then lays out the box and reads input. Draw lays out again and draws a dimming layer, the
 * box and the visible buttons in its own sprite batch. Layout depends on the current message and
 * button flags, so it is redone on each call rather than kept.
 */
using System;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Steam;
using SignsOfLife.Utils;

namespace SignsOfLife.UI.Menus
{
    /// <summary>
    /// A modal message centred on the screen with Accept and Cancel. Either button closes it
    /// after calling its handlers. While it watches a Workshop upload it shows no buttons and
    /// takes the upload's result message when the upload ends.
    /// </summary>
    internal class PromptMenu
    {
        private const int BOX_WIDTH = 520;
        private const int PADDING = 20;

        private string _message;
        private string _wrappedMessage;
        public bool _isDead;
        public bool _showAcceptButton = true;
        public bool _showCancelButton = true;
        public bool IsUploadingWorkshop;
        private event ConfirmPressedHandler _confirmPressed;
        private event CancelPressedHandler _cancelPressed;
        private Rectangle _boxBounds;
        private Rectangle _acceptBounds;
        private Rectangle _cancelBounds;

        public PromptMenu(string message)
        {
            SetMessage(message);
        }

        public void SetMessage(string message)
        {
            _message = message;
            // The wrap width is the box less padding on both sides: 520 - 40 = 480 px.
            _wrappedMessage = StringUtils.WrapText3(ContentHandler.SpriteFont, message, BOX_WIDTH - PADDING * 2);
        }

        public void AttachConfirmPressedHandler(ConfirmPressedHandler handler)
        {
            _confirmPressed += handler;
        }

        public void AttachCancelPressedHandler(CancelPressedHandler handler)
        {
            _cancelPressed += handler;
        }

        private void Layout()
        {
            Vector2 textSize = ContentHandler.SpriteFont.MeasureString(_wrappedMessage);
            int buttonHeight = ContentHandler.GetSpriteFontHeight(ContentHandler.SpriteFontLarge);
            // Three paddings sit above the text, between the text and the buttons, and below the
            // buttons. Text 60 px tall with 30 px buttons gives 60 + 60 + 30 = 150.
            int height = (int)textSize.Y + PADDING * 3 + buttonHeight;
            _boxBounds = new Rectangle(SpaceGame.SCREEN_WIDTH / 2 - BOX_WIDTH / 2, SpaceGame.SCREEN_HEIGHT / 2 - height / 2, BOX_WIDTH, height);
            int buttonY = _boxBounds.Bottom - PADDING - buttonHeight;
            // Each button fills half the box less 40 px (260 - 40 = 220 px) and starts 20 px
            // inside its half.
            _acceptBounds = new Rectangle(_boxBounds.X + PADDING, buttonY, BOX_WIDTH / 2 - PADDING * 2, buttonHeight);
            _cancelBounds = new Rectangle(_boxBounds.Center.X + PADDING, buttonY, BOX_WIDTH / 2 - PADDING * 2, buttonHeight);
            if (!_showCancelButton)
            {
                // With no Cancel button, Accept is centred: the box centre minus 110 px.
                _acceptBounds.X = _boxBounds.Center.X - _acceptBounds.Width / 2;
            }
        }

        public void Update(GameTime gameTime)
        {
            // Once the Workshop handler reports no upload running, the prompt takes the upload's
            // result message and offers Accept only. With no handler at all it shows a fixed
            // message instead.
            if (IsUploadingWorkshop && SteamWorkshopHandler.singleton != null && !SteamWorkshopHandler.singleton.IsUploading)
            {
                IsUploadingWorkshop = false;
                SetMessage(SteamWorkshopHandler.singleton.UploadMessage);
                _showAcceptButton = true;
                _showCancelButton = false;
            }
            else if (IsUploadingWorkshop && SteamWorkshopHandler.singleton == null)
            {
                IsUploadingWorkshop = false;
                SetMessage("Steam is not running, so nothing can be uploaded.");
                _showAcceptButton = true;
                _showCancelButton = false;
            }
            Layout();

            MouseState mouse = GameInput._currentMouseState;
            // Counts only the frame the button goes down, so holding the button cannot close a
            // prompt that opens under it.
            bool clicked = mouse.LeftButton == ButtonState.Pressed && GameInput._oldMouseState.LeftButton != ButtonState.Pressed;
            bool enter = GameInput.KeyPressed(Keys.Enter);
            bool escape = GameInput.KeyPressed(Keys.Escape);
            // Because of the else-if, a frame with both Enter and Escape counts as Accept only.
            // _isDead is set before the handlers run, so they see the prompt already closed. While
            // Cancel is hidden, Escape does nothing.
            if (_showAcceptButton && (enter || (clicked && _acceptBounds.Contains(mouse.X, mouse.Y))))
            {
                _isDead = true;
                if (_confirmPressed != null)
                {
                    _confirmPressed(this, EventArgs.Empty);
                }
            }
            else if (_showCancelButton && (escape || (clicked && _cancelBounds.Contains(mouse.X, mouse.Y))))
            {
                _isDead = true;
                if (_cancelPressed != null)
                {
                    _cancelPressed(this, EventArgs.Empty);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Layout();
            MouseState mouse = GameInput._currentMouseState;
            // Begins and ends its own batch, so it must be called outside any other Begin/End pair
            // on the same SpriteBatch.
            spriteBatch.Begin();
            // Half-opaque black over the whole screen dims whatever is behind the prompt.
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(0, 0, SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT), Color.Black * 0.5f);
            spriteBatch.Draw(Graphics._whiteSquare, _boxBounds, new Color(10, 25, 35) * 0.95f);
            spriteBatch.DrawString(ContentHandler.SpriteFont, _wrappedMessage, new Vector2(_boxBounds.X + PADDING, _boxBounds.Y + PADDING), Color.Cyan);
            if (_showAcceptButton)
            {
                DrawButton(spriteBatch, "Accept", _acceptBounds, _acceptBounds.Contains(mouse.X, mouse.Y));
            }
            if (_showCancelButton)
            {
                DrawButton(spriteBatch, "Cancel", _cancelBounds, _cancelBounds.Contains(mouse.X, mouse.Y));
            }
            spriteBatch.End();
        }

        private void DrawButton(SpriteBatch spriteBatch, string label, Rectangle bounds, bool hover)
        {
            Vector2 size = ContentHandler.SpriteFontLarge.MeasureString(label);
            // The label is centred horizontally and top-aligned in its bounds, and it turns white
            // while the mouse is over the button.
            spriteBatch.DrawString(ContentHandler.SpriteFontLarge, label, new Vector2((int)(bounds.Center.X - size.X / 2), bounds.Y), hover ? Color.White : Color.Cyan);
        }
    }
}
