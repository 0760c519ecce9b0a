/*
 * Builds and draws the detail box for one inventory item and handles clicks on its buttons. The
 * three public draw methods only pick an anchor position. DrawAt composes the text, decides which
 * buttons apply, keeps the box on screen and records the bounds of the box and of each button.
 * Update fades the box in, and resets it once Item is cleared. Touch later hit-tests the button
 * rectangles saved by the latest DrawAt and hands the match to Press, so a button can only be
 * pressed after it has been drawn at least once.
 */
using System;
using System.Collections.Generic;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Maps;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;

namespace SignsOfLife.UI
{
    /// <summary>
    /// The box of details shown for the item under the mouse, beside the window that holds it.
    /// A pinned (Clicked) popup also shows buttons: use, split the stack, flip, and throw into the
    /// trash pouch.
    /// </summary>
    class ItemDetailPopup
    {
        /// <summary>
        /// Sizes in pixels. The box is always this wide, while its height follows the text.
        /// </summary>
        private const int BOX_WIDTH = 220;
        private const int PADDING = 8;
        private const int BUTTON_HEIGHT = 20;

        /// <summary>
        /// Button labels are made from these names, so USE shows as Use.
        /// </summary>
        private enum PopupButton { USE, SPLIT, FLIP, TRASH }

        public InventoryItem Item;
        /// <summary>
        /// Set when the popup is pinned, and only then are buttons offered. Update clears it when
        /// Item becomes null.
        /// </summary>
        public bool Clicked;

        private Rectangle _bounds;
        /// <summary>
        /// Parallel lists rebuilt on every DrawAt: entry i of _buttonBounds is the screen rectangle
        /// of _buttons[i].
        /// </summary>
        private List<Rectangle> _buttonBounds = new List<Rectangle>();
        private List<PopupButton> _buttons = new List<PopupButton>();
        /// <summary>
        /// Fade factor from 0 to 1, multiplied into every colour drawn.
        /// </summary>
        private float _alpha;

        public ItemDetailPopup(InventoryItem item)
        {
            Item = item;
        }

        public Rectangle Bounds
        {
            get { return _bounds; }
        }

        public bool IsAtPoint(float screenX, float screenY)
        {
            return _bounds.Contains((int)screenX, (int)screenY);
        }

        public void Update(GameTime gameTime)
        {
            if (Item == null)
            {
                _alpha = 0f;
                Clicked = false;
                return;
            }
            // Rises by 6 per second and stops at 1, so the box is fully opaque about a sixth of a
            // second after an item is set; at 60 frames per second each frame adds 0.1.
            _alpha = Math.Min(1f, _alpha + (float)gameTime.ElapsedGameTime.TotalSeconds * 6f);
        }

        /// <summary>
        /// Draws beside the anchor window (or at the mouse when there is none), kept on screen.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, UIElement anchor, PlayerEntity playerEntity)
        {
            if (Item == null)
                return;
            Vector2 position;
            // The box sits 4 pixels right of the anchor window with its top aligned. Without an
            // anchor it is offset 16 pixels down and right from the cursor.
            if (anchor != null)
                position = new Vector2(anchor.X + anchor.Width + 4, anchor.Y);
            else
                position = new Vector2(GameInput._currentMouseState.X + 16, GameInput._currentMouseState.Y + 16);
            DrawAt(spriteBatch, position, ContentHandler.SpriteFont, playerEntity);
        }

        public void DrawScrollSlot(SpriteBatch spriteBatch, NewScrollSlot scrollSlot, SpriteFontBase font)
        {
            if (Item == null)
                return;
            DrawAt(spriteBatch, new Vector2(scrollSlot.X + scrollSlot.Width + 4, scrollSlot.Y), font, SpaceGame._playerEntity);
        }

