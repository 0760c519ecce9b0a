/*
 * Defines six escape pod scrap variants, PodScrap0 to PodScrap5. They differ only in sprite and
 * inventory type and share the name Escape Pod Scrap. Each one inherits PodScrap's description and
 * grinder drops. None of them sets Stackable, so each keeps the false value that Scrap assigns.
 */
namespace SignsOfLife.Entities.Items.Materials.Misc.Scrap
{
    internal class PodScrap0 : PodScrap
    {
        public PodScrap0() 
            : base ("pod_scrap_0")
        {
            Name = "Escape Pod Scrap";
            NewInventoryItemType = InventoryItemType.POD_SCRAP_0;
        }
    }
    /// <summary>
    /// Same pattern as PodScrap0; only the pod_scrap_1 sprite and the POD_SCRAP_1 inventory type
    /// change, and the later classes follow the same index pairing.
    /// </summary>
    internal class PodScrap1 : PodScrap
    {
        public PodScrap1()
            : base("pod_scrap_1")
        {
            Name = "Escape Pod Scrap";
            NewInventoryItemType = InventoryItemType.POD_SCRAP_1;
        }
    }
    internal class PodScrap2 : PodScrap
    {
        public PodScrap2()
            : base("pod_scrap_2")
        {
            Name = "Escape Pod Scrap";
            NewInventoryItemType = InventoryItemType.POD_SCRAP_2;
        }
    }
    internal class PodScrap3 : PodScrap
    {
        public PodScrap3()
            : base("pod_scrap_3")
        {
            Name = "Escape Pod Scrap";
            NewInventoryItemType = InventoryItemType.POD_SCRAP_3;
        }
    }
    internal class PodScrap4 : PodScrap
    {
        public PodScrap4()
            : base("pod_scrap_4")
        {
            Name = "Escape Pod Scrap";
            NewInventoryItemType = InventoryItemType.POD_SCRAP_4;
        }
    }
    internal class PodScrap5 : PodScrap
    {
        public PodScrap5()
            : base("pod_scrap_5")
        {
            Name = "Escape Pod Scrap";
            NewInventoryItemType = InventoryItemType.POD_SCRAP_5;
        }
    }
}
