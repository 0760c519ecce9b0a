using Demina;
using SignsOfLife.Entities;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Surgery chair that installs cybernetics. The player reclines in it, the cybernetics window
    /// plays one surgery state at a time, and each finished animation moves that window on.
    /// </summary>
    class SP_CyberneticsStation : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[3, 3] { { 0, 0, 0 }, { 0, 0, 0 }, { 999, 999, 999 } };

        private static readonly string[] _stateNames = new string[] { "idle", "recline", "reclined", "rise",
            "remove_front_leg", "append_front_leg", "fuse_front_leg", "remove_front_arm", "append_front_arm", "fuse_front_arm",
            "remove_heart", "append_heart", "fuse_heart", "remove_stomach", "append_stomach", "fuse_stomach",
            "remove_lungs", "append_lungs", "fuse_lungs", "remove_eyes", "append_eyes", "fuse_eyes" };

        private PlayerEntity _patient;

        public SP_CyberneticsStation() : base("Cybernetics Station", _tileData, StaticPrefabType.CYBERNETICS_STATION)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/CyberneticsStation/cybernetics_station_", _stateNames);
            HasCursorOverride = true;
            State = "idle";
            Description = "An automated surgery station that installs cybernetic implants.";
            CodexCategory = "Human Technology";
        }

        /// <summary>
        /// Walking up to the station seats the player in it.
        /// </summary>
        public override void Reached(Entity entity)
        {
            PlayerEntity playerEntity = entity as PlayerEntity;
            if (playerEntity != null && _patient == null)
            {
                playerEntity.MountStaticPrefab(this, "sit", false, 0);
            }
        }

        public void BeginInstall(PlayerEntity playerEntity)
        {
            _patient = playerEntity;
            if (playerEntity.GetPrefabMountedOn() != this)
            {
                playerEntity.MountStaticPrefab(this, "sit", false, 0);
            }
            SetState("recline", true);
        }

        public void SurgeryFinished()
        {
            SetState("rise", true);
        }

        public void ClearData()
        {
            _patient = null;
        }

        public override void PlayerStood(PlayerEntity playerEntity)
        {
            if (playerEntity == _patient)
            {
                ClearData();
                SetState("idle", true);
            }
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString != "animationComplete")
            {
                return;
            }
            string current = _animationPlayer.CurrentAnimation;
            if (current == "recline")
            {
                SetState("reclined", false);
            }
            else if (current == "rise")
            {
                SetState("idle", false);
            }
            else if (current != "idle" && current != "reclined" && _patient == SpaceGame._playerEntity)
            {
                SetState("reclined", false);
                SpaceGame._hud._cyberneticsWindow.InstallPendingImplant();
                SpaceGame._hud._cyberneticsWindow.FinishedSurgeryAction();
            }
        }
    }
}
