using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Cutscenes;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Vehicles
{
    /// <summary>
    /// The escape pod of the opening: it falls from orbit with its passenger, fires its high
    /// thrusters to slow the descent, is steered by its passenger once control is allowed, tells
    /// the cutscene when it is down, and then lets its passenger climb out.
    /// </summary>
    class EscapePod : Vehicle
    {
        private const float FREE_FALL_SPEED = 15f;
        private const float THRUSTER_FALL_SPEED = 6f;
        private const float STEER_SPEED = 8f;

        public bool _allowControl;
        private bool _highThrusters;
        private SunnyIntro _cutscene;
        private int _pIDThruster;

        public EscapePod(Map map, Vector2 position, SunnyIntro cutscene)
            : base(map, position, 128, 200, "escape_pod")
        {
            _cutscene = cutscene;
            _pIDThruster = ParticleHandler.GetNextParticleID();
        }

        /// <summary>Fires the braking thrusters for the rest of the descent.</summary>
        public void EngageHighThrusters()
        {
            _highThrusters = true;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            if (!_landed)
            {
                Physics.ApplyGravity(this, 1f);
                float maxFall = _highThrusters ? THRUSTER_FALL_SPEED : FREE_FALL_SPEED;
                if (VelY > maxFall)
                    VelY = MathHelper.Lerp(VelY, maxFall, 0.1f);
                if (_highThrusters)
                    ParticleHandler.TriggerManagedPersistent(_pIDThruster, "ParticleEffects/pod_thrusters", new Vector2(X + Width / 2, Y + Height), ParticleDepth.OVER_LIGHTING, 0f);
                // Once allowed, the passenger steers the descent left and right.
                if (_allowControl && SpaceGame._playerEntity != null && IsPassenger(SpaceGame._playerEntity))
                {
                    float goalVelX = SpaceGame._playerEntity.MovingLeft ? -STEER_SPEED : SpaceGame._playerEntity.MovingRight ? STEER_SPEED : 0f;
                    VelX = MathHelper.Lerp(VelX, goalVelX, 0.05f);
                }
            }
            base.Update(gameTime, map);

            // Once allowed, moving or jumping takes the passenger out.
            if (_landed && _allowControl && HasPassengers && SpaceGame._playerEntity != null
                && (SpaceGame._playerEntity.MovingLeft || SpaceGame._playerEntity.MovingRight || SpaceGame._playerEntity.HoldingSpace))
            {
                RemovePassengers();
            }
        }

        protected override void Landed()
        {
            _highThrusters = false;
            VelX = 0f;
            _map.SetFlagValue("LANDED_ON_ASTEROID", true);
            _cutscene?.PodLanded();
        }
    }
}
