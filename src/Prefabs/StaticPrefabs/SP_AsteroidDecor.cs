namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Scenery of the asteroid, one sprite of the prefab sheet standing centred on the footprint's
    /// bottom edge.
    /// </summary>
    abstract class SP_AsteroidDecor : SpriteStaticPrefab
    {
        public SP_AsteroidDecor(string name, string spriteName, int[,] tileData, StaticPrefabType prefabType) : base(name, tileData, prefabType, ContentHandler.PREFAB_TEXTURE_PATH)
        {
            _currentBounds = ContentHandler.GetPrefabTextureBounds(spriteName);
            HorizontalDrawAnchor = HorizontalDrawAnchor.CENTER_ALIGNED;
            VerticalDrawAnchor = VerticalDrawAnchor.BOTTOM_ALIGNED;
            CanFlip = true;
            _density = 512;
            CodexCategory = "Asteroid Environmental";
        }
    }
}
