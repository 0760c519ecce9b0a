using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Xenostone outcrop on a ceiling that drips xenite now and then. A spell bound to it is cast
    /// from the drip point whenever a spell hits it.
    /// </summary>
    class SP_XenostoneDripper : RiggedStaticPrefab
    {
        private const int MIN_DRIP_MS = 2000;
        private const int MAX_DRIP_MS = 5000;

        private static int[,] _tileData = new int[2, 2] { { 999, 999 }, { 0, 0 } };

        private Spell _boundSpell;
        private float _nextDripMS = MAX_DRIP_MS;

        public SP_XenostoneDripper() : base("Xenostone Dripper", _tileData, StaticPrefabType.XENOSTONE_DRIPPER)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/XenostoneDripper/xenostone_dripper_", "idle", "drip");
            _requiresFloor = false;
            _attachedToCeiling = true;
            State = "idle";
            Description = "A growth of xenostone that slowly drips a glowing liquid.";
            CodexCategory = "Alien Architecture";
        }

        public Vector2 DripPoint
        {
            get { return new Vector2(GlobalCenter.X, Y + Height); }
        }

        public void BindSpell(Spell spell)
        {
            _boundSpell = spell;
        }

        public void HitBySpell(Spell spell)
        {
            if (_boundSpell != null && Map != null)
            {
                _boundSpell.AttemptCast(Map, null, DripPoint, new Vector2(0, 1), MathUtils.random.Next(), 1f);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            _nextDripMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_nextDripMS <= 0)
            {
                _nextDripMS = MathUtils.random.Next(MIN_DRIP_MS, MAX_DRIP_MS);
                _animationPlayer.StartAnimation("drip", false);
                ParticleHandler.TriggerManagedOnce("ParticleEffects/xenostone_drip", DripPoint, ParticleDepth.OVER_LIGHTING, 0f);
            }
        }

        protected override void KeyframeTriggerEvent(object sender, Demina.KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete" && _animationPlayer.CurrentAnimation == "drip")
            {
                _animationPlayer.StartAnimation("idle", false);
            }
        }
    }
}
