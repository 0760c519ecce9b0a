/*
 * Declares the map contract: a tile grid addressed by column and row in three layers (foreground,
 * modifiable background, permanent background), plus chunk layout, world items and entities, timed
 * tile effects, terrain generation steps and a set of SpriteBatch drawing passes. Tiles can be set
 * by integer ID or as ITile objects, and many lookups also accept a Vector2 world point.
 * Generation data moves between members as int[,] grids: GenerateLoopingTerrain returns one,
 * ApplySurfaceMask edits one, and ProcessTiles takes one with a byte ore grid. The interface
 * itself imposes no call order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using SignsOfLife;
using SignsOfLife.Dialogue;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Tiles;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using Steamworks;

namespace SignsOfLife.Maps
{
    /// <summary>
    /// Declared internal, so only code in the same assembly can implement or use it; note that
    /// ITile's methods take the concrete Map, not this interface.
    /// </summary>
    internal interface IMap
    {
        /// <summary>
        /// With four arguments plus one bool, a call such as BetterExplosion(c, 5f, 3f, true) binds
        /// here with simple set to true, not to blockDestruction on the other overload.
        /// </summary>
        void BetterExplosion(Vector2 center, float power, float tileRange, bool simple = false);
        /// <summary>
        /// Both flags must be given here, blockDestruction before simple; swapping them still
        /// compiles but flips their meaning.
        /// </summary>
        void BetterExplosion(Vector2 center, float power, float tileRange, bool blockDestruction, bool simple);
        /// <summary>
        /// Has a setter, so callers may replace the whole list as well as edit its contents.
        /// </summary>
        List<StaticLightSource> StaticLightSources { get; set; }
        int MapId { get; set; }
        /// <summary>
        /// Prepare also takes two ints named for these same chunk counts, so either path can supply
        /// map dimensions.
        /// </summary>
        int NumChunksWidth { get; set; }
        int NumChunksHeight { get; set; }
        string Name { get; set; }
        string UniverseName { get; set; }
        /// <summary>
        /// GenerateLoopingTerrain takes its own seed argument instead of reading this property.
        /// </summary>
        int Seed { get; set; }
        int GroundLevelTileY { get; set; }
        Guid MapGuid { get; set; }
        /// <summary>
        /// Settable like the other properties, so the list reference itself can be swapped out.
        /// </summary>
        List<Chunk> ActiveChunks { get; set; }
        MapGenType MapGenType { get; set; }

        bool IsTileAllowLight(int tileX, int tileY);
        /// <summary>
        /// Takes only chunk counts; Initialize takes no arguments at all.
        /// </summary>
        void Prepare(int numChunksWidth, int numChunksHeight);
        void Initialize();
        bool IsTileLocWithinBounds(int tileX, int tileY);
        int GetChunkCols();
        int GetChunkRows();
        void RemoveStaticPrefab(StaticPrefab staticPrefab);
        /// <summary>
        /// The int grid has the same int[,] shape that GenerateLoopingTerrain returns and
        /// ApplySurfaceMask edits.
        /// </summary>
        void ProcessTiles(int[,] mapArray, byte[,] oreMap);
        bool IsTileOccupied(int tileX, int tileY);
        int GetNumCols();
        int GetNumRows();
        /// <summary>
        /// Looped getters exist for the foreground and modifiable background layers but not for the
        /// permanent background.
        /// </summary>
        ITile GetTileUnsafe(int tX, int tY);
        ITile GetLoopedTileUnsafe(int tX, int tY);
        ITile GetPermanentBackgroundTile(int tX, int tY);
        ITile GetModifiableBackgroundTileUnsafe(int tX, int tY);
        ITile GetLoopedModifiableBackgroundTileUnsafe(int tX, int tY);
        /// <summary>
        /// Short overload with no flip, rotation or health; the overload below defaults health to
        /// 4.
        /// </summary>
        void SetTileByID(int x, int y, int tileID, bool notifyNetwork);

        /// <summary>
        /// Health is a byte here and on ITile, so it ranges from 0 to 255.
        /// </summary>
        void SetTileByID(int x, int y, int tileID, bool isFlipped, byte rotByte, bool notifyNetwork,
            byte health = 4);

        /// <summary>
        /// Unlike SetTileSafe and SetTileUnsafe, this setter carries a notifyNetwork flag.
        /// </summary>
        void SetTile(int x, int y, ITile newTile, bool notifyNetwork);
        void ReleasePlantedSeedOnTile(int tileX, int tileY);
        void ReleaseBushOnTile(int tileX, int tileY);
        /// <summary>
        /// SetTileSafe and SetTileUnsafe have identical parameters, so only the name separates them
        /// at a call site.
        /// </summary>
        void SetTileSafe(int x, int y, ITile newTile);
        void SetTileUnsafe(int x, int y, ITile newTile);

        /// <summary>
        /// The modifiable background has only this full-argument ID setter, with no short overload.
        /// </summary>
        void SetModifiableBackgroundTileByID(int x, int y, int tileID, bool isFlipped, byte rotByte, bool notifyNetwork,
            byte health = 4);

        void SetModifiableBackgroundTile(int x, int y, ITile newTile, bool notifyNetwork);
        void SetModifiableBackgroundTileUnsafe(int x, int y, ITile newTile);
        /// <summary>
        /// The permanent background layer has only this one setter.
        /// </summary>
        void SetPermanentBackgroundTileUnsafe(int x, int y, ITile newTile);
        /// <summary>
        /// Calculate and Get versions of the highest-block query sit side by side, and
        /// CalculateHighestBlocks further down takes no column at all.
        /// </summary>
        int CalculateHighestBlock(int tileX);
        int CalculateHighestPermanentBlock(int tileX);
        /// <summary>
        /// These point lookups take a world Vector2, whereas the Get...Unsafe calls take tile
        /// coordinates.
        /// </summary>
        ITile GetTileAtPoint(Vector2 pos);
        ITile GetPermanentBackgroundTileAtPoint(Vector2 pos);
        ITile GetModifiableBackgroundTileAtPoint(Vector2 pos);
        bool IsPointWalkable(Vector2 globalPosition);
        bool IsTileWalkable(int tileX, int tileY);
        bool IsTileCrawlable(int tileX, int tileY);
        bool IsTileBackgroundBreakable(int tileX, int tileY);
        bool IsTileAllowSpawnMobOn(int tileX, int tileY);
        bool IsBackgroundTileAllowSpawnMob(int tileX, int tileY);
        bool IsTileBlockingGrab(int tileX, int tileY);
        int GetHighestBlock(int tileX);
        int GetHighestPermanentBlock(int tileX);
        bool IsGravLiftAtPoint(Vector2 pointToCheck);
        /// <summary>
        /// Effect lifetimes are int milliseconds; only ignition has a matching query,
        /// IsTileIgnited.
        /// </summary>
        void IgniteTile(int tileX, int tileY, int lifeTimeMS);
        bool IsTileIgnited(int tileX, int tileY);
        void IrradiateTile(int tileX, int tileY, int lifeTimeMS);
        /// <summary>
        /// Adds a float intensity that the other two timed effects lack.
        /// </summary>
        void CorrodeTile(int tileX, int tileY, int lifeTimeMS, float intensity);
        /// <summary>
        /// Takes float milliseconds, whereas the tile effect lifetimes take int.
        /// </summary>
        void SkipTimeForward(float timeMS);
        void AnnoyedAnts(DynamicEntity target, Vector2 location, float range);
        void Teleport(DynamicEntity entity, Vector2 location);
        void CalculateScreenGameFieldPosition(DynamicEntity playerEntity, int screenWidth, int screenHeight);
        void SettleDynamicEntity(DynamicEntity dynamicEntity);
        /// <summary>
        /// Location comes as two floats here and as a Vector2 in the precise variant.
        /// </summary>
        bool CanEntityFit(Entity entity, float locX, float locY);
        bool CanEntityFitPrecise(Entity entity, Vector2 location);
        /// <summary>
        /// The start tile is two ints here but an IntPoint in AddStaticPrefab.
        /// </summary>
        bool CanStaticPrefabFit(StaticPrefab staticPrefab, int startTileX, int startTileY);
        bool CanPlaceEntityOnGround(StaticPrefab staticPrefab, int startTileX, int startTileY);
        List<IntPoint> GetTileLocsEntityIsTouching(Entity entity);
        void BreakAndDropTileAt(int tileX, int tileY);
        void BreakAndDropBackgroundTileAt(int tileX, int tileY);
        void AddDialogBox(DialogueBox dialogueBox);
        void AddAnimatedDecal(AnimatedDecal animatedDecal);
        /// <summary>
        /// Takes the screen game field position as a Vector2.
        /// </summary>
        void UpdateParallax(GameTime gameTime, PlayerEntity playerEntity, Vector2 screenGameFieldPosition);

        void BurnTile(ITile tile, int tileX, int tileY, float speedMultiplier, float power);

        void BurnBackgroundTile(ITile tile, int tileX, int tileY, float speedMultiplier,
            float power);

        void UpdateDecals(GameTime gameTime);
        void DrawDecals(SpriteBatch spriteBatch);

        /// <summary>
        /// The three layer draws share one parameter list: render target position, render target
        /// size, then screen size.
        /// </summary>
        void DrawBehindPlayerForegroundTiles(SpriteBatch spriteBatch, float rtPosX, float rtPosY, int rtWidth,
            int rtHeight, int screenWidth, int screenHeight);

        void DrawPermanentBackground(SpriteBatch spriteBatch, float rtPosX, float rtPosY, int rtWidth, int rtHeight,
            int screenWidth, int screenHeight);

        void DrawModifiableBackground(SpriteBatch spriteBatch, float rtPosX, float rtPosY, int rtWidth, int rtHeight,
            int screenWidth, int screenHeight);

        void UpdateManualParticles(GameTime gameTime);
        void DrawManualParticlesAboveLighting(SpriteBatch spriteBatch);
        void DrawManualParticlesBelowLighting(SpriteBatch spriteBatch);

        /// <summary>
        /// Lower-case name; besides position and tint it takes a rotation in degrees and the
        /// current RenderTarget2D.
        /// </summary>
        void drawParallaxMap(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition, Color tintColor,
            float worldRotationDeg, RenderTarget2D curRenderTarget);

        void drawBurningTiles(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition);
        void DrawBackgroundFoliage(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition);
        void DrawTreeLine(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition);
        void DrawStaticPrefabs(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition);
        void DrawEntities(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition);
        void DrawEffects(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition);
        void DrawHolograms(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition);
        /// <summary>
        /// Shader-player drawing is split into a compile step and a draw step, both taking only a
        /// SpriteBatch.
        /// </summary>
        void CompileShaderPlayers(SpriteBatch spriteBatch);
        void DrawShaderPlayers(SpriteBatch spriteBatch);
        void DrawOver(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition);
        /// <summary>
        /// minAmount sets the count of connected tiles to test for.
        /// </summary>
        bool HasContiguousTiles(int tileX, int tileY, int minAmount);
        List<ITile> GetSurroundingTiles(int tileX, int tileY);

        /// <summary>
        /// This overload reads from a caller-supplied ITile grid; the next one takes no grid
        /// argument.
        /// </summary>
        ITile GetNeighborTile(ITile[,] tiles, int tileX, int tileY, TileNeighbor neighbor,
            bool loopX = false);

        ITile GetNeighborTile(int tileX, int tileY, TileNeighbor neighbor, bool loopX = false);

        /// <summary>
        /// The background neighbour lookup has no loopX option.
        /// </summary>
        ITile getNeighborBackgroundTile(int tileX, int tileY,
            TileNeighbor neighbor);

        /// <summary>
        /// Five separate ways to add an item to the world, all taking only the InventoryItem.
        /// </summary>
        void ServerOnlyAddItem(InventoryItem item);
        void ManagedAddItem(InventoryItem item);
        void AddItemFromServer(InventoryItem item);
        void PickUpItemFromWorld(InventoryItem item);
        void ForceAddItem(InventoryItem item);

        /// <summary>
        /// Pop force is given as a minimum and maximum.
        /// </summary>
        void PopItemAt(float locX, float locY, InventoryItem inventoryItem, float minForce, float maxForce);

        void RemoveItemFromWorld(InventoryItem inventoryItem);
        string GetSavePath();
        DynamicEntity GetDynamicEntityAtPoint(Vector2 globalPoint);
        InventoryItem getInventoryItemAtPoint(Vector2 mouseGlobalPoint);
        /// <summary>
        /// Has exactly the same signature as getInventoryItemAtPoint, so only the name tells them
        /// apart.
        /// </summary>
        InventoryItem getInventoryItemAtPointHackyWorkaround(Vector2 mouseGlobalPoint);
        /// <summary>
        /// Both chunk-neighbourhood queries start from a world point.
        /// </summary>
        List<Chunk> GetChunkAndSurroundingChunks(Vector2 globalPoint);
        List<InventoryItem> GetItemsInSurroundingChunks(Vector2 globalPoint);

        void AddStaticPrefab(StaticPrefab staticPrefab, IntPoint startTile);

        void AddedRespawnerToMap(StaticPrefab staticPrefab);

        StaticPrefab GetStaticPrefabAtPoint(float globalX, float globalY);
        float DetermineLoopOffsetX(Vector2 position);
        float DetermineEntityLoopOffsetX(Entity entity);
        void AddDynamicEntity(DynamicEntity dynamicEntity);
        void AddTreeBurnGraphic(Vector2 centerLocation);
        void UpdateTreeBurnGraphics(GameTime gameTime);
        void DrawTreeBurnGraphics(SpriteBatch spriteBatch);
        bool IsDay();
        bool IsNight();

        /// <summary>
        /// numSteps sets how many steps the end point is projected across.
        /// </summary>
        Vector2 DetermineDynamicEntityEndPoint(GameTime gameTime, DynamicEntity dynamicEntity,
            int numSteps);

        /// <summary>
        /// The area is given as top-left and bottom-right world positions.
        /// </summary>
        void ClearBounds(Vector2 topLeftGlobalPosition,
            Vector2 bottomRightGlobalPosition);

        /// <summary>
        /// The generation steps take no arguments apart from GenerateBackgroundData, which takes a
        /// one-dimensional height map.
        /// </summary>
        void HandleCellularAutomata();
        void GeneratePostInsert();

        void GenerateTreeLine();
        void HandleBiomeSpawning();

        void GenerateBackgroundData(int[] heightMap);
        void AddPlayer(PlayerEntity playerEntity);
        void RemovePlayer(PlayerEntity playerEntity);
        void DrawPlayers(SpriteBatch spriteBatch, GameTime gameTime, bool drawOnlyCrouching);

        void DrawPlayerWeaponEffectsUnderEntities(SpriteBatch spriteBatch);
        void DrawPlayerWeaponEffectsUnderPlayer(SpriteBatch spriteBatch);
        void DrawPlayerWeaponEffects(SpriteBatch spriteBatch);
        Chunk GetChunkAtPoint(Vector2 pos);
        /// <summary>
        /// The second parameter is a bare bool named b.
        /// </summary>
        void AddMobToWorld(LivingEntity crawlerPod, bool b);

        /// <summary>
        /// TerrainGenerator is referenced by its full namespace, which the file's using list does
        /// not include.
        /// </summary>
        int[,] GenerateLoopingTerrain(int seed, int mapWidth, int mapHeight,
            SignsOfLife.Generators.Terrain.TerrainGenerator terrainGenerator);

        /// <summary>
        /// The mask is a bool grid applied over an int tile grid.
        /// </summary>
        void ApplySurfaceMask(bool[,] surfaceMask, int[,] tileArray);
        void CalculateHighestBlocks();

        LivingEntity SearchWorldForLivingEntity(Vector2 position,
            LivingEntityType livingEntityType);
    }
}
