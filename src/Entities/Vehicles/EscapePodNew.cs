using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Vehicles
{
    /// <summary>
    /// The flying escape pod: it hovers at a set height above the ground and flies to a set
    /// point, or where its passenger steers when manual control is allowed.
    /// _additionalOverrideDistance keeps it drawn and updated from further away while a cutscene
    /// shrinks it into the distance.
    /// </summary>
    class EscapePodNew : Vehicle
    {
        private const float MAX_SPEED = 8f;

        public bool AllowManualControl = true;
        public float _additionalOverrideDistance;
        private float _hoverHeight = 100f;
        private Vector2? _destPos;

        public EscapePodNew(Map map, Vector2 position)
            : base(map, position, 128, 160, "escape_pod_new")
        {
            MovementState = MovementState.FLYING;
        }

        public void SetHoverHeight(float hoverHeight)
        {
            _hoverHeight = hoverHeight;
        }

        public void SetDestPos(Vector2 destPos)
        {
            _destPos = destPos;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            int tileX = (int)((X + Width / 2) / 32f);
            float groundY = map.GetHighestBlock(tileX) * 32f;
            float goalY = groundY - _hoverHeight - Height;

            float goalVelX = 0f;
            if (AllowManualControl && HasPassengers && SpaceGame._playerEntity != null)
            {
                if (SpaceGame._playerEntity.MovingLeft)
                    goalVelX = -MAX_SPEED;
                else if (SpaceGame._playerEntity.MovingRight)
                    goalVelX = MAX_SPEED;
            }
            else if (_destPos.HasValue)
            {
                float dx = _destPos.Value.X - X;
                goalVelX = Math.Abs(dx) < 4f ? 0f : MathHelper.Clamp(dx * 0.05f, -MAX_SPEED, MAX_SPEED);
            }
            VelX = MathHelper.Lerp(VelX, goalVelX, 0.05f);
            VelY = MathHelper.Clamp((goalY - Y) * 0.05f, -MAX_SPEED, MAX_SPEED);
            base.Update(gameTime, map);
        }
    }
}
