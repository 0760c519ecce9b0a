using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.UI
{
    /// <summary>
    /// The cell grid of a container's simple view: rows of square cells inside a local area of the
    /// window, scrolled a row at a time. Cell i is row i / cells-wide, column i % cells-wide.
    /// </summary>
    class ItemPanelBoxHolder
    {
        private Vector2 _localPosition;
        private int _width;
        private int _height;
        private Container _owner;
        private List<int> _rowCellCounts = new List<int>();
        private int _cellsWide = 1;
        private int _cellSize;
        private int _topRow;

        public string Label;

        public ItemPanelBoxHolder(Vector2 localPosition, int width, int height, string label, Container owner)
        {
            _localPosition = localPosition;
            _width = width;
            _height = height;
            Label = label;
            _owner = owner;
        }

        public void AddPanel(int numCellsWide)
        {
            _cellsWide = Math.Max(1, numCellsWide);
            _cellSize = _width / _cellsWide;
            _rowCellCounts.Add(_cellsWide);
        }

        public int VisibleRows
        {
            get { return _cellSize > 0 ? Math.Max(1, _height / _cellSize) : 1; }
        }

        /// <summary>
        /// Adds rows until there is a cell for every item.
        /// </summary>
        public void EnsureCells(int count)
        {
            while (_rowCellCounts.Count * _cellsWide < count)
                AddPanel(_cellsWide);
        }

        /// <summary>
        /// Local bounds of a cell in its window, or Empty when the cell is scrolled out of view.
        /// </summary>
        public Rectangle GetCellBounds(int index)
        {
            int row = index / _cellsWide - _topRow;
            if (index < 0 || row < 0 || row >= VisibleRows || _cellSize <= 0)
                return Rectangle.Empty;
            int column = index % _cellsWide;
            return new Rectangle((int)_localPosition.X + column * _cellSize, (int)_localPosition.Y + row * _cellSize, _cellSize, _cellSize);
        }

        public int GetCellIndexAtPoint(float localX, float localY)
        {
            if (_cellSize <= 0 || localX < _localPosition.X || localY < _localPosition.Y || localX >= _localPosition.X + _cellsWide * _cellSize || localY >= _localPosition.Y + VisibleRows * _cellSize)
                return -1;
            int column = (int)(localX - _localPosition.X) / _cellSize;
            int row = (int)(localY - _localPosition.Y) / _cellSize + _topRow;
            return row * _cellsWide + column;
        }

        public void ScrollUp()
        {
            if (_topRow > 0)
                _topRow--;
        }

        public void ScrollDown()
        {
            if (_topRow < _rowCellCounts.Count - VisibleRows)
                _topRow++;
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 parentPosition)
        {
            int rows = Math.Min(VisibleRows, _rowCellCounts.Count - _topRow);
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < _cellsWide; column++)
                {
                    Rectangle cell = new Rectangle((int)(parentPosition.X + _localPosition.X) + column * _cellSize + 1, (int)(parentPosition.Y + _localPosition.Y) + row * _cellSize + 1, _cellSize - 2, _cellSize - 2);
                    spriteBatch.Draw(Graphics._whiteSquare, cell, Color.Cyan * 0.08f);
                }
            }
        }
    }
}
