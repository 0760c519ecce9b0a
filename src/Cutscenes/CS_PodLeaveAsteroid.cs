/*
 * Plays a cutscene in which the escape pod view shrinks away while an alien ship charges and fires
 * a beam that breaks the heph sprite into four drifting pieces. The travel then runs back, the
 * screen fades to black and a new campaign map is loaded. Start sets fixed start and end scales
 * and positions. Each Update advances a chain of millisecond timers and a travel value eased by
 * CubicEaseInOut, and every position and scale is interpolated from that value. DrawScreenOver
 * first renders the live game view and HUD into two render targets, then composes them with the
 * cutscene sprites and additive overlays; once GenerateWorld has run, Update and both draw methods
 * return at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Background;
using SignsOfLife.Background.ParallaxMaps;
using SignsOfLife.Entities;
using SignsOfLife.States;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using SignsOfLife.IO;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;
using SignsOfLife.XML;
using SignsOfLife.Entities.Vehicles;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Cutscenes
{
    /// <summary>
    /// The phases run in a fixed order: outward travel, charge, beam startup, firing, explosion, a
    /// 10 s wait, return travel, fade, then world generation.
    /// </summary>
    class CS_PodLeaveAsteroid : Cutscene
    {
        /// <summary>
        /// _map supplies the parallax background drawn in DrawScreenOver. Each Update sets an extra
        /// override distance on _escapePod, derived from the pod scale.
        /// </summary>
        Map _map = null;
        EscapePodNew _escapePod = null;

        Texture2D _hephTexture = null;
        Texture2D _alienShipTexture = null;
        Texture2D _podTexture = null;
        Texture2D _planetTexture = null;
        Texture2D _fullStarTexture = null;
        Texture2D _beamTexture = null;
        Texture2D _chargeOverlayTexture = null;
        Texture2D _beamOverlayTexture = null;
        Texture2D _hephDestroyedTexture = null;
        Texture2D _shipBeamFireOverlayTexture = null;
        Texture2D _shipBeamFireStartupOverlayTexture = null;
        /// <summary>
        /// These four section textures replace _hephTexture in drawing once _hephDestroyed is set.
        /// </summary>
        Texture2D _hephPiece0 = null;
        Texture2D _hephPiece1 = null;
        Texture2D _hephPiece2 = null;
        Texture2D _hephPiece3 = null;

        /// <summary>
        /// _podAndEffectsFrame holds a 512-pixel-wide, full-height strip from the centre of the
        /// game view, and _hudFrame holds the full-screen HUD. Both are refilled on every
        /// DrawScreenOver call and then drawn as sprites.
        /// </summary>
        RenderTarget2D _podAndEffectsFrame = null;
        RenderTarget2D _hudFrame = null;

        /// <summary>
        /// Start assigns these scales. The heph's pair also sets the alien ship's drawn scale.
        /// </summary>
        float _hephStartScale = 0f;
        float _hephEndScale = 0f;
        float _alienShipStartScale = 0f;
        float _alienShipEndScale = 0f;
        float _planetStartScale = 0f;
        float _planetEndScale = 0f;

        /// <summary>
        /// _travelPercent runs from 0 to 1 at 1/10 per second and back again. _scalePercent is its
        /// eased value and is the single interpolation factor for all positions and scales.
        /// </summary>
        float _travelPercent = 0f;
        float _scalePercent = 0f;

        Vector2 _planetPosition = Vector2.Zero;
        Vector2 _planetStartPosition = Vector2.Zero;
        Vector2 _planetEndPosition = Vector2.Zero;

        /// <summary>
        /// _podScale runs from 1 down to 0.025 and back. It scales the drawn pod strip and sets the
        /// escape pod's extra distance.
        /// </summary>
        float _podScale = 1f;

        /// <summary>
        /// These phase timers are in milliseconds. Each counts down and, on reaching zero, starts
        /// the next: charge (2000), beam startup (1000), then firing (1000).
        /// </summary>
        double _firingTimeRemaining = 0f;
        double _chargeTimeRemaining = 0f;
        double _beamFireStartupTimeRemaining = 0f;

        /// <summary>
        /// During firing, _hdrFactor rises; it darkens the scene tint and sets the fire overlay's
        /// opacity. _chargeAlpha and _startupAlpha fade the additive overlays in and out.
        /// </summary>
        float _hdrFactor = 0f;
        float _chargeAlpha = 0f;
        float _startupAlpha = 0f;
        bool _hephDestroyed = false;

        /// <summary>
        /// The explosion sets this to 10000 ms. When it runs out, _increasing becomes false and
        /// travel starts back towards 0.
        /// </summary>
        float _waitTimeRemaining = 0f;

        float _HUDAlpha = 1f;

        /// <summary>
        /// These are parallel lists indexed by piece 0 to 3: texture, direction, velocity, offset
        /// from _hephCenterPosition, rotation and spin. The offset, velocity, rotation and spin
        /// lists stay null until the explosion builds them.
        /// </summary>
        List<Texture2D> _hephPieceTextures = null;

        List<Vector2> _hephPiecePositionOffsets = null;
        List<Vector2> _hephPieceNormalizedVelocities = null;
        List<Vector2> _hephPieceVelocities = null;

        List<float> _hephPieceRotations = null;
        List<float> _hephPieceRotationalSpeeds = null;

        Vector2 _hephStartPosition = Vector2.Zero;
        Vector2 _hephCenterPosition = Vector2.Zero;
        float _hephScale = 1f;

        Vector2 _alienShipStartPosition = Vector2.Zero;
        Vector2 _alienShipCenterPosition = Vector2.Zero;
        float _alienShipScale = 1f;

        float _planetScale = 1f;

        double _maxFiringTimeRemaining = 1000d;
        double _maxChargeTimeRemaining = 2000d;
        double _maxBeamFireStartupTimeRemaining = 1000d;

        /// <summary>
        /// _delayBeforeFadeTime is in milliseconds and sets _fadeOut when it expires. _fadeAlpha
        /// then rises to 1 over 3 seconds.
        /// </summary>
        float _beamAlpha = 0f;
        float _delayBeforeFadeTime = 0f;
        float _fadeAlpha = 0f;

        /// <summary>
        /// _increasing is true while travel moves outward. _generatedWorld marks the cutscene as
        /// finished.
        /// </summary>
        bool _increasing = true;
        bool _fadeOut = false;

        bool _generatedWorld = false;

        /// <summary>
        /// _sinXVal ping-pongs between 0 and π, and _cosDown records which way it is moving.
        /// _graphicsValue is its cosine, swinging from 1 to -1 and back, and it pulses the beam
        /// overlay.
        /// </summary>
        double _sinXVal = 0d;
        float _graphicsValue = 0f;

        bool _cosDown = false;


        /// <summary>
        /// Every texture is loaded up front, and both render targets are created from the screen
        /// constants current at construction time.
        /// </summary>
        public CS_PodLeaveAsteroid(Map map, EscapePodNew escapePod)
        {
            this._map = map;
            this._escapePod = escapePod;

            this._hephTexture = ContentHandler.GetTexture("Sprites/CutsceneAssets/heph");
            this._alienShipTexture = ContentHandler.GetTexture("Sprites/CutsceneAssets/alienShip");
            this._podTexture = ContentHandler.GetTexture("Sprites/CutsceneAssets/pod");
            this._planetTexture = ContentHandler.GetTexture("Sprites/CutsceneAssets/planet");
            this._fullStarTexture = ContentHandler.GetTexture("Sprites/Background/stars_new_cropped");
            this._beamTexture = ContentHandler.GetTexture("Sprites/CutsceneAssets/cutscene_xenoid_carrier_beam_additive");
            this._chargeOverlayTexture = ContentHandler.GetTexture("Sprites/CutsceneAssets/cutscene_xenoid_carrier_chargeOverlay_additive");
            this._shipBeamFireOverlayTexture = ContentHandler.GetTexture("Sprites/CutsceneAssets/cutscene_xenoid_carrier_beamFireOverlay");
            this._beamOverlayTexture = ContentHandler.GetTexture("Sprites/CutsceneAssets/cutscene_xenoid_carrier_energyBeamOverlay_additive");
            this._hephDestroyedTexture = ContentHandler.GetTexture("Sprites/CutsceneAssets/cutscene_hephaestus_destroyed");
            this._shipBeamFireStartupOverlayTexture = ContentHandler.GetTexture("Sprites/CutsceneAssets/cutscene_xenoid_carrier_beamFireStartupOverlay_additive");
            this._hephPiece0 = ContentHandler.GetTexture("Sprites/CutsceneAssets/cutscene_hephaestus_destroyed_section0");
            this._hephPiece1 = ContentHandler.GetTexture("Sprites/CutsceneAssets/cutscene_hephaestus_destroyed_section1");
            this._hephPiece2 = ContentHandler.GetTexture("Sprites/CutsceneAssets/cutscene_hephaestus_destroyed_section2");
            this._hephPiece3 = ContentHandler.GetTexture("Sprites/CutsceneAssets/cutscene_hephaestus_destroyed_section3");

            // The order 0, 2, 3, 1 pairs each section texture with the direction at the same index
            // below. Section 0 goes up-left, 2 up-right, 3 down-left and 1 down-right, since
            // screen Y grows downward.
            this._hephPieceTextures = new List<Texture2D>();
            this._hephPieceTextures.Add(this._hephPiece0);
            this._hephPieceTextures.Add(this._hephPiece2);
            this._hephPieceTextures.Add(this._hephPiece3);
            this._hephPieceTextures.Add(this._hephPiece1);

            // Each entry is a diagonal direction. The explosion multiplies it by a random factor
            // to get that piece's velocity.
            this._hephPieceNormalizedVelocities = new List<Vector2>();
            this._hephPieceNormalizedVelocities.Add(new Vector2(-1f, -1f));
            this._hephPieceNormalizedVelocities[0].Normalize();
            this._hephPieceNormalizedVelocities.Add(new Vector2(1f, -1f));
            this._hephPieceNormalizedVelocities[1].Normalize();
            this._hephPieceNormalizedVelocities.Add(new Vector2(-1f, 1f));
            this._hephPieceNormalizedVelocities[2].Normalize();
            this._hephPieceNormalizedVelocities.Add(new Vector2(1f, 1f));
            this._hephPieceNormalizedVelocities[3].Normalize();

            // The width of 512 matches the source strip that DrawPodTexture copies.
            this._podAndEffectsFrame = new RenderTarget2D(SpaceGame.GetGraphicsDevice(), 512, SpaceGame.SCREEN_HEIGHT);
            this._hudFrame = new RenderTarget2D(SpaceGame.GetGraphicsDevice(), SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT);
        }

        /// <summary>
        /// Moves _sinXVal by 1.5 radians per second of game time and reverses at each end. One
        /// sweep from 0 to π takes about 2.09 s, and a full pulse about 4.19 s; with 16 ms frames,
        /// the value changes by 0.024 per frame.
        /// </summary>
        private void UpdateGraphics(GameTime gameTime)
        {
            float timePassed = 1.5f;

            if (this._cosDown)
            {
                this._sinXVal -= ((gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * timePassed);

                if (this._sinXVal <= 0d)
                {
                    this._sinXVal = 0d;

                    this._cosDown = false;
                }
            }
            else
            {
                this._sinXVal += ((gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * timePassed);

                if (this._sinXVal >= Math.PI)
                {
                    this._sinXVal = Math.PI;

                    this._cosDown = true;
                }
            }

            // Cosine maps 0..π to 1..-1, so the pulse is smooth without a separate easing step.
            this._graphicsValue = (float)Math.Cos(this._sinXVal);
        }

        /// <summary>
        /// Resets the zoom, travel, timers and heph state, and places the heph and alien ship above
        /// the screen at their start scales of 4.
        /// </summary>
        public override void Start()
        {
            base.Start();

            this._increasing = true;
            this._fadeOut = false;

            // The game state's own background is switched off because DrawScreenOver draws the
            // asteroid background itself.
            GameState gameState = (SpaceGame.GetState() as GameState);

            if (gameState != null)
            {
                gameState.DoDrawBackground = false;
            }

            this._hephStartScale = 4f;
            this._hephEndScale = 0.5f;
            this._alienShipStartScale = 4f;
            this._alienShipEndScale = 0.5f;
            this._planetStartScale = 3f;
            this._planetEndScale = 1f;

            // Draw origins are texture centres, so the heph centre lands at (W/3 − 2w, −2h − H/3),
            // where w and h are the texture size at scale 4.
            this._hephStartPosition = new Vector2(-((float)this._hephTexture.Width * this._hephStartScale) / 2f + (SpaceGame.SCREEN_WIDTH / 3), -((float)this._hephTexture.Height * this._hephStartScale) / 2f);
            this._hephStartPosition.Y -= SpaceGame.SCREEN_HEIGHT / 3;

            // By the same rule, the alien ship centre lands at (2W/3 + 2w, −2h − 250 − H/3), on
            // the opposite side and 250 pixels higher.
            this._alienShipStartPosition = new Vector2((SpaceGame.SCREEN_WIDTH + ((float)this._alienShipTexture.Width * this._alienShipStartScale) / 2f) - (SpaceGame.SCREEN_WIDTH / 3), -((float)this._alienShipTexture.Height * this._alienShipStartScale) / 2f - 250f);
            this._alienShipStartPosition.Y -= SpaceGame.SCREEN_HEIGHT / 3;

            this._travelPercent = 0f;
            this._scalePercent = 0f;

            this._hephCenterPosition = this._hephStartPosition;
            this._alienShipCenterPosition = this._alienShipStartPosition;
            this._podScale = 1f;

            this._hephScale = this._hephStartScale;
            this._alienShipScale = this._alienShipStartScale;
            this._planetScale = this._planetStartScale;

            this._hephCenterPosition = this._hephStartPosition;
            this._alienShipCenterPosition = this._alienShipStartPosition;

            this._HUDAlpha = 1f;

            // The planet's draw origin is its top-centre, so it starts with its top edge at the
            // bottom middle of the screen.
            this._planetStartPosition = new Vector2(SpaceGame.SCREEN_HALF_WIDTH, SpaceGame.SCREEN_HEIGHT);
            // The end Y is the lower of two points: where the whole texture fits on screen, or
            // five sixths of the way down. With H=1080 and a 400-pixel texture, max(680, 900)
            // gives 900.
            int furthestPoint = SpaceGame.SCREEN_HEIGHT - this._planetTexture.Bounds.Height;
            int furthestPoint2 = SpaceGame.SCREEN_HEIGHT - (SpaceGame.SCREEN_HEIGHT / 6);
            this._planetEndPosition = new Vector2(SpaceGame.SCREEN_HALF_WIDTH, Math.Max(furthestPoint, furthestPoint2));

            this._planetPosition = this._planetStartPosition;

            this._firingTimeRemaining = 0f;
            this._chargeTimeRemaining = 0f;

            this._hephDestroyed = false;
        }

        /// <summary>
        /// Maps 0..1 onto 0..1 with a slow start and end: p=0.25 gives 0.0625, p=0.5 gives 0.5, and
        /// p=0.75 gives f=−0.5 and a result of 0.9375. Inputs are not clamped here.
        /// </summary>
        public static float CubicEaseInOut(float p)
        {
            if (p < 0.5f)
            {
                return 4f * p * p * p;
            }
            else
            {
                float f = ((2f * p) - 2f);
                return 0.5f * f * f * f + 1f;
            }
        }

        /// <summary>
        /// Registers the default help entries, then switches the game to a MapLoadingState that
        /// builds a medium NEW_EARTH map named after the player's campaign world. Finally it marks
        /// the cutscene finished.
        /// </summary>
        private void GenerateWorld()
        {
            foreach (HelpData helpData in Config.HelpDataByKeyDict.Values)
            {
                if (helpData._isDefault)
                {
                    SpaceGame._hud._helpMenu.AddEntry(helpData, false);
                }
            }

            string campaignWorldName = IOHandler.GetCampaignWorldMapName(SpaceGame._playerEntity);

            // _hasDoneIntro is cleared on the player object before that object is captured below.
            SpaceGame._playerEntity._hasDoneIntro = false;
            // The player and bank are held in locals across SetState and written back before
            // CreateNewMap, so the static fields hold these same objects while the map is built.
            PlayerEntity playerEntity = SpaceGame._playerEntity;
            CargoHoldContainer bank = SpaceGame._bank;

            Logger.WriteLine("Attempt create nonintro map: " + campaignWorldName + " World");
            // Only this MapData's name, size and generation type are passed on below.
            MapData campaignWorld = new MapData(MapGenType.NEW_EARTH, MapSize.MEDIUM, "sandbox", campaignWorldName);
            
            MapLoadingState mapLoadingState = new MapLoadingState(true);
            SpaceGame.SetState(mapLoadingState);
            SpaceGame._playerEntity = playerEntity;
            SpaceGame._bank = bank;
            mapLoadingState.CreateNewMap(campaignWorld._mapName, campaignWorld._mapSize, campaignWorld._mapGenType, 1, true);

            // From here on, Update and both draw methods return immediately, so world generation
            // happens only once.
            this._generatedWorld = true;
        }

        /// <summary>
        /// Each frame runs these steps in order: pulse, fade, piece motion, wait, beam and HDR,
        /// overlay alphas, travel and pod scale, the phase-timer chain, HUD fade, then positions
        /// and scales. The overlay steps read the timers before the chain decrements them, so a
        /// phase change reaches the overlays on the next frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (this._generatedWorld)
            {
                return;
            }

            base.Update(gameTime);

            this.UpdateGraphics(gameTime);

            GameState gameState = (SpaceGame.GetState() as GameState);

            // This delay counts down in milliseconds, and its expiry starts the fade.
            if (this._delayBeforeFadeTime > 0f)
            {
                this._delayBeforeFadeTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                if (this._delayBeforeFadeTime <= 0f)
                {
                    this._delayBeforeFadeTime = 0f;
                    this._fadeOut = true;
                }
            }

            // The fade rises at 1/3 per second, so it completes in 3 s. When it reaches 1, the
            // world is generated and the rest of this frame is skipped.
            if (this._fadeOut && this._fadeAlpha < 1f)
            {
                this._fadeAlpha += ((float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) / 3);

                if (this._fadeAlpha >= 1f)
                {
                    this.GenerateWorld();

                    return;
                }
            }

            // Each piece drifts by velocity × seconds and spins by its speed. Offsets are relative
            // to _hephCenterPosition, so the pieces keep following the heph's interpolated path.
            if (this._hephDestroyed)
            {
                int pieceCount = this._hephPiecePositionOffsets.Count;

                for (int i = 0; i < pieceCount; i++)
                {
                    Vector2 positionOffset = this._hephPiecePositionOffsets[i];
                    Vector2 velocity = this._hephPieceVelocities[i];

                    float rotation = this._hephPieceRotations[i];
                    float rotationalSpeed = this._hephPieceRotationalSpeeds[i];

                    positionOffset += velocity * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d);
                    rotation += rotationalSpeed * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d);

                    this._hephPiecePositionOffsets[i] = positionOffset;
                    this._hephPieceRotations[i] = rotation;
                }
            }

            // This wait began at the explosion. When it ends, the travel reverses.
            if (this._waitTimeRemaining > 0f)
            {
                this._waitTimeRemaining -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                if (this._waitTimeRemaining <= 0f)
                {
                    this._waitTimeRemaining = 0f;
                    this._increasing = false;
                }
            }

            // While firing, the beam fades in at 10 per second, about 0.1 s to full, and
            // _hdrFactor climbs at the same rate. The explosion happens on the first frame
            // _hdrFactor reaches 1.
            if (this._firingTimeRemaining > 0d)
            {
                this._beamAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * 10f;

                if (this._beamAlpha > 1f)
                {
                    this._beamAlpha = 1f;
                }

                this._hdrFactor += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * 10f;
                
                if (this._hdrFactor >= 1f)
                {
                    if (!this._hephDestroyed)
                    {
                        // The four piece lists are built only once here, because _hephDestroyed
                        // stops later firing frames from rebuilding them.
                        this._hephPiecePositionOffsets = new List<Vector2>();

                        for (int i = 0; i < 4; i++)
                        {
                            this._hephPiecePositionOffsets.Add(Vector2.Zero);
                        }

                        this._hephPieceVelocities = new List<Vector2>();

                        for (int i = 0; i < 4; i++)
                        {
                            // The random speed factor lies in [0.25, 1.5), since any draw below
                            // 0.25 is raised to 0.25.
                            this._hephPieceVelocities.Add(this._hephPieceNormalizedVelocities[i] * Math.Max((float)MathUtils.random.NextDouble() * 1.5f, 0.25f));
                        }

                        this._hephPieceRotations = new List<float>();

                        for (int i = 0; i < 4; i++)
                        {
                            this._hephPieceRotations.Add(0f);
                        }

                        this._hephPieceRotationalSpeeds = new List<float>();

                        for (int i = 0; i < 4; i++)
                        {
                            // Spin is in [0, 1/32) radians per second, and half the pieces on
                            // average get a negative sign.
                            this._hephPieceRotationalSpeeds.Add((float)MathUtils.random.NextDouble() / 32f);

                            if (MathUtils.random.NextDouble() < 0.5d)
                            {
                                this._hephPieceRotationalSpeeds[i] *= -1f;
                            }
                        }

                        this._hephDestroyed = true;

                        // The explosion particles start at the heph's current centre, in screen
                        // space.
                        ParticleHandler.TriggerManagedOnce("ParticleEffects/hephaestus_explosion", this._hephCenterPosition, ParticleDepth.SCREEN);

                        this._waitTimeRemaining = 10000f;
                    }

                    // _hdrFactor is clamped at 1 and held there for the rest of firing.
                    this._hdrFactor = 1f;
                }
            }
            else
            {
                // Outside firing, the HDR darkening fades at 1/3 per second, which takes 3 s from
                // 1, and the beam fades at 10 per second.
                this._hdrFactor -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) / 3f;

                if (this._hdrFactor < 0f)
                {
                    this._hdrFactor = 0f;
                }

                this._beamAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * 10f;

                if (this._beamAlpha < 0f)
                {
                    this._beamAlpha = 0f;
                }
            }

            // The charge overlay fades in at 1/5 per second while any phase timer runs. The three
            // phases total 4000 ms, so it ends near 0.8 rather than 1, and afterwards it fades at
            // 1/3 per second.
            if (this._firingTimeRemaining > 0d || this._chargeTimeRemaining > 0d || this._beamFireStartupTimeRemaining > 0d)
            {
                this._chargeAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) / 5f;

                if (this._chargeAlpha > 1f)
                {
                    this._chargeAlpha = 1f;
                }
            }
            else
            {
                this._chargeAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) / 3f;

                if (this._chargeAlpha < 0f)
                {
                    this._chargeAlpha = 0f;
                }
            }

            // The startup overlay fills over _maxBeamFireStartupTimeRemaining (1000 ms, so 1 per
            // second) during startup and firing. Afterwards it fades at 1 per second.
            if (this._firingTimeRemaining > 0d || this._beamFireStartupTimeRemaining > 0d)
            {
                this._startupAlpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) / ((float)this._maxBeamFireStartupTimeRemaining / 1000f);

                if (this._startupAlpha > 1f)
                {
                    this._startupAlpha = 1f;
                }
            }
            else
            {
                this._startupAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d);

                if (this._startupAlpha < 0f)
                {
                    this._startupAlpha = 0f;
                }
            }

            // The start positions are recomputed every frame from the texture sizes and screen
            // constants. With fixed start scales, they equal the values set in Start.
            this._hephStartPosition = new Vector2(-((float)this._hephTexture.Width * this._hephStartScale) / 2f + (SpaceGame.SCREEN_WIDTH / 3), -((float)this._hephTexture.Height * this._hephStartScale) / 2f);
            this._hephStartPosition.Y -= SpaceGame.SCREEN_HEIGHT / 3;

            this._alienShipStartPosition = new Vector2((SpaceGame.SCREEN_WIDTH + ((float)this._alienShipTexture.Width * this._alienShipStartScale) / 2f) - (SpaceGame.SCREEN_WIDTH / 3), -((float)this._alienShipTexture.Height * this._alienShipStartScale) / 2f - 250f);
            this._alienShipStartPosition.Y -= SpaceGame.SCREEN_HEIGHT / 3;

            // animationDuration is in seconds, so travel moves 1/10 per second and the outward
            // trip takes 10 s. endScaleBound is the smallest pod scale.
            float animationDuration = 10f;
            float endScaleBound = 0.025f;
            float elapsedTransitionPodScaleDeltaValue = ((float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) / animationDuration);

            this._podScale -= elapsedTransitionPodScaleDeltaValue;

            if (this._podScale <= endScaleBound)
            {
                this._podScale = endScaleBound;
            }

            if (this._increasing)
            {
                float prevTravelValue = this._travelPercent;

                this._travelPercent += ((float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) / animationDuration);
                this._scalePercent = CS_PodLeaveAsteroid.CubicEaseInOut(this._travelPercent);
                // This reduces to 1 − s × 0.975: s=0 gives 1, s=0.5 gives 0.5125, and s=1 gives
                // 0.025.
                this._podScale = 1f - (endScaleBound) - (this._scalePercent * (1f - (endScaleBound))) + endScaleBound;

                // Fires only on the frame when travel crosses 0.9, about 9 s in, and starts the
                // 2000 ms charge.
                if (this._travelPercent >= 0.9f && prevTravelValue < 0.9f)
                {
                    this._chargeTimeRemaining = this._maxChargeTimeRemaining;
                }

                // Travel holds at 1 until the post-explosion wait ends.
                if (this._travelPercent >= 1f)
                {
                    this._travelPercent = 1f;
                }
            }
            else
            {
                // On the return, travel falls at the same 1/10 per second. Crossing 0.05, after
                // about 9.5 s, arms a 1 ms delay that starts the fade.
                if (this._travelPercent > 0f)
                {
                    float prevTravelValue = this._travelPercent;

                    this._travelPercent -= ((float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) / animationDuration);

                    if (prevTravelValue > 0.05f && this._travelPercent <= 0.05f)
                    {
                        this._delayBeforeFadeTime = 1f;
                    }

                    if (this._travelPercent <= 0f)
                    {
                        this._travelPercent = 0f;
                    }
                }

                // The pod scale climbs back towards 1 through the same formula as on the outward
                // trip.
                this._scalePercent = CS_PodLeaveAsteroid.CubicEaseInOut(this._travelPercent);
                this._podScale = 1f - (endScaleBound) - (this._scalePercent * (1f - (endScaleBound))) + endScaleBound;
            }

            // The escape pod's extra distance goes from 0 at scale 1 up to 1950 at scale 0.025.
            this._escapePod._additionalOverrideDistance = (1f - this._podScale) * 2000f;

            // Charge expiry starts the startup and startup expiry starts firing, and the next
            // block then deducts this frame's time from the new timer. Reordering these blocks
            // changes the phase timing.
            if (this._chargeTimeRemaining > 0d)
            {
                this._chargeTimeRemaining -= gameTime.ElapsedGameTime.TotalMilliseconds;

                if (this._chargeTimeRemaining <= 0d)
                {
                    this._chargeTimeRemaining = 0f;
                    this._beamFireStartupTimeRemaining = this._maxBeamFireStartupTimeRemaining;
                }
            }

            if (this._beamFireStartupTimeRemaining > 0d)
            {
                this._beamFireStartupTimeRemaining -= gameTime.ElapsedGameTime.TotalMilliseconds;

                if (this._beamFireStartupTimeRemaining <= 0d)
                {
                    this._beamFireStartupTimeRemaining = 0f;
                    this._firingTimeRemaining = this._maxFiringTimeRemaining;
                }
            }

            if (this._firingTimeRemaining > 0d)
            {
                this._firingTimeRemaining -= gameTime.ElapsedGameTime.TotalMilliseconds;

                if (this._firingTimeRemaining <= 0d)
                {
                    this._firingTimeRemaining = 0f;
                }
            }

            // The HUD snapshot fades out over the first 2 s.
            this._HUDAlpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) / 2f;

            if (this._HUDAlpha < 0f)
            {
                this._HUDAlpha = 0f;
            }

            // Setting positions to approach determined by scalePercent
            Vector2 hephEndPosition = new Vector2(SpaceGame.SCREEN_HALF_WIDTH - ((float)this._hephTexture.Width * this._hephEndScale) / 2f - 64f, SpaceGame.SCREEN_HALF_HEIGHT / 2 + 250);
            // The end positions sit either side of screen centre, 64 pixels beyond half the scaled
            // end width, with the heph 250 pixels lower. The eased _scalePercent blends both
            // objects linearly from start to end.
            Vector2 hephInterpolatedPosition = Vector2.Lerp(this._hephStartPosition, hephEndPosition, this._scalePercent);

            Vector2 alienShipEndPosition = new Vector2(SpaceGame.SCREEN_HALF_WIDTH + ((float)this._alienShipTexture.Width * this._alienShipEndScale) / 2f + 64f, SpaceGame.SCREEN_HALF_HEIGHT / 2);
            Vector2 alienShipInterpolatedPosition = Vector2.Lerp(this._alienShipStartPosition, alienShipEndPosition, this._scalePercent);

            // The X of this Vector2 lerp is a plain scalar lerp from 4 to 0.5. The alien ship
            // reuses this value, so its own scale fields affect only its start and end positions.
            float scaleInterpolatedValue = Vector2.Lerp(new Vector2(this._hephStartScale, 0), new Vector2(this._hephEndScale, 0), this._scalePercent).X;

            this._hephCenterPosition = hephInterpolatedPosition;
            this._alienShipCenterPosition = alienShipInterpolatedPosition;

            this._hephScale = scaleInterpolatedValue;
            this._alienShipScale = scaleInterpolatedValue;

            // The planet shrinks from scale 3 to 1 while its top edge rises from the bottom edge
            // to the end Y.
            this._planetScale = Vector2.Lerp(new Vector2(this._planetStartScale, 0), new Vector2(this._planetEndScale, 0), this._scalePercent).X;
            this._planetPosition = Vector2.Lerp(this._planetStartPosition, this._planetEndPosition, this._scalePercent);
        }

        /// <summary>
        /// Once the world has been generated, nothing from the base cutscene is drawn.
        /// </summary>
        public override void DrawEntities(SpriteBatch spriteBatch)
        {
            if (this._generatedWorld)
            {
                return;
            }

            base.DrawEntities(spriteBatch);
        }

        /// <summary>
        /// Both render targets are filled first, so the target switches happen outside the open
        /// batches below. Then, with alpha blending, it draws the background, the heph or its
        /// pieces, the alien ship, the pod strip, the HUD, the planet and the fire overlay; next
        /// the charge, startup, pulse and beam overlays additively; and last the black fade.
        /// </summary>
        public override void DrawScreenOver(SpriteBatch spriteBatch)
        {
            if (this._generatedWorld)
            {
                return;
            }

            Color drawingColor = Color.White;

            // The scene tint moves from white up to halfway to black as _hdrFactor goes from 0 to
            // 1; for example, 0.5 gives a 25% blend.
            if (this._hdrFactor > 0f)
            {
                drawingColor = Color.Lerp(Color.White, Color.Black, this._hdrFactor / 2);
            }

            this.DrawPodTexture(spriteBatch);
            this.DrawHUDTexture(spriteBatch);

            // The background is drawn only when the map's parallax map is a PM_Asteroid, and it
            // uses the same tint.
            if (_map.ParallaxMap as PM_Asteroid != null)
            {
                (_map.ParallaxMap as PM_Asteroid).DEBUG_DrawBackground(spriteBatch, _map.WorldRotationDeg, drawingColor);
            }

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, depthStencilState: null, rasterizerState: null, effect: null, transformMatrix: null);

            // The whole heph is drawn until the explosion. After that, its four pieces are drawn
            // at their offsets and rotations, using the shared heph scale.
            if (!this._hephDestroyed)
            {
                spriteBatch.Draw(this._hephTexture, this._hephCenterPosition, new Rectangle?(this._hephTexture.Bounds), drawingColor, 0f, new Vector2((float)(this._hephTexture.Width / 2), (float)(this._hephTexture.Height / 2)), this._hephScale, SpriteEffects.None, 0f);
            }
            else
            {
                int pieceCount = this._hephPiecePositionOffsets.Count;

                for (int i = 0; i < pieceCount; i++)
                {
                    Texture2D texture = this._hephPieceTextures[i];
                    Vector2 offsetToPosition = this._hephCenterPosition + this._hephPiecePositionOffsets[i];
                    float drawingRotation = this._hephPieceRotations[i];

                    spriteBatch.Draw(texture, offsetToPosition, new Rectangle?(texture.Bounds), drawingColor, drawingRotation, new Vector2((float)(texture.Width / 2), (float)(texture.Height / 2)), this._hephScale, SpriteEffects.None, 0f);
                }
            }

            // The alien ship is always drawn untinted, so it stays bright while the rest of the
            // scene darkens.
            spriteBatch.Draw(this._alienShipTexture, this._alienShipCenterPosition, new Rectangle?(this._alienShipTexture.Bounds), Color.White, 0f, new Vector2((float)(this._alienShipTexture.Width / 2), (float)(this._alienShipTexture.Height / 2)), this._alienShipScale, SpriteEffects.None, 0f);

            // The pod strip moves down as it shrinks, with c2 = H/2 − H/3 + 64 using integer
            // divisions. With H=1080, c2 is 244, so at scale 0.025 the centre sits at 540 + 244 ×
            // 0.975 ≈ 778.
            float c = SpaceGame.SCREEN_HEIGHT / 3;
            float c2 = (SpaceGame.SCREEN_HALF_HEIGHT - c + 64);
            spriteBatch.Draw(this._podAndEffectsFrame, new Vector2(SpaceGame.SCREEN_HALF_WIDTH, (SpaceGame.SCREEN_HALF_HEIGHT) + c2 * (1f - this._podScale)), new Rectangle?(this._podAndEffectsFrame.Bounds), drawingColor, 0f, new Vector2((float)(this._podAndEffectsFrame.Width / 2), this._podAndEffectsFrame.Height / 2), this._podScale, SpriteEffects.None, 0f);

            // The HUD snapshot covers the screen from the top-left, faded by _HUDAlpha.
            spriteBatch.Draw(this._hudFrame, Vector2.Zero, new Rectangle?(this._hudFrame.Bounds), Color.White * this._HUDAlpha);

            // Because the origin is top-centre, _planetPosition marks the planet's top edge.
            spriteBatch.Draw(this._planetTexture, this._planetPosition, new Rectangle?(this._planetTexture.Bounds), drawingColor, 0f, new Vector2((float)(this._planetTexture.Bounds.Width / 2), 0f), this._planetScale, SpriteEffects.None, 0f);

            // The fire overlay sits on the ship, with opacity equal to _hdrFactor.
            if (this._hdrFactor > 0f)
            {
                spriteBatch.Draw(this._shipBeamFireOverlayTexture, this._alienShipCenterPosition, new Rectangle?(this._shipBeamFireOverlayTexture.Bounds), Color.White * this._hdrFactor, 0f, new Vector2((float)(this._shipBeamFireOverlayTexture.Width / 2), (float)(this._shipBeamFireOverlayTexture.Height / 2)), this._alienShipScale, SpriteEffects.None, 0f);
            }

            spriteBatch.End();

            // Additive blending makes these overlays brighten whatever is beneath them.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, null);

            if (this._chargeAlpha > 0f)
            {
                spriteBatch.Draw(this._chargeOverlayTexture, this._alienShipCenterPosition, new Rectangle?(this._chargeOverlayTexture.Bounds), Color.White * this._chargeAlpha, 0f, new Vector2((float)(this._chargeOverlayTexture.Width / 2), (float)(this._chargeOverlayTexture.Height / 2)), this._alienShipScale, SpriteEffects.None, 0f);
            }

            if (this._startupAlpha > 0f)
            {
                spriteBatch.Draw(this._shipBeamFireStartupOverlayTexture, this._alienShipCenterPosition, new Rectangle?(this._shipBeamFireStartupOverlayTexture.Bounds), Color.White * this._startupAlpha, 0f, new Vector2((float)(this._shipBeamFireStartupOverlayTexture.Width / 2), (float)(this._shipBeamFireStartupOverlayTexture.Height / 2)), this._alienShipScale, SpriteEffects.None, 0f);
            }

            // The pulse overlay is drawn every frame with a colour factor of _graphicsValue × 0.5,
            // which ranges from 0.5 to −0.5.
            spriteBatch.Draw(this._beamOverlayTexture, this._alienShipCenterPosition, new Rectangle?(this._beamOverlayTexture.Bounds), Color.White * this._graphicsValue * 0.5f, 0f, new Vector2((float)(this._beamOverlayTexture.Width / 2), (float)(this._beamOverlayTexture.Height / 2)), this._alienShipScale, SpriteEffects.None, 0f);

            if (this._beamAlpha > 0f)
            {
                // The beam mouth is the point (288, 117) of the alien ship texture, scaled with
                // the ship. The beam itself is drawn unscaled, with its top-left placed so its
                // right end sits 45 pixels right of the mouth and its top 53 pixels above it.
                Vector2 beamMouthPosition = new Vector2(this._alienShipCenterPosition.X - ((float)(this._alienShipTexture.Width / 2) * this._alienShipScale) + (288f * this._alienShipScale), this._alienShipCenterPosition.Y - ((float)(this._alienShipTexture.Height / 2) * this._alienShipScale) + (117f * this._alienShipScale));
                Vector2 beamCenterPosition = new Vector2(beamMouthPosition.X - (float)this._beamTexture.Width + 45f, beamMouthPosition.Y - 53f);

                spriteBatch.Draw(this._beamTexture, beamCenterPosition, new Rectangle?(this._beamTexture.Bounds), Color.White * this._beamAlpha);
            }

            spriteBatch.End();

            // The fade is the white square stretched to screen size and tinted black by
            // _fadeAlpha.
            if (this._fadeAlpha > 0f)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);

                spriteBatch.Draw(Graphics._whiteSquare, Vector2.Zero, new Rectangle?(Graphics._whiteSquare.Bounds), Color.Black * this._fadeAlpha, 0f, Vector2.Zero, new Vector2(SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT), SpriteEffects.None, 0f);

                spriteBatch.End();
            }
        }

        /// <summary>
        /// Copies the central 512-pixel strip of the game's composite render target into
        /// _podAndEffectsFrame, then restores the back buffer. If the state is not a GameState, the
        /// frame is left transparent.
        /// </summary>
        public void DrawPodTexture(SpriteBatch spriteBatch)
        {
            SpaceGame.GetGraphicsDevice().SetRenderTarget(this._podAndEffectsFrame);
            SpaceGame.GetGraphicsDevice().Clear(Color.Transparent);

            GameState gameState = (SpaceGame.GetState() as GameState);

            if (gameState != null)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);

                Rectangle sourceRectangle = new Rectangle(SpaceGame.SCREEN_HALF_WIDTH - 256, 0, 512, SpaceGame.SCREEN_HEIGHT);

                spriteBatch.Draw(gameState._compositeRenderTarget, Vector2.Zero, new Rectangle?(sourceRectangle), Color.White);

                spriteBatch.End();
            }

            SpaceGame.GetGraphicsDevice().SetRenderTarget(null);
        }

        /// <summary>
        /// Renders NewHUD and the regular HUD into _hudFrame so they can be faded as a single
        /// image, then restores the back buffer. Nothing is drawn unless the current state is a
        /// GameState.
        /// </summary>
        public void DrawHUDTexture(SpriteBatch spriteBatch)
        {
            SpaceGame.GetGraphicsDevice().SetRenderTarget(this._hudFrame);
            SpaceGame.GetGraphicsDevice().Clear(Color.Transparent);

            if (SpaceGame.GetState() as GameState != null)
            {
                NewHUD.Draw(spriteBatch);

                // Regular Hud display
                SpaceGame._hud.Draw(spriteBatch);
            }

            SpaceGame.GetGraphicsDevice().SetRenderTarget(null);
        }
    }
}
