/*
 * Shows a deposit through a Spriter animator that plays an idle loop and lights a small radius
 * around its center on each update. Reaching the homeward state plays that clip, and when the clip
 * finishes the object marks itself dead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace SignsOfLife.Prefabs.StaticPrefabs
{
	class SP_LivingXenostone : LoadedPrefab
	{

		#region CONSTRUCTORS

		public SP_LivingXenostone()
		{
			Name        = "Strange Moving Deposit";
			Description = "This is a glowing mineral deposits that is moving rhythmically, almost as if it is alive.";
			CodexCategory = "Strange Environmental";
			HasCursorOverride = true;
			AnimationType = PrefabAnimationType.SPRITER;
			SpriterAnimator = Spriter.SpriterUtils.LoadSpriterAnimator("Spriter/Structures/Environmental/LivingXenostone/livingXenostone");
			SpriterAnimator.EventTriggered += _animator_EventTriggered;
			SpriterAnimator.AnimationFinished += _animator_AnimationFinished;
			HorizontalAnchor = DrawAnchor.CENTER_ALIGNED;
			VerticalAnchor   = DrawAnchor.BOTTOM_ALIGNED;
			// This runs after the animator is loaded and its handlers are attached, because
			// SetState calls Play on it; networkUpdate is passed as false.
			SetState("idle", false);
			_density = 999;
			CanBeShot = true;
			AnimationWidth = 128;
			AnimationHeight = 200;
			// The bounds run from x -96 to 96 and from y -288 up to 0, which fits the centered,
			// bottom-aligned anchors.
			SetDrawBounds(new Rectangle(-96, -288, 192, 288));
			_tileData = _myTileData;
			StaticPrefabType = StaticPrefabType.LIVING_XENOSTONE;
			DrawsInSpriteBatch = true;
		}

		#endregion CONSTRUCTORS

        protected override void _animator_EventTriggered(string eventName)
        {
        }

        protected override void _animator_AnimationFinished(string animationName)
        {
            // Only the homeward clip ends the object; finishing idle leaves it alive.
            if (animationName == "homeward") _isDead = true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            Map.LightRadiusSimple(GlobalCenter, 12);
        }

        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
        }

        public override void Initialize()
		{
		}

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            State = state;
            switch (state)
            {
                case "idle":
                    SpriterAnimator.Play("idle");
                    break;
                case "homeward":
                    SpriterAnimator.Play("homeward");
                    break;
            }
            base.SetState(state, networkUpdate, alternateID);
        }

        /// <summary>
        /// The grid has five rows of four cells: the top three rows fill only the middle two
        /// columns, and the bottom two rows span all four.
        /// </summary>
        static int[,] _myTileData = new int[,]
        {   { 0,999,999, 0},
            { 0,999,999, 0},
            { 0,999,999, 0},
            {999,999,999,999},
            {999,999,999,999}
        };
	}
}
