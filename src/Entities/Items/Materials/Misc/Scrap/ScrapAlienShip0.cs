/*
 * Defines seven alien ship scrap variants, ScrapAlienShip0 to ScrapAlienShip6, each binding one
 * alien_ship_scrap sprite to its own inventory type and display name. None of them sets a
 * description, grinder drops or Stackable, so all stay non-stackable as Scrap leaves them.
 */
namespace SignsOfLife.Entities.Items.Materials.Misc.Scrap
{
    internal class ScrapAlienShip0 : Scrap
    {
        public ScrapAlienShip0() 
            : base ("alien_ship_scrap_0")
        {
            Name = "Purple metal scrap";
            NewInventoryItemType = InventoryItemType.SCRAP_ALIEN_SHIP_0;
        }
    }
    /// <summary>
    /// Uses sprite alien_ship_scrap_1 with inventory type SCRAP_ALIEN_SHIP_1; the remaining classes
    /// pair the sprite index and inventory type index the same way, up to 6.
    /// </summary>
    internal class ScrapAlienShip1 : Scrap
    {
        public ScrapAlienShip1()
            : base("alien_ship_scrap_1")
        {
            Name = "Black alien_ship_scrap_1";
            NewInventoryItemType = InventoryItemType.SCRAP_ALIEN_SHIP_1;
        }
    }
    internal class ScrapAlienShip2 : Scrap
    {
        public ScrapAlienShip2()
            : base("alien_ship_scrap_2")
        {
            Name = "Black alien_ship_scrap_2";
            NewInventoryItemType = InventoryItemType.SCRAP_ALIEN_SHIP_2;
        }
    }
    internal class ScrapAlienShip3 : Scrap
    {
        public ScrapAlienShip3()
            : base("alien_ship_scrap_3")
        {
            Name = "Black alien_ship_scrap_3";
            NewInventoryItemType = InventoryItemType.SCRAP_ALIEN_SHIP_3;
        }
    }
    internal class ScrapAlienShip4 : Scrap
    {
        public ScrapAlienShip4()
            : base("alien_ship_scrap_4")
        {
            Name = "Black alien_ship_scrap_4";
            NewInventoryItemType = InventoryItemType.SCRAP_ALIEN_SHIP_4;
        }
    }
    internal class ScrapAlienShip5 : Scrap
    {
        public ScrapAlienShip5()
            : base("alien_ship_scrap_5")
        {
            Name = "Black alien_ship_scrap_5";
            NewInventoryItemType = InventoryItemType.SCRAP_ALIEN_SHIP_5;
        }
    }
    internal class ScrapAlienShip6 : Scrap
    {
        public ScrapAlienShip6()
            : base("alien_ship_scrap_6")
        {
            Name = "Black alien_ship_scrap_6";
            NewInventoryItemType = InventoryItemType.SCRAP_ALIEN_SHIP_6;
        }
    }
}
