using Microsoft.Xna.Framework;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// An arrow with a burning head: it lights its surroundings while flying and after it lands.
    /// </summary>
    class FlareArrowAmmo : Arrow
    {
        public FlareArrowAmmo() : base("arrow_flare", "Flare Arrow")
        {
            Name = "Flare Arrow";
            Description = "An arrow whose head burns brightly, lighting up wherever it lands.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.FLARE_ARROW;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            if (IsInWorld && map != null)
            {
                map.NaiveLightRadiusDynamic(CurGlobalCenter, 4);
            }
        }
    }
}
