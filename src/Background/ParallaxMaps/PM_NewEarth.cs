/*
 * Renders and animates the sky and distant scenery for an earth-like map: a light-dependent
 * gradient, rotating star layers, a sun, moon and planet, drifting clouds, hills and mountains
 * with scattered debris, and asteroid-like flair rising from the bottom of the screen. Generate
 * builds clouds, the three celestial objects and the terrain layers. It must run after
 * LoadContent, because hill generation reads the loaded hill and mountain textures. Update
 * advances all of them each frame from the camera or player height and returns early once the
 * camera is deep enough underground. Draw then composes them into the current render target, or
 * paints plain black while parallax is off. The celestial rotations are packed into a
 * '#'-separated string so they survive regeneration and can be sent to peers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Background.ParallaxNew;
using SignsOfLife.Cutscenes;
using SignsOfLife.Entities;
using SignsOfLife.Generators.Terrain;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.States;
using SignsOfLife.States.StartMenuStuff;
using SignsOfLife.Utils;

namespace SignsOfLife.Background.ParallaxMaps {
    /// <summary>
    /// Parallax map for the earth-like world; the shared fields (_celestialObjects,
    /// _parallaxTerrain, _offset, _rotationOrigin, _fullStarBounds) live in the ParallaxMap base.
    /// </summary>
    class PM_NewEarth : ParallaxMap {

        private static String _cloudTexturePath = "SpriteSheets/ParallaxCloudSpriteSheet";
        private static String _cloudTextureMapPath = "SpriteSheets/ParallaxCloudSpriteSheetMap";
        private static string _parallaxBackgroundDebris = "SpriteSheets/Biomes/ParallaxBackground/earthlikeParallaxBackgroundDebris";
        private static String _parallaxBackgroundDebrisMapPath = "SpriteSheets/Biomes/ParallaxBackground/earthlikeParallaxBackgroundDebrisMap";
        private static String _hudSpriteSheetPath = "SpriteSheets/hudSpriteSheet";
        private static String _hudSpriteSheetMapPath = "SpriteSheets/hudSpriteSheetMap";

        private Texture2D _cloudTexture;
        /// <summary>
        /// Cloud sprite rectangles, filled once on the first GenerateClouds call and reused on
        /// later regenerations.
        /// </summary>
        private List<Rectangle> cloudBounds = new List<Rectangle>();

        private Texture2D _planetBackground;

        private Texture2D _starTexture;
        private Texture2D _fullStarTexture;
        private Texture2D _fullDayStarTexture;

        private Texture2D _parallaxBackgroundDebrisTexture;
        /// <summary>
        /// Texture pools that hills and mountains pick from at random during GenerateHills; they
        /// stay empty until LoadContent runs.
        /// </summary>
        private List<Texture2D> _parallaxBackgroundHillTextures = new List<Texture2D>();
        private List<Texture2D> _parallaxBackgroundMountainTextures = new List<Texture2D>();

        private Texture2D _hudTexture;
        /// <summary>
        /// Source rectangles in the HUD sheet that AddMovingBackgroundFlair picks from at random.
        /// </summary>
        private List<Rectangle> _backgroundObjectSprites = new List<Rectangle>();
        private List<MovingBackgroundFlair> _movingBackgroundFlairs = new List<MovingBackgroundFlair>();

        /// <summary>
        /// Countdown in milliseconds to the next flair spawn; when it reaches zero or below it is
        /// reset to _maxNewBOTime, so one flair spawns about every 200 ms while spawning is active.
        /// </summary>
        private float _newBOTimeRemaining;
        private float _maxNewBOTime = 200;

        /// <summary>
        /// Milliseconds since celestial rotations were last sent to peers; the send happens every
        /// _maxTimeToUpdatePeersWithData (5000 ms).
        /// </summary>
        private int _timeToUpdatePeersWithData;
        private int _maxTimeToUpdatePeersWithData = 5000;

        /// <summary>
        /// Tile-row correction from DetermineOffsetTileY, refreshed every Update and read by the
        /// height and darkness calculations.
        /// </summary>
        private int tileOffset;

        /// <summary>
        /// Makes the cutscene warm-up in Update run only on the first call.
        /// </summary>
        private bool firstUpdate = true;

        public List<Cloud> _clouds = new List<Cloud>();
        private float _backgroundFlairYBuffer = 300;

        /// <summary>
        /// Set in Update from camera depth; Draw reads it to pick between the full sky and a plain
        /// black fill.
        /// </summary>
        private bool _doParallax = true;

        public PM_NewEarth(Map map) : base (map) {
            
        }

        /// <summary>
        /// Returns a tile-row offset of 512 (32 * 16) for maps exactly 16 chunks tall and 0 for any
        /// other height.
        /// </summary>
        private int DetermineOffsetTileY() {
            if(this._map.NumChunksHeight == 16) {
                return 32 * 16;
            }

            return 0;
        }

        /// <summary>
        /// Loads every texture and sprite rectangle used by generation and drawing. The hill and
        /// mountain lists are appended to without clearing, so each extra call adds more entries to
        /// those pools.
        /// </summary>
        protected override void LoadContent() {
            base.LoadContent();

            this._cloudTexture = ContentHandler.GetTexture(_cloudTexturePath);

            this._planetBackground = ContentHandler.GetTexture("gradient");

            this._starTexture = ContentHandler.GetTexture("Sprites/star");

            _fullStarTexture = ContentHandler.GetTexture("Sprites/Background/stars_new_cropped");
            _fullDayStarTexture = ContentHandler.GetTexture("Sprites/Background/day_stars_new_cropped");

            _hudTexture = ContentHandler.GetTexture(_hudSpriteSheetPath);

            _parallaxBackgroundDebrisTexture = ContentHandler.GetTexture(_parallaxBackgroundDebris);

            _parallaxBackgroundHillTextures.Add(ContentHandler.GetTexture("Sprites/BGTest/hill"));
            _parallaxBackgroundHillTextures.Add(ContentHandler.GetTexture("Sprites/BGTest/hill_1"));

            _parallaxBackgroundMountainTextures.Add(ContentHandler.GetTexture("Sprites/BGTest/mountain"));

            // Cleared first so that loading again does not duplicate the asteroid choices.
            this._backgroundObjectSprites.Clear();
            this._backgroundObjectSprites.Add(ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath, "asteroid_0"));
            this._backgroundObjectSprites.Add(ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath, "asteroid_1"));
            this._backgroundObjectSprites.Add(ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath, "asteroid_2"));
            this._backgroundObjectSprites.Add(ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath, "asteroid_3"));
            this._backgroundObjectSprites.Add(ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath, "asteroid_4"));
            this._backgroundObjectSprites.Add(ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath, "asteroidGrey_0"));
            this._backgroundObjectSprites.Add(ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath, "asteroidPale_0"));

            GameTime targetElapsedTime = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(160));
        }

        /// <summary>
        /// Spawns one flair at a random x on the bottom edge of the screen, aimed roughly straight
        /// up. The aim is taken toward a point directly above, 600 px past the top edge, then
        /// tilted by up to ±π/10 (18°).
        /// </summary>
        private void AddMovingBackgroundFlair() {

            Rectangle randBGRect = this._backgroundObjectSprites[MathUtils.random.Next(this._backgroundObjectSprites.Count)];

            float startX = (float)MathUtils.random.NextDouble() * SpaceGame.SCREEN_WIDTH;
            Vector2 startPos = new Vector2(startX, SpaceGame.SCREEN_HEIGHT);
            // The end point shares startPos.X, so the unmodified angle always points straight up.
            Vector2 endPos = new Vector2(startPos.X, (startPos.Y - SpaceGame.SCREEN_HEIGHT) - 600);

            float aimRad = GeomUtils.getAimAngleRad(startPos.X, startPos.Y, endPos.X, endPos.Y);
            float modifier = (float)MathUtils.random.NextDouble() * (float)Math.PI / 10;

            if(MathUtils.random.NextDouble() < 0.5) {
                modifier *= -1;
            }

            Vector2 dirVec = GeomUtils.angleRadToVector(aimRad + modifier);

            // Speed falls in 200–350 and is multiplied by the direction vector to form the
            // velocity passed to the flair.
            float absoluteSpeed = (float)(MathUtils.random.NextDouble() * 150) + 200;

            float startRotRad = (float)(MathUtils.random.NextDouble() * Math.PI * 2);

            float rotModifier = (float)(MathUtils.random.NextDouble() * Math.PI / 8);
            // Base size is 0.15–0.45. The initial angle is 0–2π and the spin modifier is 0–π/8.
            float size = (float)(MathUtils.random.NextDouble() * 0.3 + 0.15);

            //worlds colloiding!
            if(MathUtils.random.NextDouble() < 0.1f) {
                // One spawn in ten is scaled by a shared factor of 1–4 for both size and speed,
                // e.g. size 0.3 and speed 300 with factor 2 become 0.6 and 600.
                float asteroidMod = (float)(MathUtils.random.NextDouble() * 3 + 1);
                size *= asteroidMod;
                absoluteSpeed *= asteroidMod;
            }

            MovingBackgroundFlair newMBF = new MovingBackgroundFlair(this._hudTexture, randBGRect, startPos, (dirVec * absoluteSpeed), startRotRad, rotModifier, size);
            this._movingBackgroundFlairs.Add(newMBF);
        }

        /// <summary>
        /// Target cloud count grows linearly with the map's cloud density, e.g. density 0.5 gives
        /// (int)65; the cast truncates, so small densities can give 0.
        /// </summary>
        private int DetermineIdealCloudNum() {
            return (int)(130 * _map.CloudDensity);
        }

        /// <summary>
        /// Per-frame update. It steps the flair, then decides whether the parallax layers are
        /// visible, then moves clouds, celestial objects and terrain from the viewer's height. It
        /// also tops up clouds and, when not connected to a remote server, broadcasts celestial
        /// rotations.
        /// </summary>
        public override void Update(GameTime gameTime, Entity targetEntity) {
            base.Update(gameTime, targetEntity);

            // Recomputed every frame so it follows the map's current chunk height.
            this.tileOffset = DetermineOffsetTileY();

            GameState state = SpaceGame.GetState() as GameState;

            if(firstUpdate) {
                this.firstUpdate = false;

                Cutscene curCutscene = state.GetCurCutscene();

                //If starting with cutscene do a shitload of updates to get some momentum going
                if(curCutscene != null && curCutscene is CS_PodSmashIntro) {
                    // Runs 500 extra flair steps, each reusing this frame's elapsed time, so the
                    // sky is already populated when the intro starts. At about 16.7 ms per frame
                    // that simulates roughly 8 s and about 41 spawns at one per 200 ms.
                    for(int i = 0; i < 500; i++) {

                        // Iterates backwards so removing a dead flair does not shift the indices
                        // still to be visited.
                        for(int q = this._movingBackgroundFlairs.Count - 1; q >= 0; q--) {
                            MovingBackgroundFlair cMBF = this._movingBackgroundFlairs[q];
                            cMBF.Update(gameTime);

                            if(cMBF._isDead) {
                                this._movingBackgroundFlairs.Remove(cMBF);
                            }
                        }

                        _newBOTimeRemaining -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if(this._newBOTimeRemaining <= 0) {
                            this._newBOTimeRemaining = _maxNewBOTime;

                            AddMovingBackgroundFlair();
                        }
                    }
                }
            }
            //End of first update

            for(int i = this._movingBackgroundFlairs.Count - 1; i >= 0; i--) {
                // Normal per-frame flair step; dead flair is removed in the same backward pass.
                MovingBackgroundFlair cMBF = this._movingBackgroundFlairs[i];
                cMBF.Update(gameTime);

                if(cMBF._isDead) {
                    this._movingBackgroundFlairs.Remove(cMBF);
                }
            }

            //Only spawn some new flair bgos if they shouldn't be affecting anything
            if(state != null) {
                CS_PodSmashIntro psCcutscene = state.GetCurCutscene() as CS_PodSmashIntro;

                // Flair only counts down and spawns while the pod-smash intro cutscene is active
                // and its escape pod exists and is not falling; in every other state existing
                // flair keeps moving but no new flair appears.
                if(psCcutscene != null && psCcutscene._escapePod != null) {

                    if(!psCcutscene._escapePod.Falling) {
                        _newBOTimeRemaining -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if(this._newBOTimeRemaining <= 0) {
                            this._newBOTimeRemaining = _maxNewBOTime;

                            AddMovingBackgroundFlair();
                        }
                    }
                }
            }

            this._doParallax = true;
            // Camera Y is converted to a tile row; more than 40 rows below
            // TG_NewEarth.SOLID_GROUND_LEVEL turns parallax off.
            if(((int)(SpaceGame.GetCamera().Pos.Y / Map.TILE_WIDTH) > TG_NewEarth.SOLID_GROUND_LEVEL + 40)) {
                // Returning here also skips the cloud, celestial, terrain and peer-sync updates
                // for this frame, so they pause until the camera rises again.
                this._doParallax = false;

                //No need to continue if not deoing parallax because not shown =/
                return;
            }
            //End of map depth check

            //Start of parallax update

            Vector2 playerPos = targetEntity.Pos;
            PlayerEntity pe = targetEntity as PlayerEntity;

            if(pe != null) {
                // For a player, the camera center is used instead of the entity position so the
                // layers follow what is on screen.
                playerPos = pe.GetCameraCenter();
            }

            float hillValue = 1f;

            // Pixel shift between the terrain generator's tile offset and this map's offset, at 32
            // px per tile.
            float worldCorrectionY = (32 * (TG_NewEarth.TileOffset - tileOffset));

            float cameraPercent;
            // Maps viewer height to a 0–1 fraction: 1 when playerPos.Y equals worldCorrectionY, 0
            // at the ground row (_groundLevelTileY minus tileOffset, in pixels). It leaves that
            // range when the viewer is above the top reference or below ground.
            cameraPercent = 1.0f - (playerPos.Y - worldCorrectionY) / (((_map._groundLevelTileY - tileOffset) * Map.TILE_WIDTH) - worldCorrectionY);

            // Half the screen height scaled by that fraction plus the map offset, e.g. screen
            // height 1080 and cameraPercent 0.5 give 270 + _offset.Y. Clouds and terrain use this
            // as their vertical anchor.
            float cloudYValue = cameraPercent * SpaceGame.SCREEN_HEIGHT / 2 + this._offset.Y;

            int cloudNum = DetermineIdealCloudNum();
            int numClouds = this._clouds.Count;

            bool shouldForceGenerateCloud = false;
            // True when more clouds exist than the density target, e.g. after density drops; the
            // flag is handed to each cloud's update.
            if(cloudNum < numClouds) {
                shouldForceGenerateCloud = true;
            }

            // Backwards loop so RemoveAt on a dead cloud keeps the remaining indices valid.
            for(int i = numClouds - 1; i >= 0; i--) {
                Cloud cloud = this._clouds[i];
                cloud.Update(gameTime, this._map, targetEntity, cloudYValue, shouldForceGenerateCloud);

                if(cloud.IsDead) {
                    this._clouds.RemoveAt(i);
                }
            }

            foreach(CelestialObject cO in this._celestialObjects) {
                cO.Update(gameTime, this._rotationOrigin, _map);
            }

            foreach(ParallaxBackgroundObject pBGO in this._parallaxTerrain) {
                pBGO.Update(gameTime, this._map, cloudYValue, tileOffset, hillValue);
            }

            // At most one replacement cloud per frame, spawned off the right edge rather than at a
            // random x, so the count climbs back gradually.
            if(this.DetermineIdealCloudNum() > this._clouds.Count) {
                GenerateAndAddCloud(false);
            }
            
            //Network stuff
            if(!NetworkUtils.IsConnectedToRemoteServer) {
                // Adds only the millisecond component of the elapsed TimeSpan, which matches the
                // whole frame time for frames shorter than one second.
                _timeToUpdatePeersWithData += gameTime.ElapsedGameTime.Milliseconds;
                if(_timeToUpdatePeersWithData >= _maxTimeToUpdatePeersWithData) {
                    _timeToUpdatePeersWithData = 0;
                    SteamNetworkServer.SendCelestialObjectDataToPeers();
                }
            }
        }

        #region PARALLAX

        /// <summary>
        /// Regenerating for a new resolution rebuilds the celestial objects at their default
        /// rotations. The current rotations are therefore written into the map's CSV first and read
        /// back afterwards, so the sky keeps its position.
        /// </summary>
        public override void ChangeResolution(int width, int height) {
            base.ChangeResolution(width, height);

            //Set the map CSV to be relatively correct so that when the celestial classes generate they themselves can easily deSerialize the CSV
            _map.CelestialObjectsRotCSV = _map.ParallaxMap.SerializeCelestialObjects();
            this.Generate();

            try {
                // A malformed or short CSV makes parsing throw; the error is logged and the
                // objects keep their freshly generated rotations.
                DeSerializeCelestialObjects(_map.CelestialObjectsRotCSV);
            } catch(Exception e) {
                Logger.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Rebuilds every generated layer for the current screen size: clouds, star bounds,
        /// rotation origin, celestial objects, then hills and mountains.
        /// </summary>
        public override void Generate() {
            _clouds.Clear();

            GenerateClouds();

            //Sort the list
            var sortedClouds = from element in _clouds
                orderby element.Distance
                select element;

            // Sorted ascending by Distance and then reversed, so the farthest clouds come first in
            // the list and Draw paints them before the nearer ones. Clouds added later in Update
            // are appended at the end.
            _clouds = sortedClouds.ToList();
            _clouds.Reverse();

            int diameter;

            if(SpaceGame.SCREEN_WIDTH > SpaceGame.SCREEN_HEIGHT)
                diameter = SpaceGame.SCREEN_WIDTH;
            else
                diameter = SpaceGame.SCREEN_HEIGHT;

            // The star quad is a square twice the larger screen side, e.g. 1920x1080 gives
            // 3840x3840, so it keeps covering the screen while rotating about the bottom-center
            // origin.
            diameter *= 2;
            int yMinusButAdd = diameter;

            this._fullStarBounds = new Rectangle(0, 0, diameter, yMinusButAdd);

            // Bottom-center of the screen; celestial objects and the star layers rotate around
            // this point.
            this._rotationOrigin = new Vector2(SpaceGame.SCREEN_WIDTH * 0.5f, SpaceGame.SCREEN_HEIGHT);

            //This needs to be here after the _rotationOrigin is determined!
            _celestialObjects.Clear();

            //sun:
            CelestialObject sunCO = new CelestialObject(
                ContentHandler.GetTexture("SpriteSheets/CelestialObjects"),
                ContentHandler.GetCompiledRectangle("SpriteSheets/CelestialObjectsMap", "sun"),
                ContentHandler.GetCompiledRectangle("SpriteSheets/CelestialObjectsMap", "sun"),
                new Vector2(_rotationOrigin.X - (SpaceGame.SCREEN_WIDTH / 2), _rotationOrigin.Y - (SpaceGame.SCREEN_HEIGHT / 2 * 0.75f)),
                new Color(1, 0.89f, 0.72f)
                );


            // The sun is the only one of the three flagged as a light source and has full light
            // value. The moon and planet get 0.2.
            sunCO.LightValue = 1;
            sunCO.Scale = SpaceGame.SCREEN_WIDTH / 1680f * 0.5f;
            // The three objects rotate at different rates: sun about 0.15, moon about 0.042 and
            // planet about 0.083 degrees per second.
            sunCO.RotationDegPerSecond = 0.14999999f;
            sunCO.RotationDeg = 385;
            sunCO.IsLightSource = true;

            // List order matters: index 0 is the sun, 1 the moon and 2 the planet, and
            // serialization depends on it.
            _celestialObjects.Add(sunCO);

            //moon:
            CelestialObject moonCO = new CelestialObject(
                ContentHandler.GetTexture("SpriteSheets/CelestialObjects"),
                ContentHandler.GetCompiledRectangle("SpriteSheets/CelestialObjectsMap", "moon"),
                ContentHandler.GetCompiledRectangle("SpriteSheets/CelestialObjectsMap", "moon_glow"),
                new Vector2(_rotationOrigin.X - (SpaceGame.SCREEN_WIDTH / 2), _rotationOrigin.Y - (SpaceGame.SCREEN_HEIGHT / 2 * 0.75f)),
                Color.White
                );

            moonCO.RotationDegPerSecond = 0.041666668f;
            moonCO.LightValue = 0.2f;
            moonCO.Scale = SpaceGame.SCREEN_WIDTH / 1680f * 0.5f;
            moonCO.RotationDeg = 50;


            _celestialObjects.Add(moonCO);

            //planet:
            CelestialObject otherPlanetCO = new CelestialObject(
                ContentHandler.GetTexture("SpriteSheets/CelestialObjects"),
                ContentHandler.GetCompiledRectangle("SpriteSheets/CelestialObjectsMap", "planet_2"),
                new Vector2(_rotationOrigin.X - (SpaceGame.SCREEN_WIDTH / 2), _rotationOrigin.Y - (SpaceGame.SCREEN_HEIGHT / 2 * 0.75f)),
                Color.White
                );

            otherPlanetCO.LightValue = 0.2f;
            otherPlanetCO.Scale = SpaceGame.SCREEN_WIDTH / 1680f * 0.5f;
            otherPlanetCO.RotationDegPerSecond = 0.083333336f;
            otherPlanetCO.RotationDeg = 250;

            _celestialObjects.Add(otherPlanetCO);

            GenerateHills();
        }

        /// <summary>
        /// Writes the three rotations as invariant-culture floats joined by '#'. Right after
        /// Generate this gives "385#50#250". It needs at least three celestial objects in the order
        /// they were added.
        /// </summary>
        public override string SerializeCelestialObjects() {
            return this._celestialObjects[0].RotationDeg.ToString(CultureInfo.InvariantCulture) + "#"
            + this._celestialObjects[1].RotationDeg.ToString(CultureInfo.InvariantCulture) + "#"
            + this._celestialObjects[2].RotationDeg.ToString(CultureInfo.InvariantCulture);
        }

        public override void DeSerializeCelestialObjects(string celCSV) {
            // An empty string leaves the current rotations as they are. Otherwise at least three
            // '#'-separated parts are needed or the indexing throws.
            if(celCSV != "") {
                string[] allSperated = celCSV.Split('#');

                // Invariant parsing matches the invariant formatting in SerializeCelestialObjects,
                // so the decimal point survives cultures that use a comma.
                float sunRot = float.Parse(allSperated[0], NumberFormatInfo.InvariantInfo);
                float moonRot = float.Parse(allSperated[1], NumberFormatInfo.InvariantInfo);
                float otherPlanetRot = float.Parse(allSperated[2], NumberFormatInfo.InvariantInfo);

                this._celestialObjects[0].RotationDeg = sunRot;
                this._celestialObjects[1].RotationDeg = moonRot;
                this._celestialObjects[2].RotationDeg = otherPlanetRot;
            }
        }

        /// <summary>
        /// Fills the cloud list from scratch with the density-based count. Each cloud gets a random
        /// x across the screen, so the sky starts populated instead of streaming in from the right.
        /// </summary>
        private void GenerateClouds() {
            this._clouds.Clear();

            if(cloudBounds.Count == 0) {
                cloudBounds.Add(ContentHandler.GetCompiledRectangle(_cloudTextureMapPath, "cloud_large_1"));
                cloudBounds.Add(ContentHandler.GetCompiledRectangle(_cloudTextureMapPath, "cloud_large_2"));
                cloudBounds.Add(ContentHandler.GetCompiledRectangle(_cloudTextureMapPath, "cloud_large_3"));
                cloudBounds.Add(ContentHandler.GetCompiledRectangle(_cloudTextureMapPath, "cloud_long_1"));
                cloudBounds.Add(ContentHandler.GetCompiledRectangle(_cloudTextureMapPath, "cloud_medium_1"));
                cloudBounds.Add(ContentHandler.GetCompiledRectangle(_cloudTextureMapPath, "cloud_medium_2"));
                cloudBounds.Add(ContentHandler.GetCompiledRectangle(_cloudTextureMapPath, "cloud_small_1"));
                cloudBounds.Add(ContentHandler.GetCompiledRectangle(_cloudTextureMapPath, "cloud_small_2"));
                cloudBounds.Add(ContentHandler.GetCompiledRectangle(_cloudTextureMapPath, "cloud_small_3"));
            }

            //Decides about how many cloud will be generated and added
            int cloudNum = DetermineIdealCloudNum();

            for(int i = 0; i < cloudNum; i++) {
                GenerateAndAddCloud(true);
            }

        }

        /// <summary>
        /// Creates one cloud with a random depth, size and sprite. When doRandX is false it starts
        /// just beyond the right edge of the screen; when true it can be anywhere across the
        /// screen.
        /// </summary>
        private void GenerateAndAddCloud(Boolean doRandX) {
            float distance = (float)MathUtils.random.NextDouble();

            // Each of the two redraws happens only when a fresh random value beats the current
            // distance. Small distances are therefore redrawn more often, which biases clouds
            // toward larger (farther) distances.
            if(MathUtils.random.NextDouble() > distance) {
                distance = (float)MathUtils.random.NextDouble();
            }
            if(MathUtils.random.NextDouble() > distance) {
                distance = (float)MathUtils.random.NextDouble();
            }

            //Distance should be 0.25 - 1.00
            float nScale = (1.0f - distance) * 0.75f + 0.25f;

            nScale *= 0.5f;
            nScale *= ((float)SpaceGame.SCREEN_WIDTH / 1680);

            Rectangle bounds = cloudBounds[MathUtils.random.Next(cloudBounds.Count)];

            // Half the scaled width past the right edge, so the cloud starts fully off screen.
            float x = SpaceGame.SCREEN_WIDTH + ((bounds.Width * nScale) / 2);
            
            if(doRandX) {
                // Spreads x from minus half the scaled width to the screen width plus half, e.g.
                // screen width 1680 and scaled width 200 give -100 up to 1780.
                x = ((float)SpaceGame.SCREEN_WIDTH + (bounds.Width * nScale)) * (float)MathUtils.random.NextDouble() - ((bounds.Width * nScale) / 2);
            }

            Cloud cloud = new Cloud(x, 0, this._cloudTexture, bounds, nScale);
            cloud.Distance = distance;

            if(MathUtils.random.NextDouble() < 0.5) {
                cloud.IsFlipped = true;
            }

            this._clouds.Add(cloud);
        }

        /// <summary>
        /// Builds the terrain layers in two passes, mountains and then hills decorated with debris,
        /// and finally orders them by movement scale. The counts scale with map width, e.g. 32
        /// chunks wide gives mapWidth 2, so 16 mountains and 30 hills.
        /// </summary>
        private void GenerateHills() {
            this._parallaxTerrain.Clear();

            List<Rectangle> debrisOnGrassList = new List<Rectangle>();
            debrisOnGrassList.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "background_testrock_0"));
            debrisOnGrassList.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "background_testrock_1"));
            debrisOnGrassList.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "mushroom"));
            debrisOnGrassList.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "mushroom_brown"));
            debrisOnGrassList.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "cliffthing1"));
            debrisOnGrassList.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "cliffthing2"));
            debrisOnGrassList.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "flower_yellow"));
            debrisOnGrassList.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "flower_purple"));

            List<Rectangle> hillsBaseList = new List<Rectangle>();
            hillsBaseList.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "woodland_grassy_base_0"));
            hillsBaseList.Add(ContentHandler.GetCompiledRectangle(_parallaxBackgroundDebrisMapPath, "woodland_grassy_base_1"));

            //Mountain pass 
            float mapWidth = this._map.NumChunksWidth / 16.0f;
            for(int i = 0; i < (int)(8 * mapWidth); ++i) {
                Texture2D mountainTexture = this._parallaxBackgroundMountainTextures[MathUtils.random.Next(this._parallaxBackgroundMountainTextures.Count)];

                // Positions are spread over the whole map width in pixels (columns times tile
                // width), not just the screen.
                float mountainX = (int)(MathUtils.random.NextDouble() * (this._map.GetNumCols() * Map.TILE_WIDTH));
                float mountainYMult = (float)MathUtils.random.NextDouble() * 0.025f + 0.035f;

                float scale = 0.2f + (float)MathUtils.random.NextDouble() * 0.05f;
                float yBuffer = SpaceGame.SCREEN_HEIGHT * scale;
                // Vertical placement grows with the movement multiplier, e.g. screen height 1080,
                // scale 0.2 and multiplier 0.05 give 216 * (1 + 0.2 - 0.2) = 216.
                yBuffer *= (1 + (float)((mountainYMult / 0.25) - 0.2f));

                ParallaxBackgroundObject cMountain = new ParallaxBackgroundObject(mountainTexture, mountainTexture.Bounds, new Vector2(mountainX, yBuffer), mountainYMult, scale);
                this._parallaxTerrain.Add(cMountain);
            }
            int numHills = (int)(15 * mapWidth);

            for(int i = 0; i < numHills; ++i) {

                // Hill movement multiplier is 0.05–0.25. The same value also sets hill height
                // placement, debris density and debris scale below.
                float hillYMult = (float)(MathUtils.random.NextDouble() * 0.2f + 0.05f);
                //0.05 - 0.25

                if((MathUtils.random.NextDouble() * hillYMult) > 0.25) {
                    i--;
                    continue;
                }
            
                Texture2D hillTexture = this._parallaxBackgroundHillTextures[MathUtils.random.Next(this._parallaxBackgroundHillTextures.Count)];

                float hillX = (int)(MathUtils.random.NextDouble() * (this._map.GetNumCols() * Map.TILE_WIDTH));
                // Hills share a fixed scale. With screen height 1080 the y buffer runs from 378 at
                // multiplier 0.05 to 378 * 1.8 = 680.4 at 0.25.
                float scale = 0.35f;
                float yBuffer = SpaceGame.SCREEN_HEIGHT * scale;
                yBuffer *= (1 + (float)((hillYMult / 0.25) - 0.2f));

                ParallaxBackgroundObject cHill = new ParallaxBackgroundObject(hillTexture, hillTexture.Bounds, new Vector2(hillX, yBuffer), hillYMult, scale);

                // Slower hills get more debris: multiplier 0.25 gives 20 and 0.05 gives 100. The
                // count is then drawn from randMaxNum/2 up to randMaxNum - 1, e.g. 10–19 for 20.
                int randMaxNum = (int)(20 * (0.25f / hillYMult));
                for(int debrisCount = MathUtils.random.Next(randMaxNum/2) + randMaxNum/2, q = 0; q < debrisCount; q++) {
                    Rectangle randomDebrisRect = debrisOnGrassList[MathUtils.random.Next(debrisOnGrassList.Count)];
                    Rectangle randomHillBaseRect = hillsBaseList[MathUtils.random.Next(hillsBaseList.Count)];

                    // Debris scale relative to the fastest hills, from 0.2 to 1.
                    float scaleAmp = hillYMult / 0.25f;

                    // X keeps the scaled debris inside the hill's width. Y runs from one scaled
                    // debris height above the top edge to half the hill texture height, so the
                    // debris bottom lands in the upper half of the texture.
                    float debrisX = (float)(MathUtils.random.NextDouble() * (hillTexture.Bounds.Width - (randomDebrisRect.Width * scaleAmp)));
                    float debrisY = (float)(MathUtils.random.NextDouble() * (hillTexture.Bounds.Height / 2)) - randomDebrisRect.Height * scaleAmp;

                    int leftX = (int)debrisX;
                    int rightX = (int)(debrisX + randomDebrisRect.Width * scaleAmp);
                    int downY = (int)(debrisY + randomDebrisRect.Height * scaleAmp);
                    // Only the two bottom corners are tested: both must lie inside the hill
                    // texture and on opaque pixels, so debris sits on the hill's visible surface.
                    if(!TextureUtils.IsPixelWithinTextureBounds(hillTexture, leftX, downY) ||
                        !TextureUtils.IsPixelWithinTextureBounds(hillTexture, rightX, downY) ||
                        TextureUtils.IsPixelOnTextureTransparent(hillTexture, leftX, downY) ||
                        TextureUtils.IsPixelOnTextureTransparent(hillTexture, rightX, downY)) {
                        // A rejected spot lowers debrisCount while the loop still advances q, so
                        // every rejection reduces the number of debris the hill can end up with.
                        debrisCount--;
                        continue;
                    }

                    ParallaxBackgroundDebris newDebris = new ParallaxBackgroundDebris(this._parallaxBackgroundDebrisTexture, randomDebrisRect, this._parallaxBackgroundDebrisTexture, randomHillBaseRect, new Vector2(debrisX, debrisY), scaleAmp);

                    cHill.AddDebris(newDebris);
                }

                _parallaxTerrain.Add(cHill);
            }

            //Sort it!
            var sortedHills= from o in _parallaxTerrain
                           orderby o._movementScale
                           select o;

            // The list is ordered ascending by _movementScale, mixing mountains and hills into one
            // sequence by that value.
            this._parallaxTerrain = sortedHills.ToList();
        }

        /// <summary>
        /// With parallax on, the base parallax background is drawn first. The current render target
        /// is then bound and cleared for the gradient, stars, flair, celestial objects, comet and
        /// clouds in that order. With parallax off, both the stencil target and the current target
        /// are cleared and the screen is filled black.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, Color tintColor, float worldRotationDeg, RenderTarget2D curRenderTarget) {
            if(this._doParallax) {
                GraphicsDevice device = SpaceGame.GetGraphicsDevice();

                DrawParallaxBackground(spriteBatch, tintColor, worldRotationDeg);

                // Bound only after DrawParallaxBackground, so whatever the base draw does with
                // render targets has finished before this target is cleared.
                device.SetRenderTarget(curRenderTarget);
                device.Clear(Color.Transparent);

                spriteBatch.Begin();

                //Draw the actual background image, 
                DrawBackground(spriteBatch, 1);

                //Ok so for clarification 1 is bright day, 0.5 is dust??, 0 is black
                float dayPercent = this._map.LightPercent;

                //Below ground level everything should be at the minimum brightness
                if(SpaceGame._playerEntity.Y < (32 * TG_NewEarth.TileOffset)) {
                    float curPer = dayPercent;
                    float topHill = (TG_NewEarth.TileOffset - tileOffset) / 2 * 32;
                    float lowHill = (TG_NewEarth.TileOffset - tileOffset) * 32;
                    if(SpaceGame._playerEntity.Y < topHill) {
                        curPer = 0;
                    } else {
                        curPer = (SpaceGame._playerEntity.Y - topHill) / (lowHill-topHill);
                    }
                    if(dayPercent > curPer) {
                        dayPercent = curPer;
                    }
                }

                // Night stars fade in as daylight drops. The day-star layer gets half the daylight
                // as its opacity, so at full day it is 0.5 and the night layer 0.
                float alpha = 1 - dayPercent;

                // Scales the star texture to the doubled-diameter square from Generate. It is
                // drawn centered on the bottom-center rotation origin and rotated with the world.
                float fullStarScaleX = (float)this._fullStarBounds.Width / this._fullStarTexture.Bounds.Width;
                float fullStarScaleY = (float)this._fullStarBounds.Height / this._fullStarTexture.Bounds.Height;

                spriteBatch.Draw(this._fullStarTexture, new Vector2((float)SpaceGame.SCREEN_WIDTH * 0.5f, SpaceGame.SCREEN_HEIGHT), this._fullStarTexture.Bounds, Color.White * alpha, MathHelper.ToRadians(worldRotationDeg), new Vector2(this._fullStarTexture.Bounds.Width / 2, this._fullStarTexture.Bounds.Height / 2), new Vector2(fullStarScaleX, fullStarScaleY), SpriteEffects.None, 0);

                spriteBatch.Draw(this._fullDayStarTexture, new Vector2((float)SpaceGame.SCREEN_WIDTH * 0.5f, SpaceGame.SCREEN_HEIGHT), this._fullStarTexture.Bounds, Color.White * 1 * (dayPercent / 2), MathHelper.ToRadians(worldRotationDeg), new Vector2(this._fullStarTexture.Bounds.Width / 2, this._fullStarTexture.Bounds.Height / 2), new Vector2(fullStarScaleX, fullStarScaleY), SpriteEffects.None, 0);

                //Draw the moving background flair objects
                foreach(MovingBackgroundFlair mBGF in this._movingBackgroundFlairs) {
                    mBGF.Draw(spriteBatch);
                }

                // The batch is ended before the celestial objects and comet are drawn and then
                // begun again for the clouds, so those calls run between the two batches.
                spriteBatch.End();

                foreach(CelestialObject cO in this._celestialObjects) {
                    cO.Draw(spriteBatch, dayPercent, Color.White);
                }

                DrawComet(spriteBatch);
                

                spriteBatch.Begin();

                // Clouds are drawn in list order, which after Generate is farthest first.
                foreach(Cloud cloud in this._clouds) {
                    cloud.Draw(spriteBatch, tintColor);
                }

                spriteBatch.End();
            } else {
                //Draw the black background scene
                GraphicsDevice device = SpaceGame.GetGraphicsDevice();

                device.SetRenderTarget(Graphics.StencilRenderTarget);
                device.Clear(Color.Transparent);

                device.SetRenderTarget(curRenderTarget);
                device.Clear(Color.Transparent);

                spriteBatch.Begin();

                // Stretches the white square to screen size and tints it black, covering the whole
                // target while underground.
                spriteBatch.Draw(Graphics._whiteSquare, Vector2.Zero, Graphics._whiteSquare.Bounds, Color.Black, 0, Vector2.Zero, new Vector2(SpaceGame.SCREEN_WIDTH / Graphics._whiteSquare.Bounds.Width, SpaceGame.SCREEN_HEIGHT / Graphics._whiteSquare.Bounds.Height), SpriteEffects.None, 0);

                spriteBatch.End();
            }
        }

        /// <summary>
        /// Blends from black at no light to a fixed purple at full light using the map's
        /// LightPercent.
        /// </summary>
        public override Color GetBackgroundColor() {
            Color lightColor = new Color(113f / 255, 70f / 255, 236f / 255);
            
            return Color.Lerp(Color.Black, lightColor, this._map.LightPercent);
        }

        public override void DrawBackground(SpriteBatch spriteBatch, float alpha) {
            float lightPer = this._map.LightPercent;
            // The shade runs a quarter behind the light level, so full light gives 0.75 of white
            // and the gradient is darkest at or below 0.25.
            Color planetColor = Color.Lerp(Color.Black, Color.White, (lightPer - 0.25f));
            // Samples a one-pixel-wide column of the gradient texture, skipping the first row and
            // column. It stretches that column horizontally to the screen width and vertically to
            // the screen height.
            spriteBatch.Draw(this._planetBackground, new Vector2(0, 0), new Rectangle(1, 1, 1, this._planetBackground.Height - 1), planetColor * alpha, 0, Vector2.Zero, new Vector2(SpaceGame.SCREEN_WIDTH, (float)SpaceGame.SCREEN_HEIGHT / (this._planetBackground.Height - 1)), SpriteEffects.None, 0);
        }

        #endregion
    }
}
