/*
 * Satchel item whose container UI is a campfire window built from the given static prefab; that
 * window is linked back to this item, which carries the CAMPFIRE_SATCHEL inventory type.
 */
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Entities.Items.Containers
{
    class CampfireSatchel : ContainerItem
    {
        public CampfireSatchel(StaticPrefab staticPrefab) : base(0, 0, new GUMP_Campfire(staticPrefab), ContentHandler.GetItemTextureBounds("container_leather_satchel"))
        {
            this.Name = "Leather Satchel";
            this.Description = "A tidy leather satchel, whose primary purpose is to carry various goods.";

            this.GetContainerUI().SetPhysicalItem(this);

            this.NewInventoryItemType = InventoryItemType.CAMPFIRE_SATCHEL;

        }
    }
}
