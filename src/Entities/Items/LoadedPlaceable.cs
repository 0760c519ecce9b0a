using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// A placeable defined by mod data. The attach rules come from the data; the attached
    /// variants are sprites of the mod's own sheet, named in the data (the default sprite stands
    /// in for a missing one).
    /// </summary>
    class LoadedPlaceable : Placeable
    {
        public string AttachedGroundSpriteName { get; set; }
        public string AttachedBackgroundSpriteName { get; set; }
        public string AttachedSideSpriteName { get; set; }

        bool _boundsLoaded;

        public LoadedPlaceable()
        {
        }

        /// <summary>
        /// The sprite bounds are given after JSON initialisation, so the variants are read the
        /// first time the item is used in the world.
        /// </summary>
        void EnsureBounds()
        {
            if (_boundsLoaded || SpriteBounds == Rectangle.Empty)
            {
                return;
            }
            _boundsLoaded = true;
            _defaultBounds = SpriteBounds;
            _currentBounds = SpriteBounds;
            _attachedGroundBounds = GetVariantBounds(AttachedGroundSpriteName);
            _attachedBackgroundBounds = GetVariantBounds(AttachedBackgroundSpriteName);
            _attachedRight = GetVariantBounds(AttachedSideSpriteName);
        }

        Rectangle GetVariantBounds(string spriteName)
        {
            if (spriteName == null || InventoryTextureDictionary == null || !InventoryTextureDictionary.ContainsKey(spriteName))
            {
                return _defaultBounds;
            }
            return InventoryTextureDictionary[spriteName];
        }

        public override void PlacedInWorld(Map map)
        {
            EnsureBounds();
            base.PlacedInWorld(map);
        }

        public override void Update(GameTime gameTime, Map map)
        {
            EnsureBounds();
            base.Update(gameTime, map);
        }

        public override InventoryItem Clone()
        {
            LoadedPlaceable item = (LoadedPlaceable)base.Clone();
            item._boundsLoaded = false;
            return item;
        }
    }
}
