/*
 * Draws one quick-access slot holding a held item, its stack count and a key label, and records
 * the item for saving. SetItem stores the item, scales it to fit, and copies it into the player's
 * serializer under the inventory lock for slot indexes 0 and 1. Draw renders the item, then the
 * slot frame chosen by Active, then the label. IsAtPoint hit-tests a screen point against the
 * unselected sprite size.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FontStashSharp;
using SignsOfLife.Entities.HeldItems;

namespace SignsOfLife.UI
{
    class QuickSlot
    {
        private Vector2 _position;

        private string _label;
        private Vector2 _labelPosition;
        private Vector2 _labelBounds;
        private SpriteFontBase _font;

        private Rectangle _unSelectedSpriteBounds;
        private Rectangle _selectedSpriteBounds;

        private HeldItem _heldItem;

        private Vector2 _itemDrawPosition;

        private bool _active;

        private float _itemScale = 1.0f;

        private DateTime _pressedDateTime;

        private int _index;

        public QuickSlot(SpriteFontBase font, Rectangle unSelectedSpriteBounds, Rectangle selectedSpriteBounds, Vector2 position, string label, int index)
        {
            _font = font;

            _unSelectedSpriteBounds = unSelectedSpriteBounds;
            _selectedSpriteBounds = selectedSpriteBounds;
            _position = position;
            _label = label;

            // The label is centered on the point 41,41 from the slot's origin, with the offset
            // truncated to whole pixels; a 10 by 20 label lands at 36,31.
            _labelBounds = _font.MeasureString(label);
            _labelPosition = new Vector2(position.X + (int)(41 - _labelBounds.X / 2.0f), position.Y + (int)(41 - _labelBounds.Y / 2.0f));
            _itemDrawPosition = new Vector2(position.X + 24, position.Y + 24);
            _index = index;
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D texture)
        {
            // The item is drawn before the frame sprite, so the frame is layered over it.
            if (_heldItem != null)
            {
                _heldItem.DrawScreenCentered(spriteBatch, _itemDrawPosition.X, _itemDrawPosition.Y, _itemScale, 1.0f, 0);

                // A count is shown only for stacks above 1, inset 4 pixels from the bottom-left
                // using the unselected sprite's height.
                if (_heldItem.Amount > 1)
                {
                    string text = _heldItem.Amount.ToString();
                    Vector2 textSize = _font.MeasureString(text);
                    spriteBatch.DrawString(_font, text, Position + new Vector2(4, _unSelectedSpriteBounds.Height -textSize.Y - 4), Color.White);
                }
            }

            if (_active)
            {
                spriteBatch.Draw(texture, _position, _selectedSpriteBounds, Color.White);
            }
            else
            {
                spriteBatch.Draw(texture, _position, _unSelectedSpriteBounds, Color.White);
            }
            spriteBatch.DrawString(_font, _label, _labelPosition, Color.Cyan);
        }

        public void PressedKey()
        {
        }

        /// <summary>
        /// Width is checked first, so an item wider than 42 is scaled by width alone even if it is
        /// also taller; 84 wide gives 42/84 = 0.5. A null item keeps the previous scale, which goes
        /// unused since nothing is drawn.
        /// </summary>
        public void SetItem(HeldItem heldItem)
        {
            _heldItem = heldItem;
            if (_heldItem != null)
            {
                _itemScale = 1;
                if (_heldItem.Width > 42)
                {
                    _itemScale = 42f / (float)_heldItem.Width;

                }
                else if (_heldItem.Height > 42)
                {
                    _itemScale = 42f / (float)_heldItem.Height;
                }
            }

            // Only indexes 1 and 0 are written to the serializer, so other slots are not recorded;
            // passing null writes null and clears the saved entry.
            lock(SpaceGame._playerEntity._inventory.LockObject)
            {
                if (_index == 1)
                {
                    SpaceGame._playerEntity.Serializer._qsItemQ = heldItem;
                }
                if (_index == 0)
                {
                    SpaceGame._playerEntity.Serializer._qsItemE = heldItem;
                }
            }
        }

        public HeldItem GetItem()
        {
            return _heldItem;
        }

        /// <summary>
        /// Edges are exclusive, so a point exactly on the border misses.
        /// </summary>
        public bool IsAtPoint(float screenX, float screenY)
        {
            if (screenX > Position.X && screenX < Position.X + _unSelectedSpriteBounds.Width
                && screenY > Position.Y && screenY < Position.Y + _unSelectedSpriteBounds.Height)
            {
                return true;
            }
            return false;
        }

        #region Getters and Setters
        public Vector2 Position { get => _position; set => _position = value; }
        public float X { get => _position.X; set => _position.X = value; }
        public float Y { get => _position.Y; set => _position.Y = value; }

        /// <summary>
        /// Changing Width or Height alters the unselected bounds, which also drive hit-testing and
        /// the count position.
        /// </summary>
        public int Width { get => _unSelectedSpriteBounds.Width; set => _unSelectedSpriteBounds.Width = value; }
        public int Height { get => _unSelectedSpriteBounds.Height; set => _unSelectedSpriteBounds.Height = value; }

        public string Label { get => _label; set => _label = value; }

        public bool Active { get => _active; set => _active = value; }

        public DateTime PressedDateTime { get => _pressedDateTime; set => _pressedDateTime = value; }

        #endregion
    }
}
