/*
 * Cutscene that, when started, takes manual control away from the given escape pod, sets its hover
 * height to 50 and sends it 1000 units along positive X from where it is; its Update only runs the
 * base cutscene update.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Vehicles;

namespace SignsOfLife.Cutscenes
{
    class CS_HephaestusEscapePod : Cutscene
    {
        private EscapePodNew _escapePod;

        public CS_HephaestusEscapePod(EscapePodNew escapePod)
        {
            _escapePod = escapePod;
        }

        public override void Start()
        {
            base.Start();

            _escapePod.SetHoverHeight(50);
            _escapePod.AllowManualControl = false;
            _escapePod.SetDestPos(_escapePod.Pos + new Vector2(1000, 0));
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

        }
    }
}
