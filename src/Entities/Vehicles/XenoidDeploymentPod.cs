using Microsoft.Xna.Framework;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Vehicles
{
    /// <summary>
    /// A xenoid drop pod: it falls from the sky (the map pulls it down), lands with a crash,
    /// lets out a squad of xenoid scouts, and crumbles away a while later.
    /// </summary>
    class XenoidDeploymentPod : Vehicle
    {
        private const int LINGER_MS = 30000;
        private int _lingerMS = LINGER_MS;

        public XenoidDeploymentPod(Map map, Vector2 position)
            : base(map, position, 96, 128, "xenoid_deployment_pod")
        {
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            if (_landed)
            {
                _lingerMS -= gameTime.ElapsedGameTime.Milliseconds;
                if (_lingerMS <= 0)
                {
                    IsDead = true;
                }
            }
        }

        protected override void Landed()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/pod_crash_impact", new Vector2(X + Width / 2, Y + Height), ParticleDepth.OVER_LIGHTING, 0f);
            if (!NetworkUtils.IsHost)
                return;

            int count = MathUtils.random.Next(2, 4);
            for (int i = 0; i < count; i++)
            {
                XenoidScout scout = new XenoidScout();
                scout.X = X + Width / 2 - scout.Width / 2 + (i - count / 2) * 40;
                scout.Y = Y + Height - scout.Height;
                _map.AddMobToWorld(scout, true, false);
            }
        }
    }
}
