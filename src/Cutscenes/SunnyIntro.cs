/*
 * Plays the game's opening cutscene: three timed text placards over black, a fading logo, a dawn
 * lighting transition, a parallax background sliding into place and an escape pod carrying the
 * seated player. Start sets up the pod, lighting and camera; Update advances every stage from
 * millisecond countdowns and flags, most acting once when a countdown crosses zero; the draw
 * overrides render the pod and the screen overlay. After the thrusters engage, the camera offset
 * is pushed and eased back, the AI hands the player pod control, and PodLanded, called from
 * outside, queues a final line after landing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Dialogue;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Vehicles;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.XML;
using System;

namespace SignsOfLife.Cutscenes
{
    internal class SunnyIntro : Cutscene
    {
        /// <summary>
        /// Millisecond countdowns: Update subtracts each frame's time and acts once when one first
        /// reaches zero or below; the title is shown at 4000 and hidden at 10000.
        /// </summary>
        private int _delayBeforeShowTitle = 4000;
        private int _delayBeforeHideTitle = 10000;
        private int _delayBeforeMusic = 500;
        private int _delayBeforeSay0 = 18000;
        private int _delayBeforeStart;

        private int _delayBeforeTimeTransition;
        private float _curTransitionToDayTime;
        private int _goalTime;
        private int _delayBeforePodEntryStart;
        private int _curPodEntryTime;
        private Texture2D _logoTexture;
        private float _titleAlpha;
        private PlayerEntity _playerEntity;
        private bool _scrollingCamera = true;
        private float _beginningCameraScrollSpeed = 1500f;
        private float _parallaxDelay = 9500;
        private float _catchUpInitialSpeed = 200f;
        private float _catchUpFallOffStartDist = 400f;
        private float _catchUpFallOffPerSecond = 50f;
        private EscapePod _escapePod;
        private bool _thrusterStarted;
        private Map _map;
        private int _pIDPodEntry;
        private bool _transitioningToDay = true;
        private float _totalTransitionToDayTime = 10000f;
        private int _delayBeforeCatchUp = 3000;
        private int _podEntryDuration = 16000;
        private int _delayBeforeThrustersEngage = 14000;
        private int _delayBeforeAISpeak = 23000;
        private float _parallaxSpeed = 250f;
        /// <summary>
        /// Placard timing: the first placard appears after 1000 ms of black, each later one 2000 ms
        /// after the previous, and the third is removed 2000 ms after it appears, all measured by
        /// tempTime.
        /// </summary>
        private float timeToFirstTextMS = 1000f;
        private float tempTime;
        private bool showingFirstPlacard;
        private bool showingSecondPlacard;
        private bool showingThirdPlacard;
        private string placard1Text = "12:23 PM";
        private float timeToPlacard2MS = 2000f;
        private string placard2Text = "On a Thursday";
        private float timeToPlacard3MS = 2000f;
        private string placard3Text = "18 Lightyears from Earth";
        private float timeToRemovePlacard3MS = 2000f;
        private bool handlingPlacards = true;
        /// <summary>
        /// Starting speed of the cutscene camera offset once thrusters engage; Update lowers it to
        /// zero, then reuses it as the speed of the return.
        /// </summary>
        private float _cameraSpeedPerSecond = 700f;
        private bool _catchUp;
        private bool _stopOverrideLight;
        private bool _startedInitialShake;
        private bool _thrusterCameraChange;
        private bool _correctingCamera;
        private bool _titleVisible;
        private bool _movedAI;
        private int _delayBeforeAISpeak2;

        /// <summary>
        /// Loads the logo and reserves one particle ID so the pod-entry effect, triggered every
        /// frame in Update, stays a single managed effect under that ID.
        /// </summary>
        public SunnyIntro(PlayerEntity playerEntity, Map map)
        {
            _playerEntity = playerEntity;
            _map = map;
            _logoTexture = ContentHandler.GetTexture("Sprites/SOL_Logo");
            _pIDPodEntry = ParticleHandler.GetNextParticleID();
        }

        /// <summary>
        /// Sets the opening scene: lighting off with the light override at 0 percent, the parallax
        /// background pushed one full screen down, and the escape pod placed at y = -4000, four
        /// columns left of the map's center column, with the player seated inside.
        /// </summary>
        public override void Start()
        {
            base.Start();

            // Scales the base 250 to the screen height, e.g. 250 * 1080 / 720 = 375 at 1080
            // pixels, so the background covers the same share of a screen per second.
            _parallaxSpeed *= SpaceGame.SCREEN_HEIGHT / 720f;

            Graphics.DrawLighting = false;

            SpaceGame._overrideLight = true;
            SpaceGame._overrideLightPercent = 0;

            _map.ParallaxMap._offset = new Vector2(0, SpaceGame.SCREEN_HEIGHT);

            int centerCol = _map.GetNumCols() / 2;
            int highestBlock = _map.GetHighestBlock(centerCol);

            int colToSpawnIn = centerCol - 4;
            _escapePod = new EscapePod(_map, new Vector2(32 * colToSpawnIn, -4000), this);
            _escapePod._map = _map;
            _escapePod.AddPassenger(_playerEntity, new Vector2(64 - _playerEntity.Width, 192 - _playerEntity.Height));
            _playerEntity._animationPlayer.StartAnimation("sit");

            float dist = Math.Abs(_playerEntity.CurGlobalCenter.X - (_escapePod.X + _escapePod.Width / 2));
            CameraHandler._cutsceneCameraOffset = new Vector2(83f, 0);
        }

        /// <summary>
        /// Runs the placard sequence first, then every timed stage in a fixed order each frame;
        /// stages overlap, since their countdowns all run at once.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (handlingPlacards)
            {
                // Uses TotalMilliseconds, keeping fractions, while the countdowns below use
                // ElapsedGameTime.Milliseconds, the whole-millisecond component, so a 16.7 ms
                // frame subtracts 16 from them.
                tempTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                if (!showingFirstPlacard)
                {
                    if (tempTime > timeToFirstTextMS)
                    {
                        showingFirstPlacard = true;
                        tempTime = 0;
                    }
                }
                else if (!showingSecondPlacard)
                {
                    if (tempTime > timeToPlacard2MS)
                    {
                        showingSecondPlacard = true;
                        tempTime = 0;
                    }
                }
                else if (!showingThirdPlacard)
                {
                    if (tempTime > timeToPlacard3MS)
                    {
                        showingThirdPlacard = true;
                        tempTime = 0;
                    }
                }
                else
                {
                    if (tempTime > timeToRemovePlacard3MS)
                    {
                        tempTime = 0;
                        showingFirstPlacard = false;
                        showingSecondPlacard = false;
                        showingThirdPlacard = false;
                        handlingPlacards = false;
                    }
                    // else dont update other things until we're ready
                    else
                    {
                        // Returning here freezes every later stage, including the title fade and
                        // all countdowns, for the 2000 ms the third placard stays up; during
                        // placards one and two they already run, so the 4000 ms title countdown
                        // fires during the second placard.
                        return;
                    }
                }
            }

            // in case a menu gets added in between a start/stop
            if (!_stopOverrideLight)
            {
                // Re-asserted every frame until AISpeak sets _stopOverrideLight, so the override
                // is back on the frame after the dawn transition clears it and stays on at 100
                // percent until the AI speaks.
                SpaceGame._overrideLight = true;
            }

            if (_titleVisible)
            {
                // ease it in
                if (_titleAlpha < 1f)
                {
                    // Fades at 0.35 alpha per second, so a full fade takes about 2.9 s; the clamp
                    // below catches the overshoot.
                    _titleAlpha += ((float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * 0.35f;
                }
                if (_titleAlpha > 1f)
                {
                    _titleAlpha = 1f;
                }
            }
            else
            {
                // ease it out
                if (_titleAlpha > 0)
                {
                    _titleAlpha -= ((float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * 0.35f;
                }
                if (_titleAlpha < 0)
                {
                    _titleAlpha = 0f;
                }
            }

            if (_delayBeforeShowTitle > 0)
            {
                _delayBeforeShowTitle -= gameTime.ElapsedGameTime.Milliseconds;
                if (_delayBeforeShowTitle <= 0)
                {
                    ShowTitle();
                }
            }

            if (_delayBeforeHideTitle > 0)
            {
                _delayBeforeHideTitle -= gameTime.ElapsedGameTime.Milliseconds;
                if (_delayBeforeHideTitle <= 0)
                {
                    HideTitle();
                }
            }

            if (_delayBeforeStart > 0)
            {
                _delayBeforeStart -= gameTime.ElapsedGameTime.Milliseconds;
                return;
            }

            // The pod is dropped once it reports dead, and the draw methods skip it after that.
            if (_escapePod != null)
            {
                _escapePod.Update(gameTime);

                if (_escapePod.IsDead)
                {
                    _escapePod = null;
                }
            }

            if (_delayBeforeTimeTransition > 0)
            {
                _delayBeforeTimeTransition -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // Dawn transition over 10000 ms: pct = elapsed / 10000 drives both the light override
            // and map time, e.g. at 5000 ms the light is at 0.5 and map time is DawnStartTime plus
            // half of DawnDuration. On completion pct is clamped to 1, and normal lighting,
            // spawning and time flow are turned on.
            if (_delayBeforeTimeTransition <= 0 && _transitioningToDay)
            {
                _curTransitionToDayTime += gameTime.ElapsedGameTime.Milliseconds;
                if (_curTransitionToDayTime >= _totalTransitionToDayTime)
                {
                    _curTransitionToDayTime = _totalTransitionToDayTime;
                    _transitioningToDay = false;
                    Graphics.DrawLighting = true;
                    _map.SpawningEnabled = true;
                    _map.UpdatingTime = true;
                    SpaceGame._overrideLight = false;
                }

                float pct = _curTransitionToDayTime / _totalTransitionToDayTime;

                SpaceGame._overrideLightPercent = pct;

                _map._timeMS = (int)(_map.DawnStartTime +
                    (_map.DawnDuration * pct));
            }


            if (_parallaxDelay > 0)
            {
                _parallaxDelay -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // move parallax
            if (_parallaxDelay <= 0 && _map.ParallaxMap._offset.Y > 0)
            {
                // The step is scaled by the remaining offset over the screen height, so movement
                // slows as it nears zero: at 720 high with speed 250 and a 16 ms frame, the step
                // is 4 px at full offset and 2 px at half.
                float amt = ((float)gameTime.ElapsedGameTime.Milliseconds / 1000f) * _parallaxSpeed;
                float absOffset = System.Math.Abs(_map.ParallaxMap._offset.Y);

                // slow down as it gets closer to the goal
                amt *= absOffset / SpaceGame.SCREEN_HEIGHT;

                // Snaps to zero when the remaining offset is no more than this frame's step.
                if (absOffset <= amt)
                {
                    _map.ParallaxMap._offset.Y = 0;
                }

                if (_map.ParallaxMap._offset.Y > 0)
                {
                    _map.ParallaxMap._offset.Y -= amt;
                }
                else if (_map.ParallaxMap._offset.Y < 0)
                {
                    _map.ParallaxMap._offset.Y += amt;
                }
            }

            // The pod-entry window runs from _delayBeforePodEntryStart for _podEntryDuration
            // (16000 ms): one 12-strength shake spanning the whole window starts on its first
            // frame, and the entry particle effect is re-triggered each frame at the pod's
            // horizontal center, 100 px up from its bottom edge.
            if (_curPodEntryTime < _delayBeforePodEntryStart)
            {
                _curPodEntryTime += gameTime.ElapsedGameTime.Milliseconds;
            }
            else if (_curPodEntryTime < _delayBeforePodEntryStart + _podEntryDuration)
            {
                _curPodEntryTime += gameTime.ElapsedGameTime.Milliseconds;

                if (!_startedInitialShake)
                {
                    _startedInitialShake = true;
                    CameraHandler.ShakeScreen(12f, _podEntryDuration);
                }

                ParticleHandler.TriggerManagedPersistent(_pIDPodEntry, "ParticleEffects/pod_entry", new Vector2(_escapePod.X + _escapePod.Width / 2,
                    _escapePod.Y + _escapePod.Height - 100), ParticleDepth.UNDER_SCREEN, 0F);
            }

            // After 14000 ms the high thrusters engage once, the camera push starts and a
            // 5-strength shake runs for 10000 ms; clamping to 0 keeps this block from running
            // again.
            if (_delayBeforeThrustersEngage > 0)
            {
                _delayBeforeThrustersEngage -= gameTime.ElapsedGameTime.Milliseconds;

                if (!_movedAI && _delayBeforeThrustersEngage <= 10000)
                {
                    _movedAI = true;
                }

                if (_delayBeforeThrustersEngage <= 0)
                {
                    _delayBeforeThrustersEngage = 0;
                    _thrusterStarted = true;
                    _escapePod.EngageHighThrusters();
                    _thrusterCameraChange = true;
                    CameraHandler.ShakeScreen(5f, 10000f);
                }
            }

            // Camera push: Y first grows at 700 px/s while that speed falls by 900 per second,
            // reaching zero after about 0.78 s and roughly 272 px; then it returns toward 0 at a
            // speed growing 50 per second, scaled by offset / 300 so it slows near zero.
            if (_thrusterCameraChange)
            {
                float amtSeconds = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f;

                // correcting means slowly getting back to 0
                if (!_correctingCamera)
                {
                    _catchUp = false;
                    float moveAmount = amtSeconds * _cameraSpeedPerSecond;
                    _cameraSpeedPerSecond -= amtSeconds * 900;

                    if (_cameraSpeedPerSecond <= 0)
                    {
                        _cameraSpeedPerSecond = 0;
                        _correctingCamera = true;
                        // With no start delay set, this puts the counter at the end of the
                        // pod-entry window, which stops the entry particles.
                        _curPodEntryTime = _podEntryDuration;
                    }

                    else
                    {
                        CameraHandler._cutsceneCameraOffset.Y += moveAmount;
                    }
                }
                else
                {
                    float moveAmount = amtSeconds * _cameraSpeedPerSecond;
                    _cameraSpeedPerSecond += amtSeconds * 50;

                    // make it move faster the further it is from the goal. fudging this a bit for ease of use tbh, arbitrary
                    float speedRatio = CameraHandler._cutsceneCameraOffset.Y / 300f;
                    CameraHandler._cutsceneCameraOffset.Y -= moveAmount * speedRatio;

                    if (CameraHandler._cutsceneCameraOffset.Y <= 0)
                    {
                        CameraHandler._cutsceneCameraOffset.Y = 0;
                    }
                }
            }


            if (_thrusterStarted)
            {
                // Once thrusters fire, parallax speed falls by 400 per second to a floor of 50,
                // e.g. from 250 it bottoms out after 0.5 s.
                _parallaxSpeed -= (float)((gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * 400);
                if (_parallaxSpeed < 50)
                {
                    _parallaxSpeed = 50;
                }
            }

            if (_delayBeforeAISpeak > 0)
            {
                _delayBeforeAISpeak -= gameTime.ElapsedGameTime.Milliseconds;
                if (_delayBeforeAISpeak <= 0)
                {
                    AISpeak();
                }
            }

            if (_delayBeforeAISpeak2 > 0)
            {
                _delayBeforeAISpeak2 -= gameTime.ElapsedGameTime.Milliseconds;
                if (_delayBeforeAISpeak2 <= 0)
                {
                    // Reset to 0 so it fires once per PodLanded call.
                    _delayBeforeAISpeak2 = 0;

                    AISpeakAfterLand();
                }
            }
        }

        /// <summary>
        /// Ends the light override loop and hands pod control to the player, then queues a
        /// three-line dialogue whose nodes chain 1 to 2 to 3, with node 3 pointing at -1; key names
        /// are read from the current bindings when the text is built.
        /// </summary>
        private void AISpeak()
        {
            _stopOverrideLight = true;
            _escapePod._allowControl = true;

            DialogueData data = new DialogueData();
            var node = new DialogueNode(1, 2, $"Try and find a place to land, we don't have a lot of fuel left. You can go left by pressing {KeyBindingsHandler.GetBoundString(BindableAction.LEFT)}, and right by pressing {KeyBindingsHandler.GetBoundString(BindableAction.RIGHT)}.", AIEmotionalStateType.AI_DISTRESSED);
            data.AddNode(node, 1);

            var node2 = new DialogueNode(2, 3, $"Find a nice flat spot of land and I'll take over.", AIEmotionalStateType.AI_NORMAL);
            data.AddNode(node2, 2);

            var node3 = new DialogueNode(3, -1, $"Try not to crash.", AIEmotionalStateType.AI_PUFFY);
            data.AddNode(node3, 3);

            var box = new DialogueBox(data, "AGIS");
            DialogueHandler.AddDialogue(box);
            box.SetTargetEntity(SpaceGame._playerEntity);

            _playerEntity.AIEntity.Say(box);
        }

        /// <summary>
        /// Plays the stored dialogue with ID 6 through the player's AI, targeted at the player.
        /// </summary>
        private void AISpeakAfterLand()
        {
            var box = new DialogueBox(Config.GetDialogueData(6), "AGIS");
            DialogueHandler.AddDialogue(box);
            box.SetTargetEntity(SpaceGame._playerEntity);

            SpaceGame._playerEntity.AIEntity.Say(box);
        }

        void ShowTitle()
        {
            _titleVisible = true;
        }

        void HideTitle()
        {
            _titleVisible = false;
        }

        /// <summary>
        /// Centers the camera over 1000 ms and arms the 4000 ms countdown that plays the
        /// after-landing dialogue.
        /// </summary>
        public void PodLanded()
        {
            CameraHandler.CenterCameraWithTransition(1000f);
            _delayBeforeAISpeak2 = 4000;
        }

        public override void DrawBelowBackground(SpriteBatch spriteBatch)
        {
            base.DrawBelowBackground(spriteBatch);
            if (_escapePod != null)
            {
                _escapePod.DrawBelowBackground(spriteBatch);
            }
        }

        public override void DrawEntities(SpriteBatch spriteBatch)
        {
            base.DrawEntities(spriteBatch);
            if (_escapePod != null)
            {
                _escapePod.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Opens its own sprite batch: a black full-screen cover while placards run, the newest
        /// shown placard centered using its measured size, and the logo centered on top at the
        /// current title alpha.
        /// </summary>
        public override void DrawScreenOver(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);

            Vector2 screenPos = new Vector2(SpaceGame.SCREEN_WIDTH / 2, SpaceGame.SCREEN_HEIGHT / 2);

            if (handlingPlacards)
            {
                spriteBatch.Draw(Graphics._whiteSquare, Vector2.Zero, Graphics._whiteSquare.Bounds, Color.Black,
                    0f, Vector2.Zero, new Vector2(SpaceGame.SCREEN_WIDTH / Graphics._whiteSquare.Bounds.Width,
                    SpaceGame.SCREEN_HEIGHT / Graphics._whiteSquare.Bounds.Height), SpriteEffects.None, 0f);
            }


            // Checked newest first, since earlier placard flags stay true once a later one shows.
            if (showingThirdPlacard)
            {
                var sizeOfThreeText = ContentHandler.SpriteFontLarge.MeasureString(placard3Text);
                var pos3Text = screenPos + new Vector2(-sizeOfThreeText.X / 2, -sizeOfThreeText.Y / 2);

                Graphics.DrawString(spriteBatch, placard3Text, pos3Text,
                    DrawStringParams.Create(Color.White, ContentHandler.SpriteFontLarge));
            }
            else if (showingSecondPlacard)
            {
                var sizeOfTwoText = ContentHandler.SpriteFontLarge.MeasureString(placard2Text);
                var pos2Text = screenPos + new Vector2(-sizeOfTwoText.X / 2, -sizeOfTwoText.Y / 2);

                Graphics.DrawString(spriteBatch, placard2Text, pos2Text,
                    DrawStringParams.Create(Color.White, ContentHandler.SpriteFontLarge));
            }
            else if (showingFirstPlacard)
            {
                var sizeOfOneText = ContentHandler.SpriteFontLarge.MeasureString(placard1Text);
                var pos1Text = screenPos + new Vector2(-sizeOfOneText.X / 2, -sizeOfOneText.Y / 2);

                Graphics.DrawString(spriteBatch, placard1Text, pos1Text,
                    DrawStringParams.Create(Color.White, ContentHandler.SpriteFontLarge));
            }

            if (_titleAlpha > 0f)
            {
                spriteBatch.Draw(_logoTexture, new Vector2(SpaceGame.SCREEN_WIDTH/2 - (_logoTexture.Width/2), SpaceGame.SCREEN_HEIGHT/2 - (_logoTexture.Height/2)), 
                    Color.White * _titleAlpha);
            }

            spriteBatch.End();
        }
    }
}
