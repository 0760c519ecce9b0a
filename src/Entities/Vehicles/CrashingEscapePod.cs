using Microsoft.Xna.Framework;
using SignsOfLife.Cutscenes;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Vehicles
{
    /// <summary>
    /// The pod of the crash opening: it hangs high up, burning, until it is let fall; it then
    /// drops to the ground it was aimed at and smashes there, throwing its passenger out and
    /// breaking apart.
    /// </summary>
    class CrashingEscapePod : Vehicle
    {
        public bool Falling;
        public bool EngineFlameout;
        private CS_PodSmashIntro _cutscene;
        private float _landingY = float.MaxValue;
        private int _pIDFlame;

        public CrashingEscapePod(Map map, Vector2 position, CS_PodSmashIntro cutscene)
            : base(map, position, 128, 200, "escape_pod_crashing")
        {
            _cutscene = cutscene;
            _pIDFlame = ParticleHandler.GetNextParticleID();
        }

        /// <summary>Finds the top of the ground under the pod, where it will come down.</summary>
        public void DetermineLandingPosition()
        {
            int tileX = (int)((X + Width / 2) / 32f);
            _landingY = _map.GetHighestBlock(tileX) * 32f - Height;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            if (IsDead)
                return;

            if (Falling)
            {
                Physics.ApplyGravity(this, 2f);
            }
            else
            {
                VelY = 4f;
            }
            if (!EngineFlameout)
            {
                ParticleHandler.TriggerManagedPersistent(_pIDFlame, "ParticleEffects/pod_thrusters", new Vector2(X + Width / 2, Y + Height), ParticleDepth.OVER_LIGHTING, 0f);
            }

            base.Update(gameTime, map);
            if (!_landed && Y >= _landingY)
            {
                _landed = true;
                Landed();
            }
        }

        protected override void Landed()
        {
            RemovePassengers();
            _cutscene?.Smashed(this);
            IsDead = true;
        }
    }
}
