using Demina;
using SignsOfLife.Network;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Hangar airlock door that can freeze shut ("iced"). Heat shots thaw it a little at a time;
    /// once thawed it is an ordinary door again.
    /// </summary>
    class SP_HephaestusAirlockDoor : RiggedDoor
    {
        private const int HEAT_HITS_TO_THAW = 5;

        private static int[,] _tileData = new int[4, 1] { { 999 }, { 999 }, { 999 }, { 999 } };
        private static int[,] _openTileData = new int[4, 1] { { 0 }, { 0 }, { 0 }, { 0 } };

        private int _heatHits;

        public SP_HephaestusAirlockDoor() : base("Hephaestus Airlock Door", _tileData, _openTileData, StaticPrefabType.HEPHAESTUS_HANGAR_AIRLOCK_DOOR, "Animations/Prefabs/StaticPrefabs/HephaestusAirlockDoor/hephaestus_airlock_door_")
        {
            _animationPlayer.AddAnimation("iced", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/HephaestusAirlockDoor/hephaestus_airlock_door_iced"));
            Description = "An airlock door. Frost builds up on it quickly out here.";
        }

        protected override bool CanBeUsedBy(Entities.PlayerEntity playerEntity)
        {
            return State != "iced";
        }

        public void HitByHeat()
        {
            if (State != "iced" || !NetworkUtils.IsHost)
            {
                return;
            }
            _heatHits++;
            if (_heatHits >= HEAT_HITS_TO_THAW)
            {
                _heatHits = 0;
                SetState("closed", true);
            }
        }

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            if (state == "iced")
            {
                State = state;
                _animationPlayer.StartAnimation("iced", false);
                SetTileData(_closedTileData);
            }
            base.SetState(state, networkUpdate, alternateID);
        }
    }
}