        public void DrawQuickSlot(SpriteBatch spriteBatch, QuickSlot quickSlot, SpriteFontBase font)
        {
            if (Item == null)
                return;
            // Quick slots pass above = true, so the box's bottom edge sits 4 pixels above the
            // slot.
            DrawAt(spriteBatch, new Vector2(quickSlot.X, quickSlot.Y - 4), font, SpaceGame._playerEntity, true);
        }

        private void DrawAt(SpriteBatch spriteBatch, Vector2 position, SpriteFontBase font, PlayerEntity playerEntity, bool above = false)
        {
            List<string> lines = new List<string>();
            // Stacked items show their count, as in Name x12. Weight is for the whole stack, so
            // weight 0.5 with amount 3 prints 1.5.
            lines.Add(Item.Amount > 1 ? Item.Name + " x" + Item.Amount : Item.Name);
            if (!string.IsNullOrEmpty(Item.Category))
                lines.Add(Item.Category);
            if (Item.Weight > 0)
                lines.Add("Weight: " + (Item.Weight * Item.Amount).ToString("0.##"));
            if (!string.IsNullOrEmpty(Item.Description))
                lines.Add(StringUtils.WrapText3(font, Item.Description, BOX_WIDTH - PADDING * 2));
            string text = string.Join("\n", lines);
            Vector2 textSize = font.MeasureString(text);

            _buttons.Clear();
            // Buttons are chosen afresh on each draw from the item's current state. USE and SPLIT
            // need the item to be in a container, and SPLIT also needs more than one in the stack.
            // TRASH is hidden for items already in the trash pouch's container.
            if (Clicked)
            {
                if (Item.getContainer() != null && playerEntity != null)
                    _buttons.Add(PopupButton.USE);
                if (Item.Amount > 1 && Item.getContainer() != null)
                    _buttons.Add(PopupButton.SPLIT);
                if (Item.IsFlippable)
                    _buttons.Add(PopupButton.FLIP);
                if (Item.CanDelete && playerEntity != null && playerEntity._trashPouch != null && Item.getContainer() != playerEntity._trashPouch.GetContainerUI())
                    _buttons.Add(PopupButton.TRASH);
            }

            // Height is the text plus top and bottom padding. When any button is shown, it adds a
            // 20-pixel button row and 8 more of padding. For example, 40-pixel text with buttons
            // gives 40 + 16 + 28 = 84.
            int height = (int)textSize.Y + PADDING * 2 + (_buttons.Count > 0 ? BUTTON_HEIGHT + PADDING : 0);
            int x = (int)position.X;
            int y = above ? (int)position.Y - height : (int)position.Y;
            // Right and bottom overflow pull the box back on screen. Math.Max then keeps the
            // top-left corner at or past 0, which also catches a box drawn above its slot that
            // would run off the top.
            if (x + BOX_WIDTH > SpaceGame.SCREEN_WIDTH)
                x = SpaceGame.SCREEN_WIDTH - BOX_WIDTH;
            if (y + height > SpaceGame.SCREEN_HEIGHT)
                y = SpaceGame.SCREEN_HEIGHT - height;
            _bounds = new Rectangle(Math.Max(0, x), Math.Max(0, y), BOX_WIDTH, height);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);
            spriteBatch.Draw(Graphics._whiteSquare, _bounds, Color.Black * 0.8f * _alpha);
            DrawBorder(spriteBatch, _bounds, (Clicked ? Color.White : Color.Cyan) * _alpha);
            Graphics.DrawString(spriteBatch, text, new Vector2(_bounds.X + PADDING, _bounds.Y + PADDING), DrawStringParams.Create(Color.Cyan * _alpha, font));

