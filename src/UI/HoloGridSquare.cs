/*
 * Draws a translucent cyan rectangle covered by evenly spaced grid lines that drift slowly to the
 * right and downward. The constructor and VerifySize compute the line positions from the size and
 * spacing. Update moves a shared offset forward with elapsed time, and Draw adds that offset to
 * each line's position.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using log4net;

namespace SignsOfLife.UI
{
    class HoloGridSquare
    {
        /// <summary>
        /// Screen position of the grid's top-left corner.
        /// </summary>
        public float _x, _y;
        private int _width, _height;
        private float _spaceBetweenLines;
        private float _speed;
        private float _backgroundAlpha;
        private float _lineAlpha;

        private float _offsetX = 0, _offsetY = 0;

        private Rectangle _onePixelWhiteSquareBounds;

        /// <summary>
        /// X offsets across the width; Draw turns each into a line running the full height.
        /// </summary>
        private List<float> _horizontalLineLocalStarts = new List<float>();
        /// <summary>
        /// Y offsets down the height; Draw turns each into a line running the full width.
        /// </summary>
        private List<float> _verticalLineLocalStarts = new List<float>();

        public HoloGridSquare(float x, float y, int width, int height, float spaceBetweenLines, float speed, float backgroundAlpha, float lineAlpha)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
            _spaceBetweenLines = spaceBetweenLines;
            _speed = speed;
            _backgroundAlpha = backgroundAlpha;
            _lineAlpha = lineAlpha;
            GenerateLines();

            _onePixelWhiteSquareBounds = new Rectangle(0,0,1,1);
        }

        /// <summary>
        /// Rebuilds the lines only when the size has changed, so calling it every frame costs
        /// nothing when the size is stable.
        /// </summary>
        public void VerifySize(int width, int height)
        {
            if (_width != width || _height != height)
            {
                _width = width;
                _height = height;
                GenerateLines();
            }
        }

        /// <summary>
        /// Also resets both offsets to 0, so a size change restarts the drift.
        /// </summary>
        private void GenerateLines()
        {
            _offsetX = 0;
            _offsetY = 0;

            _horizontalLineLocalStarts.Clear();
            // The division is done in floating point and then floored; for example, width 100 with
            // spacing 30 gives 3.33, so lines start at 0, 30 and 60.
            int lineCount = (int)Math.Floor((double)(_width / _spaceBetweenLines));
            for (int i = 0; i < lineCount; i++)
            {
                float newLineStart = i * _spaceBetweenLines;
                _horizontalLineLocalStarts.Add(newLineStart);
            }

            _verticalLineLocalStarts.Clear();
            lineCount = (int)Math.Floor((double)(_height / _spaceBetweenLines));
            for (int i = 0; i < lineCount; i++)
            {
                float newLineStart = i * _spaceBetweenLines;
                _verticalLineLocalStarts.Add(newLineStart);
            }
        }

        public void Update(GameTime gameTime)
        {
            // The offset advances once per frame at _speed pixels per second on both axes.
            _offsetX += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * _speed;
            // Past one spacing, the offset becomes spacing minus offset; with spacing 30, an
            // offset of 30.5 becomes -0.5, so the lines start again just before their base
            // positions.
            if (_offsetX > _spaceBetweenLines)
                _offsetX = _spaceBetweenLines - _offsetX;

            _offsetY += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * _speed;
            if (_offsetY > _spaceBetweenLines)
                _offsetY = _spaceBetweenLines - _offsetY;

        }

        public void Draw(SpriteBatch spriteBatch, bool drawBacking = false)
        {
            if (drawBacking)
                spriteBatch.Draw(Graphics._whiteSquare, new Vector2(_x, _y), _onePixelWhiteSquareBounds, Color.Black, 0, Vector2.Zero, new Vector2(_width, _height), SpriteEffects.None, 0);
            spriteBatch.Draw(Graphics._whiteSquare, new Vector2(_x, _y), _onePixelWhiteSquareBounds, Color.Cyan * _backgroundAlpha, 0, Vector2.Zero, new Vector2(_width, _height), SpriteEffects.None, 0);

            int lineCount = _horizontalLineLocalStarts.Count;
            for (int i = 0; i < lineCount; i++)
            {
                // Each line is placed at its base position plus the current offset, so every line
                // shifts together.
                Graphics.DrawLaser(spriteBatch, new Vector2(_x + _horizontalLineLocalStarts[i] + _offsetX, _y), new Vector2(_x + _horizontalLineLocalStarts[i] + _offsetX, _y + _height), Color.Cyan * _lineAlpha);
            }

            lineCount = _verticalLineLocalStarts.Count;
            for (int i = 0; i < lineCount; i++)
            {
                Graphics.DrawLaser(spriteBatch, new Vector2(_x, _y + _verticalLineLocalStarts[i] + _offsetY), new Vector2(_x + _width, _y + _verticalLineLocalStarts[i] + _offsetY), Color.Cyan * _lineAlpha);
            }
        }
    }
}
