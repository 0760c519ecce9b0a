/*
 * Runs the opening cutscene: the player rides a crashing escape pod down onto the map, and then
 * the game logo fades in and out over the screen. Start builds the pod above the map's middle,
 * seats the player, and sets the inventory and HUD flags. Each Update advances the pod and swaps
 * the entry particle effects and camera shake as the pod's Y passes set depths. It also starts the
 * AI dialogue after a delay and lets the pod fall once that dialogue allows it. Smashed handles
 * the impact: it stops the audio, throws gibs and scrap, shakes the camera and arms the title
 * timer that Update and DrawScreenOver use to show the logo.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Materials.Misc.Scrap;
using SignsOfLife.Entities.Vehicles;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Particles.Gibs;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SignsOfLife.Cutscenes
{
    class CS_PodSmashIntro : Cutscene
    {
        
            
        PlayerEntity _playerEntity;
        Map _map;
        /// <summary>
        /// Set in Start and cleared to null by Update once the pod reports IsDead, after which the
        /// pod is neither updated nor drawn.
        /// </summary>
        public CrashingEscapePod _escapePod;
        
        /// <summary>
        /// Milliseconds from the first Update until dialogue 401 starts; _dialogStarted then stops
        /// the countdown so it fires once.
        /// </summary>
        double _timeTillDialog = 3000;

        private Texture2D _logoTexture;
        private bool _titleVisible = false;
        /// <summary>
        /// Logo opacity from 0 to 1, used as a colour multiplier in DrawScreenOver; at 0 the logo
        /// is not drawn at all.
        /// </summary>
        private float _titleAlpha = 0;
        private bool _dialogStarted = false;
        /// <summary>
        /// The constructor reserves these particle IDs once, so each entry stage reuses the same ID
        /// every frame it is triggered.
        /// </summary>
        private int _pIDPodEntry_full;
        private int _pIDPodEntry_seq2;
        private int _pIDPodEntry_seq1;
        private int _pIDPodEntry_seq0;
        /// <summary>
        /// Milliseconds until the open dialogue box is killed; 0 means no removal is pending, and
        /// Smashed sets it to 2000.
        /// </summary>
        private double _timeToRemoveDialog = 0;
        /// <summary>
        /// True: Update holds and then fades the logo in. False: it holds and then fades it out.
        /// </summary>
        private bool _fadeTitleIn;
        /// <summary>
        /// These cues stay null when audio is disabled at construction, hence the null checks in
        /// Smashed.
        /// </summary>
        private Cue _thrusterCue;
        private Cue _windCue;
        private Cue _windCueFadeOut;
        private bool _thrusterStarted;
        private Cue _thrusterBeginCue;

        /// <summary>
        /// EmitGibs fills both lists in step, one reserved particle ID per gib, and Update pairs
        /// them by index for the trail effect.
        /// </summary>
        List<Gib> _gibs = new List<Gib>();
        List<int> _gibsParticleIDs = new List<int>();
        static string gibName = "explosion_gib_hot_0";
        /// <summary>
        /// Gib launch speed range; EmitGibs draws uniformly between these values.
        /// </summary>
        float _minGibVelocity = 4;
        float _maxGibVelocity = 8;
        /// <summary>
        /// Milliseconds to wait before a fade starts; reused for both the pre-fade-in hold and the
        /// pre-fade-out hold.
        /// </summary>
        float _holdTitleTime = 3000;

        /// <summary>
        /// The wind cue starts here, at construction, not in Start, so it is already playing before
        /// the pod exists.
        /// </summary>
        public CS_PodSmashIntro(PlayerEntity playerEntity, Map map)
        {
            _playerEntity = playerEntity;
            _map = map;
            _logoTexture = ContentHandler.GetTexture("Sprites/SOL_Logo");

            _pIDPodEntry_full = ParticleHandler.GetNextParticleID();
            _pIDPodEntry_seq2 = ParticleHandler.GetNextParticleID();
            _pIDPodEntry_seq1 = ParticleHandler.GetNextParticleID();
            _pIDPodEntry_seq0 = ParticleHandler.GetNextParticleID();

            if (SpaceGame.AUDIO_ENABLED)
            {
                _thrusterCue = AudioHandler.GetCue("PodThruster");
                _thrusterBeginCue = AudioHandler.GetCue("PodThrusterBegin");
                _windCue = AudioHandler.GetCue("PodLandWind");
                _windCue.Play();
            }
        }

        /// <summary>
        /// Replaces any earlier gibs with 8 to 11 new ones (the upper bound of Random.Next is
        /// exclusive), each placed at a random point inside the vehicle's bounds.
        /// </summary>
        void EmitGibs(SignsOfLife.Entities.Vehicles.Vehicle vehicle)
        {
            _gibsParticleIDs.Clear();
            _gibs.Clear();

            int numGibs = MathUtils.random.Next(8, 12);
            for (int i = 0; i < numGibs; i++)
            {
                // The angle spans -pi/2 to pi/2, a half circle, and the speed spans 4 to 8; for
                // example, draws of 0.5 and 0.5 give angle 0 and speed 6.
                Vector2 vel = SignsOfLife.Utils.GeomUtils.angleRadToVector(MathUtils.random.NextDouble() * Math.PI - Math.PI / 2) * ((float)MathUtils.random.NextDouble() * (_maxGibVelocity - _minGibVelocity) + _minGibVelocity);
                // The last argument is 4000 plus 0 to 3999.
                Gib gib = new Gib(vehicle, new Vector2(vehicle.X + MathUtils.random.Next(vehicle.Width), vehicle.Y + MathUtils.random.Next(vehicle.Height)), vel, CS_PodSmashIntro.gibName, 4000 + MathUtils.random.Next(4000));
                // Each axis is scaled independently between 0.25 and 0.75, so gibs come out
                // stretched differently.
                gib.Scale = new Vector2(((float)MathUtils.random.NextDouble() * 0.5f + 0.25f), ((float)MathUtils.random.NextDouble() * 0.5f + 0.25f));
                // The map's list holds the gib itself; _gibs keeps a reference only for the trail
                // and the death check in Update.
                _map.AboveLightingManualParticles.Add(gib);
                _gibs.Add(gib);

                _gibsParticleIDs.Add(ParticleHandler.GetNextParticleID());
            }
        }

        public override void Start()
        {
            base.Start();
            int tileX = _map.GetNumCols() / 2;
            int tileY = _map.GetHighestBlock(tileX);
            // The pod spawns four columns left of the middle column at Y 0; for example, 200
            // columns gives tileX 100, tileX2 96 and pixel X 3072.
            int tileX2 = tileX - 4;
            _escapePod = new CrashingEscapePod(_map, new Vector2(32*tileX2, 0), this);
            _escapePod._map = _map;
            // The seat offset is (64 - width, 192 - height); for example, a 20x48 player gets (44,
            // 144).
            _escapePod.AddPassenger(_playerEntity, new Vector2(64 - _playerEntity.Width, 192-_playerEntity.Height));
            
            // Called once the pod has its map and passenger.
            _escapePod.DetermineLandingPosition();
            // The player starts seated and facing right.
            _playerEntity._animationPlayer.StartAnimation("sit", false);
            _playerEntity.FacingLeft = false;
            _playerEntity.IsFlipped = false;

            CameraHandler._cutsceneCameraOffset = new Vector2(83, 0);

            

            //Give some items for now
            SpaceGame._playerEntity.SetFlagValue("HASWRISTLASER", true);
            SpaceGame._playerEntity.SetFlagValue("HASGRABLASER", true);
            SpaceGame._playerEntity.SetFlagValue("HASAIACTIVATOR", true);
            SpaceGame._playerEntity.SetFlagValue("HASWRISTLIGHT", true);
            SpaceGame._playerEntity.SetFlagValue("HASWRISTSCANNER", true);
            SpaceGame._playerEntity.SetFlagValue("HASGRAPPLELASER", true);
            
            SpaceGame._playerEntity.GiveAllMegIfNeeded();

            // Give buttons, for the hud
            SpaceGame._playerEntity.SetFlagValue("HAS_WRISTTOOL_BUTTON", true);
            SpaceGame._playerEntity.SetFlagValue("HAS_BUILD_BUTTON", true);
            SpaceGame._playerEntity.SetFlagValue("HAS_CODEX_BUTTON", true);
            SpaceGame._playerEntity.SetFlagValue("HAS_BACKPACK_BUTTON", true);
            SpaceGame._playerEntity.SetFlagValue("HAS_EQUIP_BUTTON", true);
            SpaceGame._playerEntity.SetFlagValue("HAS_HELPMENU_BUTTON", true);

            // Runs after all six HAS_*_BUTTON flags are set, so the HUD setup sees every one of
            // them.
            NewHUD.SetupFlaggedButtons();

        }

        /// <summary>
        /// Handles the impact at the given vehicle's bounds; the cues are stopped immediately so
        /// the crash is not followed by thruster or wind sound.
        /// </summary>
        public void Smashed(Vehicle vehicle)
        {
            if (_thrusterCue != null)
                _thrusterCue.Stop(AudioStopOptions.Immediate);
            if (_windCue != null)
                _windCue.Stop(AudioStopOptions.Immediate);
            // Starts the 2-second countdown after which Update kills the open dialogue box.
            _timeToRemoveDialog = 2000;
            EmitGibs(vehicle);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/pod_crash_impact", new Vector2(vehicle.X + vehicle.Width / 2, vehicle.Y + vehicle.Height / 2), ParticleDepth.OVER_LIGHTING, 0);

            CameraHandler.ShakeScreen(35, 2000);

            // Rearms the title: it holds 3000 ms after impact, and then Update fades the logo in.
            _fadeTitleIn = true;
            _holdTitleTime = 3000;

            // Starts with all six scrap kinds and removes three at random, so three distinct kinds
            // are popped out.
            List<InventoryItem> scrapToRemove = new List<InventoryItem> { 
                new PodScrap0(),
                new PodScrap1(),
                new PodScrap2(),
                new PodScrap3(),
                new PodScrap4(),
                new PodScrap5()
            };

            // This count is removed from the list, not dropped: 6 - 3 leaves 3 items.
            int numToActuallyDrop = 3;
            for (int i = 0; i < numToActuallyDrop; i++)
            {
                // The index is drawn from the shrinking Count, so it is always in range.
                int idx = MathUtils.random.Next(scrapToRemove.Count);
                scrapToRemove.RemoveAt(idx);
            }
            for (int i = 0; i < scrapToRemove.Count; i++)
            {
                float itemX = vehicle.X + (float)MathUtils.random.NextDouble() * vehicle.Width;
                float itemY = vehicle.Y + (float)MathUtils.random.NextDouble() * vehicle.Height;
                _map.PopItemAt(itemX, itemY, scrapToRemove[i], 12, 20);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The logo fades at 0.35 per second, so going from 0 to 1 takes about 2.86 s after the
            // hold ends.
            if (_fadeTitleIn)
            {
                _holdTitleTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_holdTitleTime <= 0)
                {
                    _titleAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f) * 0.35f;
                    if (_titleAlpha >= 1)
                    {
                        _titleAlpha = 1;
                        _fadeTitleIn = false;
                        _holdTitleTime = 2000; //How long to hold title until fading out
                    }
                }
            }
            else
            {
                // Before Smashed, this branch counts down the initial 3000 ms too, and the alpha
                // just stays clamped at 0.
                _holdTitleTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_holdTitleTime <= 0)
                {
                    _titleAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f) * 0.35f;
                    if (_titleAlpha < 0)
                    {
                        _titleAlpha = 0;
                    }
                }
            }

            // The pod is updated first; if it dies this frame it is nulled and the descent logic
            // below is skipped.
            if (_escapePod != null)
            {
                _escapePod.Update(gameTime);
                if (_escapePod.IsDead)
                {
                    _escapePod = null;
                }
            }

            if (!_dialogStarted)
            {
                _timeTillDialog -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_timeTillDialog <= 0)
                {
                    _dialogStarted = true;
                    SpaceGame._playerEntity.AIEntity.SayDialogue(401);

                }
            }

            // Escape pod updates
            if (_escapePod != null)
            {
                // Update particles
                if (_escapePod.Y > 9600)
                {
                    // The checks run deepest first, so only one stage fires per frame: 6400 to
                    // 8000 uses seq0 with shake 3, 8000 to 9600 uses seq2 with shake 6, and above
                    // 9600 uses the full entry with shake 18 and engine flameout.
                    ParticleHandler.TriggerManagedPersistent(_pIDPodEntry_full, "ParticleEffects/pod_entry", new Vector2(_escapePod.X + _escapePod.Width / 2, _escapePod.Y + _escapePod.Height - 130), ParticleDepth.UNDER_SCREEN, 0);
                    CameraHandler.ShakeScreen(18, 10000);
                    _escapePod.EngineFlameout = true;
                    
                } else if (_escapePod.Y > 8000)
                {
                    ParticleHandler.TriggerManagedPersistent(_pIDPodEntry_seq2, "ParticleEffects/pod_entry_sequence_2", new Vector2(_escapePod.X + _escapePod.Width / 2, _escapePod.Y + _escapePod.Height - 130), ParticleDepth.UNDER_SCREEN, 0);
                    CameraHandler.ShakeScreen(6, 10000);
                    
                } else if (_escapePod.Y > 6400)
                {
                    ParticleHandler.TriggerManagedPersistent(_pIDPodEntry_seq0, "ParticleEffects/pod_entry_sequence_0", new Vector2(_escapePod.X + _escapePod.Width / 2, _escapePod.Y + _escapePod.Height - 130), ParticleDepth.UNDER_SCREEN, 0);
                    CameraHandler.ShakeScreen(3, 10000);
                    // The thruster starts only on the first frame past 6400.
                    if (!_thrusterStarted)
                    {
                        _thrusterStarted = true;
                        if (SpaceGame.AUDIO_ENABLED)
                        {
                            _thrusterCue.Play();
                        }
                    }
                }

                // The pod falls once the AI dialogue can be interrupted or the open box is on node
                // 4 or 5; Falling is set again on every frame this holds.
                if (_dialogStarted)
                {
                    //If the pod is interruptable, lets make it fall
                    if (SpaceGame._playerEntity.AIEntity.CanInterrupt() || (SpaceGame._playerEntity.AIEntity._curDialogueBox != null && (
                        SpaceGame._playerEntity.AIEntity._curDialogueBox.CurDialogueNode.ID == 4 || SpaceGame._playerEntity.AIEntity._curDialogueBox.CurDialogueNode.ID == 5)))
                        {
                            
                            _escapePod.Falling = true;
                    }
                }
            }

            // The loop runs backwards so that RemoveAt does not skip the next gib.
            for (int i = _gibs.Count - 1; i >= 0; i--)
            {
                Gib gib = _gibs[i];
                // The hot trail is triggered at the gib's current position each frame until the
                // gib dies.
                ParticleHandler.TriggerManagedPersistent(_gibsParticleIDs[i], "ParticleEffects/explosion_gib_hot", gib.Position, ParticleDepth.OVER_LIGHTING, 0);
                if (gib.IsDead)
                {
                    _gibs.RemoveAt(i);
                }
            }

            // Dialog remover
            if (_timeToRemoveDialog > 0)
            {
                // The box is killed only on the frame the countdown crosses below zero; zeroing it
                // then makes the kill happen once.
                _timeToRemoveDialog -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_timeToRemoveDialog < 0)
                {
                    _timeToRemoveDialog = 0;
                    if (SpaceGame._playerEntity.AIEntity._curDialogueBox != null)
                        SpaceGame._playerEntity.AIEntity._curDialogueBox.IsDead = true;
                }
            }
        }

        /// <summary>
        /// Moves _titleAlpha toward 1 or 0, depending on _titleVisible, at the same 0.35 per second
        /// rate and clamps it to 0 to 1.
        /// </summary>
        void UpdateGraphics(GameTime gameTime)
        {
            if (_titleVisible)
            {
                if (_titleAlpha < 1)
                {
                    _titleAlpha += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * 0.35f;
                }
                if (_titleAlpha > 1)
                {
                    _titleAlpha = 1;
                }
            }
            else
            {
                if (_titleAlpha > 0)
                {
                    _titleAlpha -= (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * 0.35f;
                }
                if (_titleAlpha < 0)
                {
                    _titleAlpha = 0;
                }
            }
        }

        /// <summary>
        /// Base entities are drawn first, then the pod on top while it is alive.
        /// </summary>
        public override void DrawEntities(SpriteBatch spriteBatch)
        {
            base.DrawEntities(spriteBatch);
            if (_escapePod != null)
            {
                _escapePod.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Opens and closes its own SpriteBatch, so it must be called outside any open batch; the
        /// logo is centred and tinted White * alpha.
        /// </summary>
        public override void DrawScreenOver(SpriteBatch spriteBatch)
        {
            if (_titleAlpha > 0)
            {
                spriteBatch.Begin();
                spriteBatch.Draw(_logoTexture, new Vector2(SpaceGame.SCREEN_WIDTH / 2 - _logoTexture.Width / 2, SpaceGame.SCREEN_HEIGHT / 2 - _logoTexture.Height / 2), Microsoft.Xna.Framework.Color.White * _titleAlpha);
                spriteBatch.End();
            }
        }

        
    }
}
