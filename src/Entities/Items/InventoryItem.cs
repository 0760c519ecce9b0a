using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items
{
    abstract class InventoryItem : DynamicEntity
    {
        static string _inventoryTexturePath = "SpriteSheets/InventorySpriteSheet";

        Rectangle _spriteBounds;
        Texture2D _texture;

        public InventoryItem() : this(0, 0, Rectangle.Empty)
        {
        }

        public InventoryItem(float x, float y, Rectangle spriteBounds) : this(x, y, ContentHandler.GetTexture(_inventoryTexturePath), spriteBounds)
        {
        }

        public InventoryItem(float x, float y, Texture2D texture, Rectangle spriteBounds) : base(x, y, spriteBounds.Width, spriteBounds.Height)
        {
            _texture = texture;
            _spriteBounds = spriteBounds;
        }
    }
}
