/*
 * An alien that alternates between walking and standing on random timers. Each Update runs the
 * base update and then one branch chosen by isMoving. Each branch cross-fades to its animation,
 * adds the frame's elapsed milliseconds to its own timer, and flips isMoving once that timer
 * passes its limit. A pause can end with a turn-around.
 */
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities
{
	class OldAlienEntity : RiggedEntity
	{
		double _testCurTime;
		double _testNextTime;
		double _waitTime;
		double _curWaitTime;

		public OldAlienEntity (float x, float y, int width, int height) : base (x, y, width, height)
		{
			Name = "Alien";

			AddAnimation("walk", ContentHandler.GetAnimation("Animations/Enemies/Alien/_alienWalk-WIP"));
			AddAnimation("stand", ContentHandler.GetAnimation("Animations/Enemies/Alien/alien_default"));
			StartAnimation("stand");

			isMoving = true;
			_speed = 0.5f;

			_testCurTime = 0;
			_testNextTime = 0;

			_waitTime = 0;
			_curWaitTime = 0;

			_animationOffsetX += 20;
			_animationOffsetY += 23;
		}

		public override void Update (GameTime gameTime, Map map)
		{
			base.Update (gameTime, map);

			if (isMoving)
			{				
				// Checking Transitioning keeps the 0.25 cross-fade from restarting on every frame
				// while it runs.
				if (_animationPlayer.CurrentAnimation != "walk" && !_animationPlayer.Transitioning)
				{
					_animationPlayer.TransitionToAnimation("walk", 0.25f);
				}

				_testCurTime += gameTime.ElapsedGameTime.Milliseconds;

				// _testNextTime starts at 0, so the first frame with nonzero elapsed time ends the
				// first walk at once. Later walks last 650 to 900 ms.
				if (_testCurTime > _testNextTime)
				{
					_testCurTime = 0;
					_testNextTime = MathUtils.random.NextDouble() * 250d + 650d;

					isMoving = false;
				}
			}
			else
			{
				if (_animationPlayer.CurrentAnimation != "stand" && !_animationPlayer.Transitioning)
				{
					_animationPlayer.TransitionToAnimation("stand", 0.25f);
				}				

				_curWaitTime += gameTime.ElapsedGameTime.Milliseconds;

				if (_curWaitTime > _waitTime)
				{
					_curWaitTime = 0;
					// The next pause is drawn from 500 to 2000 ms. For example, NextDouble 0.5
					// gives 1250 ms. _waitTime starts at 0, so the first pause ends on the first
					// frame with nonzero elapsed time.
					_waitTime = MathUtils.random.NextDouble() * 1500d + 500d;

					// Half of the time the alien turns: Direction 1 becomes -1 with IsFlipped
					// false, and any other value becomes 1 with IsFlipped true.
					if (MathUtils.random.NextDouble() < 0.5)
					{
						if (Direction == 1)
						{
							Direction = -1;
							IsFlipped = false;
						}
						else
						{
							Direction = 1;
							IsFlipped = true;
						}						
					}

					isMoving = true;
				}
			}
		}
	}
}
