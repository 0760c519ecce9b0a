/*
 * Drives a held mining beam: while the primary attack is held and the player has energy, it plays
 * an activate animation into a looping "blow" animation, aims a beam that eases toward the mouse
 * within a narrow cone around the hold angle, and marches the beam until it meets blocking
 * terrain. Every 150 ms of active firing it damages tiles along the beam and at its end, and each
 * frame it lights the beam path and drives three persistent particle effects. The start and end
 * points from the attack update are stored in shared fields that Update uses on later frames to
 * heat terrain tiles and DrawEffect uses to render the beam. Stopping the attack pauses the sound,
 * plays a wind-down animation and clears the drawing flag so heating and rendering stop.
 */
using System;
using Demina;
using System.Collections.Generic;
using SignsOfLife.Audio;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
	class IndustrialMiningLaser : HeldItem
	{
		/// <summary>
		/// Longest beam, in pixels, that the terrain march walks before giving up without a hit.
		/// </summary>
		static int LASER_MAX_DIST = 1500;

		protected Texture2D _animationTexture;
		protected TextureDictionary _animationDictionary;

		static string _compiledInventoryTexturePath = "SpriteSheets/InventorySpriteSheet";

		/// <summary>
		/// Half-width of the cone around the hold angle that the beam may aim within; starts at
		/// pi/32 (about 0.098 rad), but HandleEaseAngle overwrites this shared static with pi/40.
		/// </summary>
		static float MaxBeamDeviationRad = (float)Math.PI * 0.03125f;
		/// <summary>
		/// Damage amount passed to TileHandler.DamageTile for each tile the beam digs.
		/// </summary>
		static int DigPower = 1;

		private bool _activated = false;

		private Cue _curCue = null;

		private float _power = 60;
		private float _rangePX = 300;
		private float _grabAngleDeg = 30;

		private float _energyCostPerSecond = 15;

		/// <summary>
		/// Countdown, in milliseconds, to the next dig pass; reset to _maxTimeToDigMS each time it
		/// reaches zero.
		/// </summary>
		private float _timeToNextDigMS = 0;

		private int _maxTimeToDigMS = 150;

		/// <summary>
		/// Set only while the beam is firing; gates both tile heating in Update and beam rendering
		/// in DrawEffect.
		/// </summary>
		private bool _drawLaser = false;

		private Vector2 _laserStartPoint;
		private Vector2 _laserEndPoint;

		/// <summary>
		/// Beam angle in radians after easing; seeded by PrimaryAttackStart so the first frame
		/// points straight at the clamped target.
		/// </summary>
		private float _curAngle = 0;

		/// <summary>
		/// Reserved once per instance so each frame's TriggerManagedPersistent call updates the
		/// same effect rather than spawning a new one.
		/// </summary>
		private int _pIDLaserStart;
		private int _pIDLaserEnd;
		private int _pIDTrail;

		private bool _setAngle = false;

		/// <summary>
		/// Pool of heat records; dead entries stay in the list and are reused by TryHeatTile
		/// instead of being removed.
		/// </summary>
		private List<TileHeatData> _heatingTiles = new List<TileHeatData>();

		public IndustrialMiningLaser()
			: base(0, 0, ContentHandler.GetTexture(_compiledInventoryTexturePath), ContentHandler.GetItemTextureBounds("industrial_mining_beam_mk1"))
		{
			Name = "Industrial Mining Laser";
			Description = "This piece of mining equipment harnesses plasma and focused light beams to quickly dig through terrain.";

			Category = "Gadget";

			NewInventoryItemType = InventoryItemType.INDUSTRIAL_MINING_LASER;

			_animationDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/HeavyWeapons/IndustrialMiningBeam/industrialMiningBeamDict");
			_animationTexture = _animationDictionary.Texture;

			_hidesBackArm = true;

			// Hides the player's arm and hand bones because the held item's own animation draws
			// them.
			StartHoldAnimation();

			hide("origin");

			hide("man_upperarm_front");
			hide("man_forearm_front");
			hide("man_upperarm_back");
			hide("man_forearm_back");
			hide("man_hand_front");
			hide("man_hand_back");

			_pIDLaserStart = ParticleHandler.GetNextParticleID();
			_pIDLaserEnd = ParticleHandler.GetNextParticleID();
			_pIDTrail = ParticleHandler.GetNextParticleID();
		}

		protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
		{
			// Chains the one-shot animations: the charge-up leads into the looping active
			// animation, and the charge-down returns to idle hold.
			if (e.TriggerString == "animationComplete")
			{
				if (_holdAnimationPlayer.CurrentAnimation == "activate")
				{
					_holdAnimationPlayer.StartAnimation("blow", false);
				}
				else if (_holdAnimationPlayer.CurrentAnimation == "deactivate")
				{
					_holdAnimationPlayer.StartAnimation("hold", false);
				}
			}
		}

		public override void StartHoldAnimation()
		{
			base.StartHoldAnimation();
			_activated = false;
		}

		public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
		{
			base.Update(gameTime, map, playerEntity);
			// Uses the beam endpoints stored by the last PrimaryAttackUpdate, so heating lags that
			// update by one call and does nothing once _drawLaser is cleared.
			HeatNextTiles();
			for(int i = _heatingTiles.Count-1; i >= 0; i--)
			{
				TileHeatData heatingTile = _heatingTiles[i];
				if(!heatingTile.IsDead)
				{
					heatingTile.Update(gameTime);
				}
			}
		}

		public override void UpdateQuickSlot(GameTime gameTime, Map map, PlayerEntity playerEntity)
		{
			base.UpdateQuickSlot(gameTime, map, playerEntity);
			// Runs the firing logic every quick-slot update, so a toggled quick slot fires
			// continuously.
			PrimaryAttackUpdate(gameTime, _curPlayerEntity);
		}

		protected override void LoadAnimations()
		{
			AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/IndustrialMiningBeam/industrial_mining_beam_idle"));
			AddAnimation("activate", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/IndustrialMiningBeam/industrial_mining_beam_chargeUp"));
			AddAnimation("deactivate", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/IndustrialMiningBeam/industrial_mining_beam_chargeDown"));
			AddAnimation("blow", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/IndustrialMiningBeam/industrial_mining_beam_active"));
			AddAnimation("idle", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/IndustrialMiningBeam/industrial_mining_beam_idle"));
		}

		protected override void DrawHeldItem(SpriteBatch spriteBatch)
		{
			_holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
		}

		Vector2 GetEmitPoint()
		{
			return GetGlobalBonePosition(CurPlayerEntity, "industrial_mining_beam_lens", new Vector2(45, 6));
		}

		float CalcDestAngle()
		{
			Vector2 emitPoint = GetEmitPoint();

			//holds the most up-to-date angle.
			Vector2 holdAngleVec = GeomUtils.angleRadToVector(CurPlayerEntity.GetHoldAngle());
			// Raw hold angle in radians; the clamp below is measured from this.
			float holdAngle = CurPlayerEntity.GetHoldAngle();

			Vector2 globalMousePos = GameInput.GetGlobalMousePosition();
			float mouseAngle = GeomUtils.getAimAngleRad(emitPoint, globalMousePos);

			//how far off from holdangle the shot is.
			float destAngle = 0;
			float angleDiff = GeomUtils.diffAngleRadSlow(holdAngle, mouseAngle);

			// Keeps the beam inside the cone: with a deviation of pi/40 (about 0.0785 rad), a
			// mouse 0.2 rad off the hold angle is clamped to hold angle ± 0.0785, while one 0.05
			// rad off is used as is.
			if (Math.Abs(angleDiff) > MaxBeamDeviationRad)
			{
				// The sign of the difference picks the side of the hold angle the clamp lands on.
				if (angleDiff < 0)
				{
					destAngle = holdAngle + MaxBeamDeviationRad;
				}
				else
				{
					destAngle = holdAngle - MaxBeamDeviationRad;
				}
			}
			else
			{
				destAngle = mouseAngle;
			}

			return destAngle;
		}

		void HandleEaseAngle(GameTime gameTime, float curAngle, float destAngle)
		{
			// Rewrites the shared static, so after the first call CalcDestAngle clamps to pi/40
			// instead of the initial pi/32.
			MaxBeamDeviationRad = (float)Math.PI / 40;
			float angleDiff = GeomUtils.diffAngleRadSlow((float)curAngle, (float)destAngle);

			float diffAbs = Math.Abs(angleDiff);
			// Base turn rate is pi/4 rad per second; at a 16.7 ms frame that is about 0.013 rad.
			float changeFactor = ((float)gameTime.ElapsedGameTime.TotalSeconds) * (float)Math.PI / 4;
			// Jumps straight to the target when it is more than ten deviations away (about 0.785
			// rad) rather than sweeping.
			if (diffAbs > MaxBeamDeviationRad * 10)
			{			
				_curAngle = destAngle;
			}
			else 
			{			
				// Speeds up in proportion to how far off the beam is: a 0.157 rad gap (two
				// deviations) doubles the step to about 0.026 rad per 16.7 ms frame.
				if (diffAbs > MaxBeamDeviationRad)
				{
					changeFactor = changeFactor * diffAbs / MaxBeamDeviationRad;
				}

				// Steps by the rate when the gap is larger, otherwise snaps to avoid overshooting.
				// A positive difference lowers _curAngle. The angle is read from the parameter but
				// written to the field.
				if (Math.Abs(angleDiff) > changeFactor)
				{ 
					if (angleDiff > 0)
					{
						_curAngle -= changeFactor;
					}
					else if (angleDiff < 0)
					{						
						_curAngle += changeFactor;
					}
				}
				else
				{
					_curAngle = destAngle;
				}
			}
		}

		public override void PrimaryAttackStart(PlayerEntity playerEntity)
		{
			base.PrimaryAttackStart(playerEntity);
			_curAngle = CalcDestAngle();
		}

		#region Heat Next tiles

		private void HeatNextTiles()
		{
			if(!_drawLaser)
			{
				return;
			}

			float maxDist = LASER_MAX_DIST;
			float chainDist = GeomUtils.distance(_laserStartPoint, _laserEndPoint);
			Vector2 forwardVec = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(_laserStartPoint, _laserEndPoint));
			// Heats at every 32 px along the beam plus at its end: a 100 px beam checks 0, 32 and
			// 64 px, then the endpoint.
			if(chainDist < maxDist)
			{
				int checkRadius = 32;
				int numCheckCircles = (int)(chainDist / checkRadius);
				for(int i = 0; i < numCheckCircles; i++)
				{
					Vector2 digCheckPoint = _laserStartPoint + forwardVec * checkRadius * i;
					HeatPoint(digCheckPoint);
				}
				HeatPoint(_laserEndPoint);
			}
		}

		#endregion

		public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
		{
			base.PrimaryAttackUpdate(gameTime, playerEntity);

			// Energy scales with frame time: at 15 per second, a 16.7 ms frame costs about 0.25.
			float energyConsumed = _energyCostPerSecond * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0);

			if(playerEntity.Energy <= 0)
			{
				playerEntity.Energy = 0;
			}

			// Starts the charge-up only when there is energy for this frame and no beam animation
			// is playing or being transitioned to, so holding the button does not restart it each
			// frame.
			if(playerEntity.Energy >= energyConsumed && !_holdAnimationPlayer.Transitioning && !((_holdAnimationPlayer.CurrentAnimation == "blow") || (_holdAnimationPlayer.CurrentAnimation == "activate") || _holdAnimationPlayer.CurrentAnimation == "deactivate"))
			{
				_holdAnimationPlayer.StartAnimation("activate", false);
			}

			if (!_holdAnimationPlayer.Transitioning && _holdAnimationPlayer.CurrentAnimation == "blow")
			{
				// The looping cue is created once on first fire and afterwards only resumed, since
				// PrimaryAttackStop pauses it rather than discarding it.
				if(_curCue == null)
				{
					_curCue = AudioHandler.GetCue("mining_beam_mk1_active");
					_curCue.Play();
				}
				if(_curCue.IsPaused)
				{
					_curCue.Resume();
				}
				// Running out of energy mid-beam winds back to hold and hides the beam without
				// charging this frame.
				if(playerEntity.Energy <= energyConsumed)
				{
					_holdAnimationPlayer.TransitionToAnimation("hold", .25f);
					_drawLaser = false;
					return;
				}

				playerEntity.Energy -= energyConsumed;

				if (_holdAnimationPlayer.CurrentAnimation == "blow")
				{
					float destAngle = CalcDestAngle();
					HandleEaseAngle(gameTime, (float)_curAngle, (float)destAngle);
						
					Vector2 emitPoint = GetEmitPoint();
					Vector2 shootVec = GeomUtils.angleRadToVector(_curAngle);

					bool doneDigging = false;

					float range = LASER_MAX_DIST;
					float curDist = 0.0f;
					float digStepSizePX = 10.0f;
					int width = CurPlayerEntity._map.GetNumCols();

					Vector2 digCheckPoint = emitPoint;
					// Coarse march in 10 px steps along the eased angle. The tile column wraps
					// around the map width while the row does not. If nothing blocks within 1500
					// px, the point stops at 1500 px.
					while (curDist < range)
					{
						curDist += digStepSizePX;
						digCheckPoint = emitPoint + shootVec * curDist;
						int tileX = (int)(digCheckPoint.X / Tile.WIDTH);
						int tileY = (int)(digCheckPoint.Y / Tile.WIDTH);
						int loopedTileX = MathUtils.LoopInt(width, tileX);
						if (CurPlayerEntity._map.IsTileBlockingGrab(loopedTileX, tileY))
						{
							doneDigging = true;
							break;
						}
					}
					
					//Checks final step to see if this shoved it past the terrain.
					Vector2 finalEndPoint = digCheckPoint;
					Vector2 finalEndStart = digCheckPoint;
					Vector2 digiterator = digCheckPoint - shootVec * digStepSizePX;
					if (GeomUtils.distance(finalEndStart, digiterator) < digStepSizePX * 2)
					{
						for (int i = 0; i < digStepSizePX; i++)
						{
							digCheckPoint = digiterator + shootVec * i;
							int tileX = (int)(digCheckPoint.X / Tile.WIDTH);
							int tileY = (int)(digCheckPoint.Y / Tile.WIDTH);
							int loopedTileX = MathUtils.LoopInt(width, tileX);
							if (CurPlayerEntity._map.IsTileBlockingGrab(loopedTileX, tileY))
							{
								finalEndPoint = digCheckPoint;
								doneDigging = true;
								break;
							}
						}
					}

					_timeToNextDigMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
					// Digging runs on its own 150 ms cadence, so at about 16.7 ms per frame tiles
					// take damage roughly every ninth frame while the beam still draws every
					// frame.
					if (_timeToNextDigMS <= 0)
					{
						_timeToNextDigMS = _maxTimeToDigMS;

						// Only a beam that hit terrain digs; it damages around each Tile.WIDTH
						// step from the emitter and then around the refined end point.
						if (doneDigging)
						{
							float chainDist = GeomUtils.distance(emitPoint, finalEndPoint);
							if (chainDist < range)
							{
								int checkRadius = Tile.WIDTH;
								int numCheckCircles = (int)(chainDist / checkRadius);
								for (int i = 0; i < numCheckCircles; i++)
								{
									Vector2 digCheckPoint_ = emitPoint + shootVec * checkRadius * i;
									DigPoint(digCheckPoint_);
								}
								DigPoint(finalEndPoint);
							}
							
						}
					}

					// Stores the endpoints that Update, via HeatNextTiles, and DrawEffect read on
					// later calls.
					_drawLaser = true;
					_laserStartPoint = emitPoint;
					_laserEndPoint = finalEndPoint;

					float finalLength = GeomUtils.distance(_laserStartPoint, _laserEndPoint);
					// Lights the beam path one tile width apart with radius 8. Longer results
					// instead draw a text label with the length at the player's center.
					if(finalLength <= LASER_MAX_DIST + Tile.WIDTH * 2)
					{
						int checkRadius = Tile.WIDTH;
						int numCheckCircles = (int)(finalLength / checkRadius);
						for (int i = 0; i < numCheckCircles; i++)
						{
							Vector2 lightCheckPoint = _laserStartPoint + shootVec * checkRadius * i;
							CurPlayerEntity.Map.LightRadiusSimple(lightCheckPoint, 8);
						}
					}
					else
					{
						Graphics.AddTemporaryDrawLabel(SpaceGame._playerEntity.CurGlobalCenter, "D: " + finalLength);
					}

					// Converts the aim angle into the particle rotation. The two end effects are
					// turned a further half turn so they face back toward the emitter, and they
					// are placed one unit past the end along the beam.
					float animationAngle = _curAngle - (float)(Math.PI / 2);							

					ParticleHandler.TriggerManagedPersistent(_pIDLaserStart, "ParticleEffects/mining_laser_emission", _laserStartPoint, ParticleDepth.OVER_LIGHTING, animationAngle);
					ParticleHandler.TriggerManagedPersistent(_pIDLaserEnd, "ParticleEffects/mining_laser_focusReflect", _laserEndPoint + shootVec, ParticleDepth.OVER_LIGHTING, animationAngle + (float)Math.PI);
					ParticleHandler.TriggerManagedPersistent(_pIDTrail, "ParticleEffects/mining_laser_focusTrail", _laserEndPoint + shootVec, ParticleDepth.OVER_LIGHTING, animationAngle + (float)Math.PI);
				}
			}
		}

		private void DigPoint(Vector2 digCheckPoint)
		{
			//Check a square of blocks and see which ones are within way of the terrain.
			int centerTileX = (int)(digCheckPoint.X / Tile.WIDTH);
			int centerTileY = (int)(digCheckPoint.Y / Tile.WIDTH);

			int left = centerTileX - 1;
			int up = centerTileY - 1;
			int right = centerTileX + 1;
			int down = centerTileY + 1;
			for (int x = left; x <= right; x++)
			{
				for (int y = up; y <= down; y++)
				{
					Vector2 tileCenter = new Vector2(x * Tile.WIDTH + Tile.WIDTH / 2, y * Tile.WIDTH + Tile.WIDTH / 2);
					if (GeomUtils.isWithin(digCheckPoint, tileCenter, Tile.WIDTH))
					{
						TileHandler.DamageTile(CurPlayerEntity, CurPlayerEntity._map, DigPower, x, y);						
					}
				}
			}
		}

		private void HeatPoint(Vector2 digCheckPoint)
		{
			//Check a square of blocks and see which ones are within way of the terrain.
			int centerTileX = (int)(digCheckPoint.X / Tile.WIDTH);
			int centerTileY = (int)(digCheckPoint.Y / Tile.WIDTH);

			int left = centerTileX - 1;
			int up = centerTileY - 1;
			int right = centerTileX + 1;
			int down = centerTileY + 1;
			for (int x = left; x <= right; x++)
			{
				for (int y = up; y <= down; y++)
				{
					Vector2 tileCenter = new Vector2(x * Tile.WIDTH + Tile.WIDTH / 2, y * Tile.WIDTH + Tile.WIDTH / 2);
					if (GeomUtils.isWithin(digCheckPoint, tileCenter, Tile.WIDTH))
					{
						if(CurPlayerEntity._map.IsTileBlockingGrab(x, y))
						{
							TryHeatTile(x, y);
						}
					}
				}
			}
		}

		private void TryHeatTile(int tileX, int tileY)
		{
			// Skips tiles already heating, so overlapping check points along the beam do not stack
			// records on one tile.
			if(IsHeatingTile(tileX, tileY))
			{
				return;
			}
			//Check if there is a dead one we can reuse.
			foreach(TileHeatData heatData in _heatingTiles)
			{
				if(heatData.IsDead)
				{
					heatData.Refresh(tileX, tileY, 1000);
					return;
				}
			}

			//otherwise just generate a new one.
			_heatingTiles.Add(new TileHeatData(tileX, tileY, 1000));
		}

		/// <summary>
		/// Ignores dead records, so a tile whose heat expired can be heated again.
		/// </summary>
		public bool IsHeatingTile(int tileX, int tileY)
		{
			foreach(TileHeatData heatData in _heatingTiles)
			{
				if(heatData.IsDead)
				{
					continue;
				}
				if(heatData.TileX == tileX && heatData.TileY == tileY)
				{
					return true;
				}
			}
			return false;
		}

		public override void PrimaryAttackStop(PlayerEntity playerEntity)
		{
			base.PrimaryAttackStop(playerEntity);

			if(_curCue != null)
			{
				_curCue.Pause();
			}
			// Winds down through the charge-down animation if the beam was active or charging, or
			// on its way to either; otherwise returns to hold unless a wind-down is already
			// underway.
			if (_holdAnimationPlayer.CurrentAnimation == "blow" || _holdAnimationPlayer.TransitionAnimation == "blow" || _holdAnimationPlayer.CurrentAnimation == "activate" || _holdAnimationPlayer.TransitionAnimation == "activate")
			{
				_holdAnimationPlayer.TransitionToAnimation("deactivate", .25f);
			}
			else if(_holdAnimationPlayer.CurrentAnimation != "deactivate" && _holdAnimationPlayer.TransitionAnimation != "deactivate")
			{
				_holdAnimationPlayer.TransitionToAnimation("hold", .25f);
			}

			_activated = false;

			// Clearing this stops HeatNextTiles and DrawEffect on the next frames.
			_drawLaser = false;		
			_setAngle = false;

			if(_curCue != null)
			{
				if(_curCue.IsPlaying)
				{
					AudioHandler.PauseCue(_curCue, Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
				}
			}
		}

		public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
		{
			base.DrawEffect(spriteBatch, playerEntity);
			if(_drawLaser)
			{
				// Opens its own additive batch with the camera transform, so the caller must not
				// have this SpriteBatch already begun. The four overlapping passes, red 12, white
				// 13, red 9 and white 6, give a bright core over a red glow.
				spriteBatch.Begin(transformMatrix: SpaceGame.GetCamera().get_transformation(), blendState: BlendState.Additive);
				Graphics.DrawLaser(spriteBatch, _laserStartPoint, _laserEndPoint, Color.Red, 12);
				Graphics.DrawLaser(spriteBatch, _laserStartPoint, _laserEndPoint, Color.White * .7f, 13);
				Graphics.DrawLaser(spriteBatch, _laserStartPoint, _laserEndPoint, Color.Red, 9);
				Graphics.DrawLaser(spriteBatch, _laserStartPoint, _laserEndPoint, Color.White, 6);
				spriteBatch.End();
			}
		}

		public override void QuickToggle()
		{
			// Turning quick use on restarts the hold animation, which also resets the activation
			// flag.
			if (!QuickUsing)
			{
				QuickUsing = true;
				StartHoldAnimation();
			}
			else
			{
				QuickUsing = false;
			}
		}					
	}

	/// <summary>
	/// Tile reference and coordinates with a countdown: each Update subtracts the frame's
	/// milliseconds component and marks the record dead once the lifetime reaches zero or below.
	/// </summary>
	class LitTile
	{
		public Tile Tile;
		public int X;
		public int Y;
		public bool IsDead = false;

		int _lifetimeMS = 0;

		public LitTile(Tile tile, int x, int y, int lifetimeMS)
		{
			Tile = tile;
			X = x;
			Y = y;
			_lifetimeMS = lifetimeMS;
		}

		public void Update(GameTime gameTime)
		{
			_lifetimeMS -= gameTime.ElapsedGameTime.Milliseconds;
			if(_lifetimeMS <= 0)
			{
				IsDead = true;
			}
		}
	}

}
