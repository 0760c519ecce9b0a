namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// A spine shot from a crawler shield; it flies and sticks like an arrow.
    /// </summary>
    class CrawlerSpine : Arrow
    {
        public CrawlerSpine() : base("crawler_spine", "Crawler Spine")
        {
            Name = "Crawler Spine";
            Description = "A barbed spine shed by a crawler.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.CRAWLER_SPINE;
        }
    }
}
