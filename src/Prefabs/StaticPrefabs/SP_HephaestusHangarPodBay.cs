using System.Collections.Generic;
using SignsOfLife.Entities.Items;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Pod bay of the Hephaestus hangar. When "lowered" its power socket takes a power core;
    /// a "disabled" bay does not open.
    /// </summary>
    class SP_HephaestusHangarPodBay : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[3, 4] { { 0, 0, 0, 0 }, { 0, 0, 0, 0 }, { 999, 999, 999, 999 } };

        private GUMP_PowerSocket _powerSocketGump;

        public SP_HephaestusHangarPodBay() : base("Hephaestus Hangar Pod Bay", _tileData, StaticPrefabType.HEPHAESTUS_HANGAR_POD_BAY)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/HephaestusHangarPodBay/hephaestus_hangar_pod_bay_", "disabled", "lowered");
            _powerSocketGump = new GUMP_PowerSocket();
            _powerSocketGump.AllowedItems = new List<InventoryItemType>() { InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.power_core") };
            _powerSocketGump.SetPhysicalStaticPrefab(this);
            HasCursorOverride = true;
            State = "disabled";
            Description = "A docking bay for a small pod. Its systems need a power core.";
            CodexCategory = "Human Technology";
        }

        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            base.RightClicked(globalMouseX, globalMouseY);
            if (State != "lowered")
            {
                return;
            }
            if (!SpaceGame._playerEntity.IsMenuOpen)
            {
                SpaceGame._playerEntity.IsMenuOpen = true;
            }
            SpaceGame._hud.AddTempUIElement(_powerSocketGump);
        }
    }
}
