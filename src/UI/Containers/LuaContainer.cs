/*
 * A container whose look is supplied at run time: SetGump installs a custom texture and sizes the
 * container from it, and SetItemBounds records where items sit. SetSimple switches between a
 * shared simple texture and the stored gump, restoring the gump item bounds when leaving simple
 * mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.UI.Containers
{
    class LuaContainer : Container
    {
        private Texture2D _gumpTexture;
        private Rectangle _gumpItemBounds;

        public LuaContainer() : base() { }

        public void SetGump(Texture2D gumpTexture)
        {
            _gumpTexture = gumpTexture;
            _texture = gumpTexture;

            _spriteBounds = _texture.Bounds;

            _width = _spriteBounds.Width;
            _height = _spriteBounds.Height;
        }

        public Texture2D GetGump()
        {
            return _gumpTexture;
        }

        public Rectangle GetItemBounds()
        {
            return _gumpItemBounds;
        }

        public void SetItemBounds(int x, int y, int width, int height)
        {
            _gumpItemBounds = new Rectangle(x, y, width, height);
            // The bounds are kept in two fields so SetSimple(false) can restore the gump layout
            // after the active bounds have changed.
            _itemBounds = _gumpItemBounds;
        }

        public void SetCloseButtonCenter(float x, float y)
        {
            CloseButtonCenter = new Vector2(x, y);
        }

        public override void SetSimple(bool simple)
        {
            DisplayingSimple = simple;
            if (simple)
            {
                _texture = ContentHandler.GetTexture(_containerRootTexturePath + "simple_inventory_secondary_clean");

                _spriteBounds = _texture.Bounds;

                _width = _spriteBounds.Width;
                _height = _spriteBounds.Height;
            }
            else
            {
                // SetGump must have run first; with no gump set, the Bounds read below fails on
                // null.
                _texture = _gumpTexture;

                _spriteBounds = _texture.Bounds;

                _width = _spriteBounds.Width;
                _height = _spriteBounds.Height;

                _itemBounds = _gumpItemBounds;
            }

            // Runs after the texture and size are updated, in either branch.
            InitializeTooltips();
        }
    }
}
