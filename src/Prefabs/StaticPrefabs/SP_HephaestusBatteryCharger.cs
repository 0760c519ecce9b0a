using Demina;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Wall charger of the Hephaestus. A battery put in its socket gump is filled while it is
    /// switched on: "idle", "charge", then "charged" when the charge animation ends.
    /// </summary>
    class SP_HephaestusBatteryCharger : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[2, 2] { { 0, 0 }, { 0, 0 } };

        private GUMP_PowerSocket _powerSocketGump;

        public SP_HephaestusBatteryCharger() : base("Hephaestus Battery Charger", _tileData, StaticPrefabType.HEPHAESTUS_BATTERY_CHARGER)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/HephaestusBatteryCharger/hephaestus_battery_charger_", "idle", "charge", "charged");
            _powerSocketGump = new GUMP_PowerSocket();
            _powerSocketGump.IsHephBatteryCharger = true;
            _powerSocketGump.SetPhysicalStaticPrefab(this);
            _requiresFloor = false;
            HasCursorOverride = true;
            State = "idle";
            Description = "A charger for standard batteries.";
            CodexCategory = "Human Technology";
        }

        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            base.RightClicked(globalMouseX, globalMouseY);
            if (!SpaceGame._playerEntity.IsMenuOpen)
            {
                SpaceGame._playerEntity.IsMenuOpen = true;
            }
            SpaceGame._hud.AddTempUIElement(_powerSocketGump);
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete" && _animationPlayer.CurrentAnimation == "charge")
            {
                if (_powerSocketGump.HasContents())
                {
                    _powerSocketGump.FinishedCharge();
                }
                _powerSocketGump.SetPowered(false);
                SetState("charged", false);
            }
        }
    }
}
