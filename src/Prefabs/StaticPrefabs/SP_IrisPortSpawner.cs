/*
 * Runs a powered dispenser that holds up to four charges and releases a test bot through an
 * opening iris when a player is near and in line of sight, or any nearby mob once hacked. One
 * charge is gained per 60000 ms of game time, and ExtendedTimePassed also credits charges for time
 * away. Update drives the whole cycle: the host drops the state to "unpowered" when the socket
 * can't cover a spawn, charges accrue, the open timer starts the close, and the spawn check takes
 * the next bot type and starts the opening animation. The bot waits in _curTestBot, which Draw
 * positions and draws inside the port; Update adds it to the map once the rig settles on "opened",
 * consuming 500 power. KeyframeTriggerEvent chains opening to opened and closing to closed, and
 * the charge count is saved and loaded as the StoredBalls XML attribute.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Network;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Demina;


namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_IrisPortSpawner : RiggedStaticPrefab
    {
        private static int[,] _tileData = new int[8, 5];
        private static string DICT_PATH = "Animations/Prefabs/StaticPrefabs/iris_port_spawner/irisPortSpawnerDict";
        /// <summary>
        /// Power the socket must hold before a spawn can start, and the amount consumed when a bot
        /// is released; the host also switches to "unpowered" whenever the socket holds less.
        /// </summary>
        private static float SPAWN_POWER_REQUIRED = 500;

        /// <summary>
        /// Charges available for spawning, one used per spawn; starts at zero unless loaded from
        /// XML and is capped at _maxStoredBalls.
        /// </summary>
        private int _storedBalls;
        private int _maxStoredBalls = 4;
        /// <summary>
        /// Countdown in ms to the next charge; reset to the full 60000 each time it reaches zero.
        /// </summary>
        private double _timeTillAddBall;
        private double _maxTimeTillAddBall = 60000;
        
        /// <summary>
        /// A spawn is skipped while this many or more TestBots are within 1000 units and in line of
        /// sight.
        /// </summary>
        private int _maxNearbyBalls = 3;
        /// <summary>
        /// Minimum gap between spawns, set to 2000 ms when a bot is created and counted down only
        /// while powered.
        /// </summary>
        private double _dropBallDelayRemainingMS = 0;
        private double _maxDropBallDelay = 2000;
        /// <summary>
        /// How long the iris stays open after a spawn starts; when it runs out Update transitions
        /// the rig to "closing".
        /// </summary>
        private double _openTimeRemainingMS = 0;
        private double _maxOpenTimeMS = 2000;

        /// <summary>
        /// Offset from the spawner's X/Y to where the held bot's centre is drawn.
        /// </summary>
        private Vector2 _spawnCenterOffset = new Vector2(88, 108);
        private List<LivingEntityType> _spawnTypes = new List<LivingEntityType> { LivingEntityType.TEST_BOT_KINETIC, LivingEntityType.TEST_BOT_BOMB, LivingEntityType.TEST_BOT_GAUSS, LivingEntityType.TEST_BOT_TESLA };
        /// <summary>
        /// Upcoming bot types, taken from the front. Starts as the four types in _spawnTypes order;
        /// once empty it is refilled with all four and passed through Randomize, so each type
        /// appears once per cycle of four spawns.
        /// </summary>
        private List<LivingEntityType> _nextSpawns = new List<LivingEntityType>();
        /// <summary>
        /// Bot made for the current spawn; drawn by Draw until Update adds it to the map, then
        /// cleared one powered update later.
        /// </summary>
        private TestBot _curTestBot = null;

        private TextureBounds _interiorTextureBounds;
        private Texture2D _animationTexture;
        /// <summary>
        /// Set to 1 when the bot is added to the map, so the next powered update clears _curTestBot
        /// and Draw stops drawing it.
        /// </summary>
        private int _drawBotFrames = 0;


        private const string _hackBoneName = "iris_port_spawner_base";
        private const string _lightBoneName = "iris_port_spawner_spawnIndicator";
        private const string _hackedLightTextureName = "iris_port_spawner_spawnIndicatorLight_hacked";
        private readonly Vector2 _hackTextureOffset = new Vector2(64, -98);

        public SP_IrisPortSpawner() : base("Iris Port Spawner", _tileData, StaticPrefabType.IRIS_PORT_SPAWNER)
        {
            AnimationPlayer.AddAnimation("closing", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/iris_port_spawner/iris_port_spawner_close"));
            AnimationPlayer.AddAnimation("closed", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/iris_port_spawner/iris_port_spawner_closed"));
            AnimationPlayer.AddAnimation("opening", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/iris_port_spawner/iris_port_spawner_open"));
            AnimationPlayer.AddAnimation("opened", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/iris_port_spawner/iris_port_spawner_opened"));

            AnimationPlayer.StartAnimation("closed");
            State = "closed";

            _animationOffset.X = 84;
            _animationOffset.Y = 128;

            _cutOutBounds = false;
            _requiresFloor = false;
            _density = 128;
            Description = "This is some kind of dispenser.";
            CodexCategory = "Human Technology";
            _timeTillAddBall = _maxTimeTillAddBall;

            _interiorTextureBounds = ContentHandler.getTextureBounds("iris_port_spawner_interior", DICT_PATH);
            // The interior sprite is hidden on the rig and drawn by hand in Draw beneath the held
            // bot, so the bot appears inside the port with the rig drawn over it.
            Hide("iris_port_spawner_interior");
            _animationTexture = ContentHandler.getTextureDictionary(DICT_PATH).Texture;

            _nextSpawns.AddRange(_spawnTypes);

            HandlesExtendedTimeAway = true;
            Hackable = true;
            RequiresEncryptionKey = true;

            // Spawning power comes from this socket, pinned to the battery compartment bone; its
            // power display rectangle is set right after.
            Pin(new PinnedPowerSocket(this), "iris_port_spawner_batteryCompartment", false);
            _pinnedPowerSocket.PowerDisplayRectOffset = new Rectangle(45, 209, 6, 24);
            HasCursorOverride = true;
        }

        public override Vector2 GetGlobalHackPosition()
        {
            return GetGlobalBonePosition(_hackBoneName, _hackTextureOffset);
        }


        /// <summary>
        /// All bone texture overrides are cleared before the hacked light is applied, so unhacking
        /// returns the indicator to its normal texture.
        /// </summary>
        public override void SetHacked(bool hacked)
        {
            Hacked = hacked;
            _animationPlayer.ClearBoneTextureOverrides();

            if (Hacked)
            {
                _animationPlayer.AddBoneTextureOverride(_lightBoneName, _hackedLightTextureName);
            }
        }

        /// <summary>
        /// Power returning only matters in the unpowered state, which it resets to "closed"; other
        /// states are left alone.
        /// </summary>
        public override void OnPowerStarted(object sender, EventArgs e)
        {
            if (State == "unpowered")
            {
                SetState("closed", true);
            }
        }

        /// <summary>
        /// Stopping and interrupting power both force "unpowered"; the check avoids repeating
        /// SetState when already there.
        /// </summary>
        public override void OnPowerStopped(object sender, EventArgs e)
        {
            if (State != "unpowered")
            {
                SetState("unpowered", true);
            }
        }

        public override void OnPowerInterrupted(object sender, EventArgs e)
        {
            if (State != "unpowered")
            {
                SetState("unpowered", true);
            }
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Only the host decides the power cut, passing networkUpdate true; the steps below run
            // on every peer.
            if (NetworkUtils.IsHost)
            {
                if (State != "unpowered" && !_pinnedPowerSocket.HasPower(SPAWN_POWER_REQUIRED))
                {
                    SetState("unpowered", true);
                }
            }

            // The close timer and the charge timer both come before the unpowered early return, so
            // the iris still closes and charges still accrue without power.
            if (_openTimeRemainingMS > 0)
            {
                _openTimeRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_openTimeRemainingMS <= 0)
                {
                    _animationPlayer.TransitionToAnimation("closing", 0.25f);
                    AudioHandler.PlayPositionalSoundFX("iris_port_close", GlobalCenter);
                }
            }

            // At 60 updates per second the 60000 ms timer adds a charge about every 3600 updates;
            // a charge gained at the cap of 4 is discarded.
            _timeTillAddBall -= gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_timeTillAddBall <= 0)
            {
                _timeTillAddBall = _maxTimeTillAddBall;
                _storedBalls++;
                if (_storedBalls > _maxStoredBalls)
                {
                    _storedBalls = _maxStoredBalls;
                }
            }

            if (State == "unpowered")
            {
                return;
            }

            if (_drawBotFrames > 0)
            {
                _drawBotFrames -= 1;
                if (_drawBotFrames <= 0)
                {
                    _curTestBot = null;
                }
            }

            if (_dropBallDelayRemainingMS > 0)
            {
                _dropBallDelayRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
            }

            bool drawBallGlow = false;

            int hackXRange = 450;
            // A 900 by 900 square centred on the spawner: with X 1000 and Width 100 it spans X 600
            // to 1500.
            Rectangle hackDetectionZone = new Rectangle((int)(X + Width / 2 - hackXRange), (int)(Y + Height / 2 - hackXRange), hackXRange*2, hackXRange*2);
            // Unhacked, any player in the square with line of sight triggers it; hacked, it looks
            // instead at mobs in the current chunk's nearby list within 600 units, and only when
            // CurChunk is set.
            if (!Hacked)
            {
                foreach (PlayerEntity player in Map.Players)
                {
                    if (GeomUtils.IsWithinBounds(player.CurGlobalCenter, hackDetectionZone) && Map.IsLineOfSight(player.CurGlobalCenter, GlobalCenter))
                    {
                        drawBallGlow = true;
                        break;
                    }
                }
            }
            else if (CurChunk != null)
            {
                foreach (LivingEntity livingEntity in CurChunk.NearbyMobs)
                {
                    if (GeomUtils.isWithin(GlobalCenter, livingEntity.CurGlobalCenter, 600) && Map.IsLineOfSight(GlobalCenter, livingEntity.CurGlobalCenter))
                    {
                        drawBallGlow = true;
                        break;
                    }
                }
            }

            // If the socket can't cover a spawn, nothing is triggered however close a target is.
            if (!_pinnedPowerSocket.HasPower(SPAWN_POWER_REQUIRED))
            {
                drawBallGlow = false;
            }

            if (drawBallGlow)
            {
                // A new spawn needs a charge, an expired drop delay and the rig fully settled on
                // "closed", so no second bot is made while the iris is cycling.
                if (_storedBalls > 0 && _dropBallDelayRemainingMS <= 0 && _animationPlayer.CurrentAnimation == "closed" && !_animationPlayer.Transitioning)
                {
                    int testBotRange = 1000;
                    int nearbyEnemies = 0;
                    foreach (LivingEntity livingEntity in CurChunk.NearbyMobs)
                    {
                        if (livingEntity is TestBot && GeomUtils.isWithin(GlobalCenter, livingEntity.CurGlobalCenter, testBotRange) && Map.IsLineOfSight(GlobalCenter, livingEntity.CurGlobalCenter))
                        {
                            nearbyEnemies += 1;
                        }
                    }

                    // With _maxNearbyBalls at 3, two nearby TestBots still allow a spawn and three
                    // block it.
                    if (nearbyEnemies < _maxNearbyBalls)
                    {
                        // Only the animation player is driven here; State keeps its value, and the
                        // move on to "opened" comes from KeyframeTriggerEvent.
                        _animationPlayer.TransitionToAnimation("opening", 0.25f);
                        AudioHandler.PlayPositionalSoundFX("iris_port_open", GlobalCenter);
                        _openTimeRemainingMS = _maxOpenTimeMS;
                        _storedBalls -= 1;

                        LivingEntityType spawnType = _nextSpawns[0];
                        _nextSpawns.RemoveAt(0);

                        if (_nextSpawns.Count <= 0)
                        {
                            _nextSpawns.AddRange(_spawnTypes);
                            _nextSpawns = _nextSpawns.Randomize();
                        }

                        // The bot is created now but only enters the world once the iris is fully
                        // open; until then Draw shows it inside the port.
                        _curTestBot = LivingEntity.CreateNew(spawnType) as TestBot;
                        _curTestBot._map = Map;
                        _curTestBot.AIState = AIState.SPAWNED;
                        _dropBallDelayRemainingMS = _maxDropBallDelay;
                    }
                }

                // Release waits for the rig to settle on "opened" and sits inside the glow check,
                // so a target must still be present. The bot takes the spawner's hacked flag,
                // power is paid only now, and its X/Y are the ones last set by Draw, the only
                // place in this class that sets them.
                if (_curTestBot != null && _animationPlayer.CurrentAnimation == "opened" && !_animationPlayer.Transitioning)
                {
                    _curTestBot.SetHacked(Hacked);
                    Map.AddMobToWorld(_curTestBot, true);
                    _drawBotFrames = 1;
                    _pinnedPowerSocket.ConsumePower(SPAWN_POWER_REQUIRED);
                }
            }
        }

        /// <summary>
        /// Whole 60000 ms intervals of time away become charges, capped at 4: 150000 ms adds 2, and
        /// 300000 ms would add 5 but caps at 4. The leftover fraction is dropped, and the timer
        /// restarts at 60000 only when at least one charge was added.
        /// </summary>
        protected override void ExtendedTimePassed(long passedTimeTicks)
        {
            base.ExtendedTimePassed(passedTimeTicks);
            TimeSpan passedTime = new TimeSpan(passedTimeTicks);

            int ballCount = (int)(passedTime.TotalMilliseconds / _maxTimeTillAddBall);
            if (ballCount > 0)
            {
                _storedBalls += ballCount;
                if (_storedBalls > _maxStoredBalls)
                {
                    _storedBalls = _maxStoredBalls;
                }
                _timeTillAddBall = _maxTimeTillAddBall;
            }
        }


        /// <summary>
        /// One deferred batch whose draw order sets the layering: socket underlay, interior sprite,
        /// held bot, then the rig and the socket on top.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, transformMatrix);
            _pinnedPowerSocket.DrawUnder(spriteBatch);

            int interiorBoneIndex = _animationPlayer.GetBoneTransformIndex("iris_port_spawner_interior");
            if (interiorBoneIndex > -1)
            {
                BoneTransformation interiorTransform = _animationPlayer.BoneTransformations[interiorBoneIndex];
                spriteBatch.Draw(_animationTexture, Position + interiorTransform.Position + new Vector2(_animationOffset.X, _animationOffset.Y), _interiorTextureBounds.Location, Color.White, 0, _interiorTextureBounds.Origin, Vector2.One, SpriteEffects.None, 0);
            }

            if (_curTestBot != null)
            {
                // Centres the bot on _spawnCenterOffset; a bot 40 wide at spawner X 200 gets X 200
                // + 88 - 20 = 268.
                _curTestBot.X = X + _spawnCenterOffset.X - _curTestBot.Width / 2;
                _curTestBot.Y = Y + _spawnCenterOffset.Y - _curTestBot.Height / 2;
                _curTestBot.DrawInSpriteBatch(spriteBatch);
            }

            _animationPlayer.Draw(ref spriteBatch, Color.White, new Vector2(Position.X + _animationOffset.X,
                                                                     Position.Y + _animationOffset.Y));
            _pinnedPowerSocket.Draw(spriteBatch);
            spriteBatch.End();
        }

        /// <summary>
        /// Draws only the rig, tinted, at the given screen coordinates, without the socket,
        /// interior or bot.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);
            _animationPlayer.Draw(ref spriteBatch, color, new Vector2(screenX + _animationOffset.X, screenY + _animationOffset.Y));
            spriteBatch.End();
        }

        /// <summary>
        /// Sets State first, then starts the matching animation with no blend and plays the open or
        /// close sound; "unpowered" and any other value match no case, so they change State only
        /// and leave the current animation running.
        /// </summary>
        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            State = state;

            switch (state)
            {
                case "opening":
                    AnimationPlayer.StartAnimation("opening");
                    AudioHandler.PlayPositionalSoundFX("iris_port_open", GlobalCenter);
                    break;
                case "opened":
                    AnimationPlayer.StartAnimation("opened");
                    break;
                case "closing":
                    AnimationPlayer.StartAnimation("closing");
                    AudioHandler.PlayPositionalSoundFX("iris_port_close", GlobalCenter);
                    break;
                case "closed":
                    AnimationPlayer.StartAnimation("closed");
                    break;

            }

            base.SetState(state, networkUpdate, alternateID);
        }

        /// <summary>
        /// Only the charge count is saved; timers, the spawn queue and any held bot are not.
        /// </summary>
        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteStartAttribute("StoredBalls");
            xmlWriter.WriteString(_storedBalls.ToString());
            xmlWriter.WriteEndAttribute();
        }

        /// <summary>
        /// A missing attribute keeps the current count; an unparsable value makes TryParse leave it
        /// at 0, and a loaded value is not capped at the maximum.
        /// </summary>
        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);

            if (itemXMLData.Attribute("StoredBalls") != null)
            {
                int.TryParse(itemXMLData.Attribute("StoredBalls").Value, out _storedBalls);
                Console.WriteLine("Stored Balls: " + _storedBalls.ToString());
            }
        }

        /// <summary>
        /// When "closing" or "opening" finishes, the rig blends over 0.25 into the held "closed" or
        /// "opened" animation, which Update's spawn and release checks wait for.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_animationPlayer.CurrentAnimation == "closing")
                {
                    _animationPlayer.TransitionToAnimation("closed", 0.25f);
                }
                else if (_animationPlayer.CurrentAnimation == "opening")
                {
                    _animationPlayer.TransitionToAnimation("opened", 0.25f);
                }
            }
        }
    }
}
