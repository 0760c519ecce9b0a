/*
 * Renders the map's world content in separate passes and holds tile-neighbour lookups and item
 * spawning helpers. Several draw methods open and close their own SpriteBatch passes under the
 * camera transform, picking a blend state or shader per pass. Many start from the player's chunk
 * and its Nearby lists, and skip anything outside a range around the player or camera after
 * shifting it by a horizontal wrap offset. Holograms and shader players share the fields
 * _recentlyDrewHologram and _recentlyDrewShaderPlayer, which decide when shared render targets get
 * cleared. Items enter the world through ManagedAddItem, which adds and broadcasts them on the
 * host and forwards them to the server on a client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using SignsOfLife.Tiles;
using SignsOfLife.Entities;
using SignsOfLife.Effects;
using SignsOfLife.Utils;
using SignsOfLife.UI;
using SignsOfLife.Background;
using SignsOfLife;
using SignsOfLife.Flora;
using SignsOfLife.Entities.Vehicles;
using SignsOfLife.Entities.Items;
using SignsOfLife.Particles;
using SignsOfLife.Entities.Items.RiggedItems;
using Newtonsoft.Json;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Network;
using SignsOfLife.Entities.Items.Furniture;
using SignsOfLife.IO;
using SignsOfLife.Entities.Plants;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Maps
{
    partial class Map
    {







        /// <summary>
        /// Particles are split across two batches because a SpriteBatch keeps one blend state from
        /// Begin to End. Non-additive particles go first with the default blend (null, which XNA
        /// treats as alpha blending), then additive ones. So every additive particle lands on top
        /// of every non-additive one, whatever their order in _aboveLightingManualParticles.
        /// </summary>
        public void DrawManualParticlesAboveLighting(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, SpaceGame.GetCamera().get_transformation());

            foreach (ManualParticle particle in _aboveLightingManualParticles)
            {
                if (!particle.Additive)
                {
                    particle.Draw(spriteBatch);
                }
            }

            spriteBatch.End();

            // Second pass with additive blending; its Additive test is the inverse of the first
            // loop's, so each particle is drawn in exactly one pass.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, SpaceGame.GetCamera().get_transformation());

            foreach (ManualParticle particle in _aboveLightingManualParticles)
            {
                if (particle.Additive)
                {
                    particle.Draw(spriteBatch);
                }
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Same two-pass split as DrawManualParticlesAboveLighting, over
        /// _belowLightingManualParticles: alpha-blended particles first, additive ones after and on
        /// top.
        /// </summary>
        public void DrawManualParticlesBelowLighting(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, SpaceGame.GetCamera().get_transformation());

            foreach (ManualParticle particle in _belowLightingManualParticles)
            {
                if (!particle.Additive)
                {
                    particle.Draw(spriteBatch);
                }
            }

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, SpaceGame.GetCamera().get_transformation());

            foreach (ManualParticle particle in _belowLightingManualParticles)
            {
                if (particle.Additive)
                {
                    particle.Draw(spriteBatch);
                }
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Hands the tint, world rotation and current render target straight to the parallax map.
        /// </summary>
        public void drawParallaxMap(SpriteBatch spriteBatch, Color tintColor, float worldRotationDeg, RenderTarget2D curRenderTarget)
        {
            _parallaxMap.Draw(spriteBatch, tintColor, worldRotationDeg, curRenderTarget);
        }

        /// <summary>
        /// Foreground and background burning tiles are drawn with no Begin here. The batch must be
        /// closed by the time the decal pass below calls Begin, because SpriteBatch rejects Begin
        /// while a batch is already running.
        /// </summary>
        public void drawBurningTiles(SpriteBatch spriteBatch)
        {
            foreach (BurningTile tile in _burningTiles.Values)
            {
                tile.Draw(spriteBatch);
            }

            foreach (BurningTile tile in _burningBackgroundTiles.Values)
            {
                tile.Draw(spriteBatch);
            }

            // Animated decals use additive blending under the camera transform and are drawn after
            // every burning tile.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, SpaceGame.GetCamera().get_transformation());
            foreach (AnimatedDecal decal in _animatedDecals)
            {
                decal.DrawInWorld(spriteBatch);
            }
            spriteBatch.End();
        }


        public void DrawBackgroundFoliage(SpriteBatch spriteBatch)
        {
            _biome.DrawStaticBackgroundObjects(spriteBatch, this);
        }

        public void DrawTreeLine(SpriteBatch spriteBatch)
        {
            _biome.DrawTreeLine(spriteBatch);
        }

        /// <summary>
        /// Draws the static prefabs of the player's chunk and its surrounding chunks in three
        /// passes. First come prefabs that draw into the SpriteBatch, in one Immediate batch with
        /// the prefab scissor rasterizer. Then come self-drawing prefabs flagged DrawBehind, then
        /// the remaining self-drawing ones, which therefore cover the DrawBehind group. In every
        /// pass the loop offset is added to the prefab centre for the range test against the player
        /// centre, with SCREEN_WIDTH + SCREEN_HEIGHT as the range. The prefab itself is translated
        /// by -offX.
        /// </summary>
        public void DrawStaticPrefabs(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, StaticPrefab._scissorRasterizerState, null, SpaceGame.GetCamera().get_transformation());
            // The chunk list and player centre are read once and reused by all three passes, so
            // every pass works on the same set of prefabs.
            List<Chunk> surrChunks = GetChunkAndSurroundingChunks(SpaceGame._playerEntity.CurGlobalCenter);
            Vector2 playerGlobalCenter = SpaceGame._playerEntity.CurGlobalCenter;
            foreach(Chunk chunk in surrChunks)
            {
                foreach(StaticPrefab staticPrefab in chunk.StaticPrefabs)
                {
                    if (staticPrefab.DrawsInSpriteBatch)
                    {
                        float offX = DetermineLoopOffsetX(staticPrefab.GlobalCenter);
                        //Dont draw prefabs outside our field of view
                        if (GeomUtils.isWithin(offX + staticPrefab.X + staticPrefab.Width / 2, staticPrefab.Y + staticPrefab.Height / 2, playerGlobalCenter.X, playerGlobalCenter.Y, SpaceGame.SCREEN_WIDTH + SpaceGame.SCREEN_HEIGHT))
                        {
                            // The batch already carries the camera transform, so only the wrap
                            // translation is passed; Matrix.Identity times the translation is the
                            // translation itself.
                            staticPrefab.DrawInSpriteBatch(spriteBatch, Matrix.Identity * Matrix.CreateTranslation(-offX, 0, 0));
                        }
                    }
                }
            }
            spriteBatch.End();

            foreach (Chunk chunk in surrChunks)
            {
                foreach (StaticPrefab staticPrefab in chunk.StaticPrefabs)
                {
                    if (!staticPrefab.DrawsInSpriteBatch && staticPrefab.DrawBehind)
                    {
                        float offX = DetermineLoopOffsetX(staticPrefab.GlobalCenter);
                        //Dont draw prefabs outside our field of view
                        if (GeomUtils.isWithin(offX + staticPrefab.X + staticPrefab.Width / 2, staticPrefab.Y + staticPrefab.Height / 2, playerGlobalCenter.X, playerGlobalCenter.Y, SpaceGame.SCREEN_WIDTH + SpaceGame.SCREEN_HEIGHT))
                        {
                            // These prefabs draw outside any batch, so the camera transform is
                            // combined with the wrap translation here instead.
                            staticPrefab.Draw(spriteBatch, SpaceGame.GetCamera().get_transformation() * Matrix.CreateTranslation(-offX, 0, 0));
                        }
                    }
                }
            }

            foreach (Chunk chunk in surrChunks)
            {
                foreach (StaticPrefab staticPrefab in chunk.StaticPrefabs)
                {
                    if (!staticPrefab.DrawsInSpriteBatch && !staticPrefab.DrawBehind)
                    {
                        float offX = DetermineLoopOffsetX(staticPrefab.GlobalCenter);
                        //Dont draw prefabs outside our field of view
                        if (GeomUtils.isWithin(offX + staticPrefab.X + staticPrefab.Width / 2, staticPrefab.Y + staticPrefab.Height / 2, playerGlobalCenter.X, playerGlobalCenter.Y, SpaceGame.SCREEN_WIDTH + SpaceGame.SCREEN_HEIGHT))
                        {
                            staticPrefab.Draw(spriteBatch, SpaceGame.GetCamera().get_transformation() * Matrix.CreateTranslation(-offX, 0, 0));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Escape pods are drawn first, with no batch open, and everything else comes from the
        /// player's chunk. When GetCurChunk returns null, the chunk at CurChunkLoc one step further
        /// in Y is tried. If that is null too, only the pods are drawn.
        /// </summary>
        public void DrawEntities(SpriteBatch spriteBatch)
        {
            Rectangle camViewRect = SpaceGame.GetCamera().GetCameraViewRect();
            foreach (Vehicle vehicle in _escapePods)
            {
                vehicle.Draw(spriteBatch);
            }

            Chunk playerLoc = SpaceGame._playerEntity.GetCurChunk();
            if (playerLoc == null)
            {
                playerLoc = GetChunkAtTile(SpaceGame._playerEntity.CurChunkLoc.X, SpaceGame._playerEntity.CurChunkLoc.Y + 1);
            }
            if (playerLoc != null)
            {

                List<InventoryItem> itemsToDraw = playerLoc.NearbyItems;
                List<DynamicEntity> dynEntsToRender = playerLoc.NearbyDynamicEntities;
                List<Bush> bushesToDraw = playerLoc.NearbyBushes;
                List<NewTree> treesToDraw = playerLoc.NearbyNewTrees;
                List<SpriterPlant> plantsToDraw = playerLoc.NearbySpriterPlants;

                // Vegetation and the foreground tiles behind the player share one deferred batch
                // and draw in call order. So bushes sit under trees, trees under plants, and all
                // of them under those tiles.
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, SpaceGame.GetCamera().get_transformation());
                foreach (Bush bush in bushesToDraw)
                {
                    bush.Draw(spriteBatch);
                }
                foreach (NewTree newtree in treesToDraw)
                {
                    newtree.Draw(spriteBatch);
                }
                foreach (SpriterPlant plant in plantsToDraw)
                {
                    plant.DrawInWorld(spriteBatch);
                }

                // The tiles are drawn around the player's camera centre using the camera view
                // size, through the player's own map reference.
                SpaceGame._playerEntity._map.DrawBehindPlayerForegroundTiles(spriteBatch,SpaceGame._playerEntity.GetCameraCenter(), camViewRect.Width, camViewRect.Height);
                spriteBatch.End();

                //Draw NPC's
                Vector2 plaGC = SpaceGame._playerEntity.CurGlobalCenter;
                // Only rigged dynamic entities are drawn from this list, and between batches,
                // since the vegetation batch has just ended.
                foreach (DynamicEntity dynEnt in dynEntsToRender)
                {
                    if(dynEnt is RiggedEntity)
                    {
                        dynEnt.DrawInWorld(spriteBatch);
                    }
                }

                // Local inventory items are appended to the list taken from the chunk, so they go
                // through the same sorting and range tests as the chunk's items.
                itemsToDraw.AddRange(InventoryItem._localInventoryItems);
                
                List<InventoryItem> backdropItems = new List<InventoryItem>(100);
                List<InventoryItem> elevators = new List<InventoryItem>(10);

                List<Chunk> surrChunks = GetChunkAndSurroundingChunks(SpaceGame._playerEntity.CurGlobalCenter);
                // The brightness and contrast parameters are set before Begin so the effect used
                // by this Immediate batch has them when each backdrop item is drawn.
                Graphics.BrightnessAndContrastFX.Parameters["Brightness"].SetValue(-0.2f);
                Graphics.BrightnessAndContrastFX.Parameters["Contrast"].SetValue(0.6f);
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState, Graphics.BrightnessAndContrastFX, SpaceGame.GetCamera().get_transformation());

                // The range for items is half the camera width plus the item's width and height
                // plus 100. For a 1920-wide view and a 32 by 48 item that is 960 + 32 + 48 + 100 =
                // 1140 from the player centre.
                int playerScrWidth = camViewRect.Width / 2;

                foreach (Chunk chunk in surrChunks)
                {
                    // Backdrop items come from every surrounding chunk's _backdropItems, not from
                    // the nearby list. Each one drawn is tinted to (180, 180, 180), and the tint
                    // is stored on the item itself.
                    foreach (var item in chunk._backdropItems)
                    {
                        float offX = item._map.DetermineEntityLoopOffsetX(item);

                        //Don't draw entities outside our field of view
                        if (GeomUtils.isWithin(plaGC.X, plaGC.Y, offX + item.CurGlobalCenter.X, item.CurGlobalCenter.Y, playerScrWidth + item.Width + item.Height + 100))
                        {
                            var tint = new Color(180,180,180);
                            item.TintColor = tint;
                            item.DrawInWorld(spriteBatch);
                        }
                    }
                }

                // Ordinary items move to a new batch with Graphics.ColorShader, keeping the
                // scissor rasterizer and Immediate sorting.
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState, Graphics.ColorShader, SpaceGame.GetCamera().get_transformation());

                // Items are sorted in one sweep: rigged items and elevators are held back, and the
                // rest are drawn now unless flagged IsBackdropItem. The type tests come first, so
                // a rigged item or elevator is drawn even when it is a backdrop item. Rigged items
                // then draw over plain items, and elevators over both.
                foreach (InventoryItem item in itemsToDraw)
                {
                    if (item is RiggedItem)
                    {
                        backdropItems.Add(item);
                    }
                    else if (item is Elevator)
                    {
                        elevators.Add(item);
                    }
                    else if(!item.IsBackdropItem)
                    {
                        
                        float offX = item._map.DetermineEntityLoopOffsetX(item);

                        //Don't draw entities outside our field of view
                        if (GeomUtils.isWithin(plaGC.X, plaGC.Y, offX + item.CurGlobalCenter.X, item.CurGlobalCenter.Y, playerScrWidth + item.Width + item.Height + 100))
                        {
                            item.DrawInWorld(spriteBatch);
                        }
                    }
                }

                // Same range test as plain items; running this as a second loop is what puts
                // rigged items above them.
                foreach (InventoryItem item in backdropItems)
                {
                    float offX = item._map.DetermineEntityLoopOffsetX(item);

                    //Don't draw entities outside our field of view
                    if (GeomUtils.isWithin(plaGC.X, plaGC.Y, offX + item.CurGlobalCenter.X, item.CurGlobalCenter.Y, playerScrWidth + item.Width + item.Height + 100))
                    {
                        item.DrawInWorld(spriteBatch);
                    }
                }

                // Elevators are drawn last in this batch, above every other item.
                foreach (InventoryItem item in elevators)
                {
                    float offX = item._map.DetermineEntityLoopOffsetX(item);

                    //Don't draw entities outside our field of view
                    if (GeomUtils.isWithin(plaGC.X, plaGC.Y, offX + item.CurGlobalCenter.X, item.CurGlobalCenter.Y, playerScrWidth + item.Width + item.Height + 100))
                    {
                        item.DrawInWorld(spriteBatch);
                    }
                }

                spriteBatch.End();
            }
        }

        /// <summary>
        /// Mobs come from the player's chunk, with the same fallback to the chunk one step further
        /// in Y as DrawEntities. The range test is a box around the camera position, not a radius
        /// around the player: half the view width or height plus the mob's BoundingRadiusRough.
        /// With a 1920 by 1080 view and a radius of 40, a mob is drawn while it is within 1000
        /// horizontally and 580 vertically of the camera.
        /// </summary>
        public void DrawMobs(SpriteBatch spriteBatch)
        {
            Chunk playerLoc = SpaceGame._playerEntity.GetCurChunk();

            if(playerLoc == null)
            {
                playerLoc = GetChunkAtTile(SpaceGame._playerEntity.CurChunkLoc.X, SpaceGame._playerEntity.CurChunkLoc.Y + 1);
            }

            if(playerLoc != null)
            {
                List<LivingEntity> mobsToDraw = playerLoc.NearbyMobs;
                Vector2 cameraCenter = SpaceGame.GetCamera().Pos;
                Rectangle camViewRect = SpaceGame.GetCamera().GetCameraViewRect();

                // Sprite-animated mobs share one Immediate scissor batch; they skip the CanDraw
                // test that the rigged pass applies.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState, null, SpaceGame.GetCamera().get_transformation());

                foreach (LivingEntity mob in mobsToDraw)
                {
                    if(mob is SpriteAnimatedDynamicEntity)
                    {
                        float offX = DetermineEntityLoopOffsetX(mob);
                        float xRadius = camViewRect.Width * 0.5f + mob.BoundingRadiusRough;
                        float yRadius = camViewRect.Height * 0.5f + mob.BoundingRadiusRough;

                        if (Math.Abs(cameraCenter.X - (offX + mob.CurGlobalCenter.X)) < xRadius && Math.Abs(cameraCenter.Y - mob.CurGlobalCenter.Y) < yRadius)
                        {
                            ((SpriteAnimatedDynamicEntity)mob).DrawInWorld(spriteBatch);
                            // LastSeen is stamped only for mobs that pass the box test, so it
                            // records when the mob was last actually drawn.
                            mob.LastSeen = SpaceGame._curTime;
                        }
                    }
                }

                spriteBatch.End();

                // Rigged mobs draw outside any batch, after the batch above has ended, and also
                // draw their sprite effects.
                foreach (LivingEntity mob in mobsToDraw)
                {
                    if (mob.CanDraw() && mob is RiggedEntity)
                    {
                        float offX = DetermineEntityLoopOffsetX(mob);
                        float xRadius = camViewRect.Width * 0.5f + mob.BoundingRadiusRough;
                        float yRadius = camViewRect.Height * 0.5f + mob.BoundingRadiusRough;

                        if (Math.Abs(cameraCenter.X - (offX + mob.CurGlobalCenter.X)) < xRadius && Math.Abs(cameraCenter.Y - (mob.CurGlobalCenter.Y)) < yRadius)
                        {
                            RiggedEntity riggedEnt = ((RiggedEntity)mob);

                            // _skipNextDraw works once: an on-screen mob with it set is skipped
                            // for this call and keeps its old LastSeen. The flag is then cleared,
                            // so the next call draws the mob. A mob outside the box keeps the flag
                            // until it comes into view.
                            if (!riggedEnt._skipNextDraw)
                            {
                                riggedEnt.DrawInWorld(spriteBatch);
                                riggedEnt.DrawSpriteEffects(spriteBatch);
                                mob.LastSeen = SpaceGame._curTime;
                            }
                            else
                            {
                                riggedEnt._skipNextDraw = false;
                            }
                        }
                    }
                }

                // Health HUDs are drawn for every nearby mob, whether on screen or not, and only
                // while the player's _hudMobHealthTime is above zero.
                if (SpaceGame._playerEntity.LivingEntityStatusEffects._hudMobHealthTime > 0)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, SpaceGame.GetCamera().get_transformation());
                    foreach (LivingEntity mob in mobsToDraw)
                    {
                        mob.DrawHUD(spriteBatch);
                    }
                    spriteBatch.End();
                }
            }
        }

        /// <summary>
        /// Each effect in Effects is drawn with the batch as given; no Begin or End happens here.
        /// </summary>
        public void DrawEffects(SpriteBatch spriteBatch)
        {
            foreach (Effects.GameEffect effect in Effects)
            {
                effect.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Unlike DrawEntities and DrawMobs, this reads the CurChunk property with no fallback and
        /// draws nothing when it is null.
        /// </summary>
        public void DrawHolograms(SpriteBatch spriteBatch)
        {
            Chunk playerLoc = SpaceGame._playerEntity.CurChunk;

            if (playerLoc == null)
            {
                return;
            }
            Rectangle camViewRect = SpaceGame.GetCamera().GetCameraViewRect();
            List<HologramDecoy> visibleHolograms = new List<HologramDecoy>();
            foreach (HologramDecoy hologramDecoy in playerLoc.NearbyDecoys)
            {
                // A hologram counts as visible when its X and Y lie inside the camera view widened
                // by its own width and height on each side, and it reports IsDrawingHologram. Any
                // visible hologram sets _recentlyDrewHologram, which makes the clear below run in
                // this same call, before drawing.
                if (hologramDecoy.X > camViewRect.X - hologramDecoy.Width && hologramDecoy.X < camViewRect.X + camViewRect.Width + hologramDecoy.Width && hologramDecoy.Y > camViewRect.Y - hologramDecoy.Height && hologramDecoy.Y < camViewRect.Y + camViewRect.Height + hologramDecoy.Height && hologramDecoy.IsDrawingHologram())
                {
                    visibleHolograms.Add(hologramDecoy);
                    _recentlyDrewHologram = true;
                }
            }

            // The hologram target is cleared whenever a hologram was drawn since the last clear,
            // or when the device has lost its contents; this runs before the holograms are
            // rendered into it, and the previous targets are bound again for the screen pass.
            if (_recentlyDrewHologram || Graphics.HologramRenderTarget.IsContentLost)
            {
                _recentlyDrewHologram = false;
                RenderTargetBinding[] previousTargets = SpaceGame.GetGraphicsDevice().GetRenderTargets();
                SpaceGame.GetGraphicsDevice().SetRenderTarget(Graphics.HologramRenderTarget);
                SpaceGame.GetGraphicsDevice().Clear(Color.Transparent);
                SpaceGame.GetGraphicsDevice().SetRenderTargets(previousTargets);
            }
            // Every visible hologram is rendered into its target before any of them is drawn to
            // the screen.
            if (visibleHolograms.Count > 0)
            {
                foreach (HologramDecoy hologram in visibleHolograms)
                {
                    hologram.DrawHologramToRenderTarget(spriteBatch);
                }
            }
            // Setting _recentlyDrewHologram again after the screen pass means that once holograms
            // stop being visible, one more call still clears the target. After that, clearing
            // stops until a hologram shows again.
            if (visibleHolograms.Count > 0)
            {
                foreach (HologramDecoy hologram in visibleHolograms)
                {
                    hologram.DrawHologramRenderTargetToScreen(spriteBatch);
                    _recentlyDrewHologram = true;
                }
            }
        }


        /// <summary>
        /// Picks players with a non-null _curEffect whose X and Y fall inside the camera view
        /// widened by their own width and height. Each of them then renders itself into a target
        /// before the shared target is considered for clearing.
        /// </summary>
        public void CompileShaderPlayers(SpriteBatch spriteBatch)
        {
            Rectangle camViewRect = SpaceGame.GetCamera().GetCameraViewRect();
            List<PlayerEntity> visibleShaderPlayers = new List<PlayerEntity>();
            foreach (PlayerEntity player in Players)
            {
                if(player._curEffect != null && player.X > camViewRect.X - player.Width && player.X < camViewRect.X + camViewRect.Width + player.Width && player.Y > camViewRect.Y - player.Height && player.Y < camViewRect.Y + camViewRect.Height + player.Height)
                {
                    visibleShaderPlayers.Add(player);
                    _recentlyDrewShaderPlayer = true;
                }
            }

            if (visibleShaderPlayers.Count > 0)
            {
                foreach (PlayerEntity player in visibleShaderPlayers)
                {
                    player.DrawShaderPlayerToRenderTarget(spriteBatch);
                }
            }
            // The flag set while collecting makes this call clear the shared target; each player
            // has been rendered into its own target, which this clear does not touch.
            if (_recentlyDrewShaderPlayer || Graphics.ShaderPlayerRenderTarget.IsContentLost)
            {
                // The earlier render targets are not bound again here, so after a clear
                // ShaderPlayerRenderTarget is still bound on the device when this returns.
                _recentlyDrewShaderPlayer = false;
                SpaceGame.GetGraphicsDevice().SetRenderTarget(Graphics.ShaderPlayerRenderTarget);
                SpaceGame.GetGraphicsDevice().Clear(Color.Transparent);
            }
        }

        /// <summary>
        /// Repeats the visibility test of CompileShaderPlayers instead of reusing its list, then
        /// draws each visible player's target to the screen. The flag set here makes the next
        /// CompileShaderPlayers call clear the shared target even if no player is visible by then.
        /// </summary>
        public void DrawShaderPlayers(SpriteBatch spriteBatch)
        {
            Rectangle camViewRect = SpaceGame.GetCamera().GetCameraViewRect();
            List<PlayerEntity> visibleShaderPlayers = new List<PlayerEntity>();
            foreach (PlayerEntity player in Players)
            {
                if (player._curEffect != null && player.X > camViewRect.X - player.Width && player.X < camViewRect.X + camViewRect.Width + player.Width && player.Y > camViewRect.Y - player.Height && player.Y < camViewRect.Y + camViewRect.Height + player.Height)
                {
                    visibleShaderPlayers.Add(player);
                }
            }
            if (visibleShaderPlayers.Count > 0)
            {
                foreach (PlayerEntity player in visibleShaderPlayers)
                {
                    player.DrawRenderTargetToScreen(spriteBatch);
                    _recentlyDrewShaderPlayer = true;
                }
            }
        }

        /// <summary>
        /// Additive overlays for nearby mobs go in one batch, and escape pod overlays follow with
        /// no batch open. When CurChunk is null nothing is drawn, escape pods included.
        /// </summary>
        public void DrawOver(SpriteBatch spriteBatch)
        {
            Chunk playerLoc = SpaceGame._playerEntity.CurChunk;

            if (playerLoc == null)
            {
                return;
            }
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, SpaceGame.GetCamera().get_transformation());
            foreach (LivingEntity mob in playerLoc.NearbyMobs)
            {
                mob.DrawOver(spriteBatch);
            }
            spriteBatch.End();

            foreach (Vehicle vehicle in _escapePods)
            {
                vehicle.DrawOver(spriteBatch);
            }
        }

        /// <summary>
        /// Counts non-air tiles among the tile itself and its orthogonal neighbours from
        /// GetSurroundingTiles, up to five, and compares the count with minAmount. If the tile, its
        /// left and its lower neighbour are non-air, the count is 3, so minAmount 3 passes and 4
        /// fails. Near the edges fewer neighbours count, and a minAmount of zero or less is always
        /// met. tileX and tileY must lie inside _foregroundTiles, since the centre tile is read
        /// unchecked.
        /// </summary>
        public bool HasContiguousTiles(int tileX, int tileY, int minAmount)
        {
            List<Tile> contiguousTiles = new List<Tile>()
            {
                _foregroundTiles[tileY, tileX]
            };
            contiguousTiles.AddRange(GetSurroundingTiles(tileX, tileY));
            return contiguousTiles.Count(tile => !tile.IsAir()) >= minAmount;
        }

        /// <summary>
        /// Returns the left, right, upper and lower foreground neighbours in that order, each only
        /// if its index passes its check. The lower-side checks are strict, so column 0 and row 0
        /// are never included; for example, tileX = 1 yields no left neighbour. The grid is indexed
        /// [y, x].
        /// </summary>
        public List<Tile> GetSurroundingTiles(int tileX, int tileY)
        {
            List<Tile> neighbors = new List<Tile>();
            if (tileX - 1 > 0)
                neighbors.Add(_foregroundTiles[tileY, tileX - 1]);
            if (tileX + 1 < WORLD_GEN_WIDTH)
                neighbors.Add(_foregroundTiles[tileY, tileX + 1]);
            if (tileY - 1 > 0)
                neighbors.Add(_foregroundTiles[tileY - 1, tileX]);
            if (tileY + 1 < WORLD_GEN_HEIGHT)
                neighbors.Add(_foregroundTiles[tileY + 1, tileX]);
            return neighbors;
        }

        /// <summary>
        /// Returns the neighbour in the given direction from tiles, indexed [y, x]. With loopX the
        /// horizontal checks are skipped and the column is wrapped through MathUtils.LoopInt over
        /// WORLD_GEN_WIDTH, so a step right from the last column reads the wrapped column. Vertical
        /// checks always apply, and without loopX the strict left checks mean column 0 is never
        /// returned, as in GetSurroundingTiles.
        /// </summary>
        public Tile GetNeighborTile(Tile[,] tiles, int tileX, int tileY, TileNeighbor neighbor, bool loopX = false)
        {
            Func<int, int, Tile> getTile;
            if(loopX)
            {
                // The lambdas take (y, x) to match the array's row-then-column order.
                getTile = (y, x) => tiles[y, MathUtils.LoopInt(WORLD_GEN_WIDTH, x)];
            }
            else
            {
                getTile = (y, x) => tiles[y, x];
            }
            switch (neighbor)
            {
                case TileNeighbor.Top:
                    if (tileY - 1 > 0)
                        return getTile(tileY - 1, tileX);
                    break;
                case TileNeighbor.Right:
                    if (tileX + 1 < WORLD_GEN_WIDTH || loopX)
                        return getTile(tileY, tileX + 1);
                    break;
                case TileNeighbor.Bottom:
                    if (tileY + 1 < WORLD_GEN_HEIGHT)
                        return getTile(tileY + 1, tileX);
                    break;
                case TileNeighbor.Left:
                    if (tileX - 1 > 0 || loopX)
                        return getTile(tileY, tileX - 1);
                    break;
                case TileNeighbor.TopRight:
                    if (tileY - 1 > 0 && (tileX + 1 < WORLD_GEN_WIDTH || loopX))
                        return getTile(tileY - 1, tileX + 1);
                    break;
                case TileNeighbor.BottomRight:
                    if (tileY + 1 < WORLD_GEN_HEIGHT && (tileX + 1 < WORLD_GEN_WIDTH || loopX))
                        return getTile(tileY + 1, tileX + 1);
                    break;
                case TileNeighbor.BottomLeft:
                    if (tileY + 1 < WORLD_GEN_HEIGHT && (tileX - 1 > 0 || loopX))
                        return getTile(tileY + 1, tileX - 1);
                    break;
                case TileNeighbor.TopLeft:
                    if (tileY - 1 > 0 && (tileX - 1 > 0 || loopX))
                        return getTile(tileY - 1, tileX - 1);
                    break;
            }
            // Reached when a bounds check fails or the direction matches no case, so callers get
            // DummyTile rather than null.
            return SpaceGame.DummyTile;
        }

        /// <summary>
        /// Foreground lookup; wrapping happens only when loopX is passed as true.
        /// </summary>
        public Tile GetNeighborTile(int tileX, int tileY, TileNeighbor neighbor, bool loopX = false)
        {
            return GetNeighborTile(_foregroundTiles, tileX, tileY, neighbor, loopX);
        }

        /// <summary>
        /// Background lookup on _permanentBackgroundTiles, which never wraps horizontally.
        /// </summary>
        public Tile getNeighborBackgroundTile(int tileX, int tileY, TileNeighbor neighbor)
        {
            return GetNeighborTile(_permanentBackgroundTiles, tileX, tileY, neighbor, false);
        }

        /// <summary>
        /// Local wall-clock time, separate from game time.
        /// </summary>
        public DateTime GetTime()
        {
            return DateTime.Now;
        }
        /// <summary>
        /// Absolute gap in milliseconds, so argument order does not matter; two times 1.5 seconds
        /// apart give 1500 either way.
        /// </summary>
        public float GetTimeDiffMS(DateTime time1, DateTime time2)
        {
            return (float)Math.Abs((time1 - time2).TotalMilliseconds);
        }

        /// <summary>
        /// Elapsed game time of the current update, read from SpaceGame._curGameTime.
        /// </summary>
        public float GetTimeDeltaMS()
        {
            return (float)SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds;
        }

        /// <summary>
        /// Does nothing unless this instance is the host. Ids are applied before the item is
        /// placed. The item is then added to the chunk under its centre, registered in the item
        /// dictionary and sent to peers.
        /// </summary>
        public void ServerOnlyAddItem(InventoryItem item)
        {
            if (NetworkUtils.IsHost)
            {
                SaveHandler.ApplyItemIDRecursively(item);
                Chunk itemChunk = GetChunkAtPoint(item.GetGlobalCenter());
                if (itemChunk != null)
                {
                    itemChunk.AddItem(item);
                }
                else
                {
                    // Fallback when no chunk lies under the centre. The column is Pos.X divided by
                    // 2048, truncated and wrapped by NumChunksWidth, so Pos.X = 5000 gives column
                    // 2 before wrapping. The row is 0 at or above the top of _worldBounds, and the
                    // last row at or below its Height.
                    int chunkLocX = MathUtils.LoopInt(NumChunksWidth, (int)(item.Pos.X / 2048f));

                    int chunkLocY = -1;
                    if(item.CurGlobalCenter.Y <= _worldBounds.Y)
                    {
                        chunkLocY = 0;
                    }
                    else if (item.CurGlobalCenter.Y >= _worldBounds.Height)
                    {
                        chunkLocY = NumChunksHeight - 1;
                    }
                    itemChunk = _chunks[chunkLocY, chunkLocX];
                    itemChunk.AddItem(item);
                }
                InventoryItem.AddInventoryItemToDictionaryRecursively(item);
                SteamNetworkServer.SendNewItemToPeers(item);
            }
        }

        //Server manages item spawning and tries to protect id's
        //If they're on a client the commands are send to the server and dealt with there
        public void ManagedAddItem(InventoryItem item)
        {
            // On a client this call adds nothing to the local world.
            if(NetworkUtils.IsHost)
            {
                ServerOnlyAddItem(item);
            }
            else
            {
                SteamNetworkClient.SendNewItem(item);
            }
        }

        /// <summary>
        /// Puts the item straight into the chunk under it, on any side of the network; used while
        /// a world is generated or loaded.
        /// </summary>
        public void ForceAddItem(InventoryItem item)
        {
            // Ids are applied first, as in ServerOnlyAddItem, but here the chunk is found with
            // GetLoopedChunkAtPoint, nothing is sent to peers and no host check is made.
            SaveHandler.ApplyItemIDRecursively(item);
            Chunk itemChunk = GetLoopedChunkAtPoint(item.GetGlobalCenter());
            if (itemChunk == null)
            {
                // The fallback column is computed as in ServerOnlyAddItem; the row is 0 at or
                // above the world's top and the last row for every other position.
                int chunkLocX = MathUtils.LoopInt(NumChunksWidth, (int)(item.Pos.X / 2048f));
                int chunkLocY = item.CurGlobalCenter.Y <= _worldBounds.Y ? 0 : NumChunksHeight - 1;
                itemChunk = _chunks[chunkLocY, chunkLocX];
            }
            itemChunk.AddItem(item);
            InventoryItem.AddInventoryItemToDictionaryRecursively(item);
        }

        public void PopItemAt(float locX, float locY, InventoryItem inventoryItem)
        {
            // Default throw speed lies between 5 and 7.
            PopItemAt(locX, locY, inventoryItem, 5f, 7f);
        }

        /// <summary>
        /// Spawns the item at (locX, locY) and throws it upward, up to 45 degrees off vertical, at
        /// a speed between minVelocity and maxVelocity.
        /// </summary>
        public void PopItemAt(float locX, float locY, InventoryItem inventoryItem, float minVelocity, float maxVelocity)
        {
            // NextDouble is in [0, 1), so the angle's offset from -π/2 lies in [-π/4, π/4). A draw
            // of 0.5 gives -π/2, so VelX is 0 and VelY is -speed. A draw of 0 gives -3π/4, which
            // has a negative VelX.
            double angle = -Math.PI / 2 + (MathUtils.random.NextDouble() - 0.5) * (Math.PI / 2);
            float speed = MathUtils.RandomFloat(minVelocity, maxVelocity);
            inventoryItem.X = locX;
            inventoryItem.Y = locY;
            inventoryItem.VelX = (float)Math.Cos(angle) * speed;
            inventoryItem.VelY = (float)Math.Sin(angle) * speed;
            // Goes through ManagedAddItem, so on a client the thrown item is only sent to the
            // server.
            ManagedAddItem(inventoryItem);
        }

        public void RemoveItemFromWorld(InventoryItem inventoryItem)
        {
            // Uses the chunk the item records as current, falling back to a lookup at its centre;
            // if neither gives a chunk, the call does nothing.
            Chunk chunk = inventoryItem.CurChunk ?? GetLoopedChunkAtPoint(inventoryItem.GetGlobalCenter());
            if (chunk != null)
            {
                chunk.RemoveItemFromWorld(inventoryItem);
            }
        }

        /// <summary>
        /// The topmost item under the point among the items near it; backdrop items only count
        /// when skipBackdropItems is false.
        /// </summary>
        public InventoryItem getInventoryItemAtPoint(Vector2 mouseGlobalPoint, bool skipBackdropItems = true)
        {
            // Only the chunk under the point is searched, through its NearbyItems list.
            Chunk chunk = GetLoopedChunkAtPoint(mouseGlobalPoint);
            if (chunk == null)
            {
                return null;
            }
            List<InventoryItem> nearbyItems = chunk.NearbyItems;
            // Walking the list from its end makes later entries win where items overlap.
            for (int i = nearbyItems.Count - 1; i >= 0; i--)
            {
                InventoryItem item = nearbyItems[i];
                if (item.IsDead || !item.IsInWorld || (skipBackdropItems && item.IsBackdropItem))
                {
                    continue;
                }
                Vector2 point = mouseGlobalPoint;
                // The point is shifted by the loop offset between the item's centre and the point,
                // so an item on the other side of the horizontal wrap can still be hit.
                point.X -= DetermineLoopOffsetXFrom(item.CurGlobalCenter, point);
                if (item.IsAtPointInWorld(this, point))
                {
                    return item;
                }
            }
            return null;
        }

        public void LocalPlayerSpawnItem(float locX, float locY, string itemTypeID, float rotation = 0f, float velX = 0f, float velY = 0f, bool thrown = false)
        {
            // Builds a new item from its type id string, sets its position and velocity, and adds
            // it through ManagedAddItem, so on a client it is only sent to the server.
            InventoryItem item = InventoryItemHandler.GetNewInventoryItemByUniqueIDString(itemTypeID);
            item.X = locX;
            item.Y = locY;
            item.VelX = velX;
            item.VelY = velY;
            ManagedAddItem(item);
        }
    }
}