            _buttonBounds.Clear();
            if (_buttons.Count > 0)
            {
                // Buttons share the width evenly, with 8 pixels before, between and after them.
                // Four buttons get (220 - 40) / 4 = 45 pixels each, and one button gets 204.
                int buttonWidth = (BOX_WIDTH - PADDING * (_buttons.Count + 1)) / _buttons.Count;
                for (int i = 0; i < _buttons.Count; i++)
                {
                    Rectangle bounds = new Rectangle(_bounds.X + PADDING + i * (buttonWidth + PADDING), _bounds.Bottom - PADDING - BUTTON_HEIGHT, buttonWidth, BUTTON_HEIGHT);
                    _buttonBounds.Add(bounds);
                    bool hover = bounds.Contains(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
                    spriteBatch.Draw(Graphics._whiteSquare, bounds, Color.Cyan * (hover ? 0.35f : 0.15f) * _alpha);
                    string label = _buttons[i].ToString();
                    // Turns the enum name into a label, for example TRASH into Trash.
                    label = label.Substring(0, 1) + label.Substring(1).ToLowerInvariant();
                    Graphics.DrawString(spriteBatch, label, new Vector2(bounds.Center.X, bounds.Center.Y), DrawStringParams.Create(true, Color.White * _alpha, ContentHandler.SpriteFontSmall));
                }
            }
            spriteBatch.End();
        }

        private static void DrawBorder(SpriteBatch spriteBatch, Rectangle bounds, Color color)
        {
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(bounds.X, bounds.Y, bounds.Width, 1), color);
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(bounds.X, bounds.Bottom - 1, bounds.Width, 1), color);
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(bounds.X, bounds.Y, 1, bounds.Height), color);
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(bounds.Right - 1, bounds.Y, 1, bounds.Height), color);
        }

        /// <summary>
        /// A click on the pinned popup presses the button under the point.
        /// </summary>
        public static void Touch(float screenX, float screenY, PlayerEntity playerEntity, Hud hud, Map map)
        {
            // The Hud finds the popup at the point. Clicks that miss all of its buttons do
            // nothing.
            ItemDetailPopup popup = hud.GetItemDetailAtPoint(screenX, screenY, hud, map);
            if (popup == null || popup.Item == null)
                return;
            // Both lists are bounded because they are rebuilt in DrawAt. The first rectangle
            // containing the point wins, and only that press plays the click sound.
            for (int i = 0; i < popup._buttonBounds.Count && i < popup._buttons.Count; i++)
            {
                if (popup._buttonBounds[i].Contains((int)screenX, (int)screenY))
                {
                    popup.Press(popup._buttons[i], playerEntity);
                    AudioHandler.PlaySoundFX("ui_click");
                    return;
                }
            }
        }

        private void Press(PopupButton button, PlayerEntity playerEntity)
        {
            InventoryItem item = Item;
            // Read before the switch, because TRASH moves the item into another container.
            Container container = item.getContainer();
            switch (button)
            {
                case PopupButton.USE:
                    if (item is ArmorItem)
                        ((ArmorItem)item).Use(playerEntity, SpaceGame._hud, playerEntity.Map);
                    else
                        item.Use(playerEntity);
                    break;
                case PopupButton.SPLIT:
                    if (container != null && item.Amount > 1)
                    {
                        InventoryItem half = item.Clone();
                        // Integer division rounds the new stack down, so 5 splits into 2 new and 3
                        // left behind. The clone is placed 8 pixels down and right of the
                        // original.
                        half.Amount = item.Amount / 2;
                        item.Amount -= half.Amount;
                        half.LocalX = item.LocalX + 8;
                        half.LocalY = item.LocalY + 8;
                        container.AddItem(half);
                    }
                    break;
                case PopupButton.FLIP:
                    item.IsFlipped = !item.IsFlipped;
                    break;
                case PopupButton.TRASH:
                    if (container != null)
                        container.RemoveItem(item);
                    // The item goes to the trash pouch even when it had no container. The popup is
                    // then emptied and unpinned, so the next Update zeroes its fade.
                    playerEntity._trashPouch.GetContainerUI().AddItemAutoStackRandom(item);
                    Item = null;
                    Clicked = false;
                    break;
            }
        }
    }
}
