using System;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Broken reflector on the carrier. Its shield, a circle of _range around _shieldOffset, sends
    /// xenite shots on along _shieldRotation while the reflector stands "idle".
    /// </summary>
    class SP_XenoidCarrierDerelictReflectorMount : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[2, 2] { { 0, 0 }, { 999, 999 } };

        public Vector2 _shieldOffset = new Vector2(32, 16);
        public float _shieldRotation = -MathHelper.PiOver2;
        public float _range = 24f;

        public SP_XenoidCarrierDerelictReflectorMount() : base("Xenoid Carrier Derelict Reflector Mount", _tileData, StaticPrefabType.XENOID_CARRIER_DERELICT_REFLECTOR_MOUNT)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/XenoidCarrierDerelictReflectorMount/xenoid_carrier_derelict_reflector_mount_", "idle", "reflect");
            CanRotate = true;
            State = "idle";
            Description = "A damaged alien mount holding a faintly shimmering shield.";
            CodexCategory = "Alien Architecture";
        }

        public override void UpdateRotation()
        {
            base.UpdateRotation();
            _shieldRotation = _rotation - MathHelper.PiOver2;
        }

        public bool CanReflectShield()
        {
            return State == "idle";
        }

        public bool IsShieldAtPoint(Vector2 globalPoint)
        {
            return Vector2.Distance(Position + _shieldOffset, globalPoint) <= _range;
        }

        public void PlayReflectAnimation()
        {
            _animationPlayer.StartAnimation("reflect", false);
        }

        protected override void KeyframeTriggerEvent(object sender, Demina.KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete" && _animationPlayer.CurrentAnimation == "reflect")
            {
                _animationPlayer.StartAnimation("idle", false);
            }
        }
    }
}
