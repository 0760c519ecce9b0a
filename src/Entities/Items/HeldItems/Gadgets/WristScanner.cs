/*
 * EmitMineralScanner sends out a ring of scan particles from the player centre every
 * PULSE_INTERVAL_MS and plays a sound with each ring. EmitMap opens a short mapping window, and
 * UpdateScanRange uses that window to choose between the two tile ranges. UpdateParticles moves
 * the particles, drops the dead ones, fades the entries in LitTileDict and counts down the mapping
 * window. It is called from Update and from both Emit methods. DrawEffect draws the minimap
 * overlay for the local player, then the lit tiles and the particles, using a 1×1 white texture
 * created on first use. LitTileDict is static, so every scanner instance shares it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    /// <summary>
    /// The MEG scanner. Held on, the mineral scan sends a ring of scan particles through the
    /// rock; ore they pass lights up (LitTileDict) and fades again. With the map on, the scanner
    /// reveals the minimap around the player, further while mapping.
    /// </summary>
    class WristScanner : MegTool
    {
        const int BASE_SCAN_TILE_RANGE = 12;
        const int MAP_SCAN_TILE_RANGE = 24;
        const double PULSE_INTERVAL_MS = 600;
        const int PARTICLES_PER_PULSE = 48;
        const float PARTICLE_SPEED = 320f;
        const double PARTICLE_LIFETIME_SECONDS = 1.2;
        const float LIT_FADE_PER_SECOND = 0.25f;

        /// <summary>
        /// Ore tiles a scan found, with how lit they still are (1 fading to 0).
        /// </summary>
        public static Dictionary<IntPoint, float> LitTileDict = new Dictionary<IntPoint, float>();

        /// <summary>
        /// This becomes 24 while the mapping window is still open and 12 otherwise, but only when
        /// UpdateScanRange is called.
        /// </summary>
        public int _newScanTileRange = BASE_SCAN_TILE_RANGE;
        List<ScanParticle> _scanParticles = new List<ScanParticle>();
        double _pulseCooldown;
        double _mappingTimeRemaining;
        Texture2D _pixelTexture;

        public WristScanner()
            : base("meg_wrist_scanner", "Wrist Scanner", "The MEG's scanner: maps your surroundings and picks out ore in the rock.", InventoryItemType.WRIST_SCANNER)
        {
        }

        public void UpdateScanRange()
        {
            _newScanTileRange = _mappingTimeRemaining > 0 ? MAP_SCAN_TILE_RANGE : BASE_SCAN_TILE_RANGE;
        }

        public void EmitMap(GameTime gameTime, PlayerEntity playerEntity)
        {
            // Each call resets the window to 250 ms. The larger range therefore lasts only while
            // EmitMap keeps being called, and for up to 250 ms after it stops.
            _mappingTimeRemaining = 250;
            UpdateParticles(gameTime, playerEntity._map);
        }

        public void EmitMineralScanner(GameTime gameTime, PlayerEntity playerEntity)
        {
            _pulseCooldown -= gameTime.ElapsedGameTime.TotalMilliseconds;
            // _pulseCooldown starts at 0, so the first call fires a ring at once.
            if (_pulseCooldown <= 0)
            {
                _pulseCooldown = PULSE_INTERVAL_MS;
                Vector2 origin = playerEntity.CurGlobalCenter;
                for (int i = 0; i < PARTICLES_PER_PULSE; i++)
                {
                    // The 48 particles are spread evenly around the circle, 2π/48 apart, which is
                    // 7.5 degrees.
                    double angle = Math.PI * 2 * i / PARTICLES_PER_PULSE;
                    _scanParticles.Add(new ScanParticle(origin, GeomUtils.angleRadToVector(angle) * PARTICLE_SPEED, PARTICLE_LIFETIME_SECONDS));
                }
                Audio.AudioHandler.PlayPositionalSoundFX("scanner_pulse", origin);
            }
            UpdateParticles(gameTime, playerEntity._map);
        }

        void UpdateParticles(GameTime gameTime, Map map)
        {
            float deltaSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Without a map the particles freeze, but lit tiles still fade and the mapping window
            // still counts down.
            if (map != null)
            {
                // The loop runs backwards so that RemoveAt does not shift a particle that has not
                // yet been visited.
                for (int i = _scanParticles.Count - 1; i >= 0; i--)
                {
                    _scanParticles[i].Update(deltaSeconds, map);
                    if (_scanParticles[i].IsDead)
                    {
                        _scanParticles.RemoveAt(i);
                    }
                }
            }
            // The keys are copied first because changing the dictionary while it is being
            // enumerated throws.
            foreach (IntPoint tile in new List<IntPoint>(LitTileDict.Keys))
            {
                // At 0.25 per second, a tile fully lit at 1 fades out in 4 seconds.
                float lit = LitTileDict[tile] - LIT_FADE_PER_SECOND * deltaSeconds;
                if (lit <= 0)
                {
                    LitTileDict.Remove(tile);
                }
                else
                {
                    LitTileDict[tile] = lit;
                }
            }
            if (_mappingTimeRemaining > 0)
            {
                _mappingTimeRemaining -= gameTime.ElapsedGameTime.TotalMilliseconds;
            }
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);
            UpdateParticles(gameTime, map);
        }

        public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawEffect(spriteBatch, playerEntity);
            if (_pixelTexture == null)
            {
                // The texture is created on the first draw, once a graphics device is available,
                // and reused after that.
                _pixelTexture = new Texture2D(SpaceGame.GetGraphicsDevice(), 1, 1);
                _pixelTexture.SetData(new[] { Color.White });
            }
            if (playerEntity._mapToggledOn && playerEntity.Minimap != null && playerEntity == SpaceGame._playerEntity)
            {
                // The overlay lays the minimap over the world, one minimap pixel on each tile.
                Camera.Camera2D camera = SpaceGame.GetCamera();
                playerEntity.Minimap.GetCamera().Zoom = 32 * camera.Zoom;
                playerEntity.Minimap.Draw(spriteBatch, camera.WorldToScreen(playerEntity.CurGlobalCenter), SpaceGame.GetScreenRect(), false, true, true, true);
            }
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, SpaceGame.GetCamera().get_transformation());
            foreach (KeyValuePair<IntPoint, float> litTile in LitTileDict)
            {
                // Tiles are 32 units square here. Their alpha is 0.4 × lit, so a fully lit tile is
                // drawn at 40% cyan.
                spriteBatch.Draw(_pixelTexture, new Rectangle(litTile.Key.X * 32, litTile.Key.Y * 32, 32, 32), Color.Cyan * (0.4f * litTile.Value));
            }
            foreach (ScanParticle particle in _scanParticles)
            {
                // Each particle is drawn as a 3×3 square centred on its position.
                spriteBatch.Draw(_pixelTexture, new Rectangle((int)particle.Position.X - 1, (int)particle.Position.Y - 1, 3, 3), Color.Cyan * (float)particle.Alpha);
            }
            spriteBatch.End();
        }
    }
}
