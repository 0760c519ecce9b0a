/*
 * Runs the opening scene of the Hephaestus map. Start searches the chunks around a fixed point for
 * the nearest bed, AGIS panel, boombox, tech dresser and material dispenser. It then plays music,
 * puts the player in bed, moves their clothes into the dresser, dispenses an apple, passes every
 * respawner on the map to the respawner scan and sets the intro flags. The AGIS panel it finds is
 * locked and kept in a field. Update counts down two seconds of game time, then has that panel
 * speak, sets a flag and unlocks it, so Start must run before Update for the greeting to happen.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Furniture;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.States;
using SignsOfLife.Utils;
using System.Collections.Generic;

namespace SignsOfLife.Cutscenes
{
    class CS_HephaestusIntro : Cutscene
    {
        PlayerEntity _playerEntity;
        Map _map;

        Vector2 _curCutsceneCameraPosition;

        /// <summary>
        /// Panel found by Start, which keeps it unusable until the delayed greeting; Update sets it
        /// back to null after greeting so the greeting fires once.
        /// </summary>
        AGISPanel _closestAGISPanel;
        /// <summary>
        /// Milliseconds of game time left before the AGIS panel greets the player; once it reaches
        /// zero or below, Update stops counting.
        /// </summary>
        int _delayUntilAGISMessage = 2000;

        public CS_HephaestusIntro(PlayerEntity playerEntity, Map map)
        {
            _playerEntity = playerEntity;
            _map = map;
        }

        public override void Start()
        {
            base.Start();

            State state = SpaceGame.GetState();
            // The wake-up overlay is only raised when the current state is a GameState; any other
            // state skips it.
            if (state is GameState)
            {
                (state as GameState)._wakeUpOverlayAlpha = 2f;
            }

            // The point the intro searches from: the map's middle column, where TG_Hephaestus
            // centres the base, 27 rows below the base's top row (64). Only this chunk and its
            // neighbours are searched for the bed, terminal, boombox, dresser and dispenser.
            Vector2 globalCenter = new Vector2(_map.GetNumCols() / 2 * 32, 2912);
            List<Chunk> chunks = _map.GetChunkAndSurroundingChunks(globalCenter);

            AGISPanel closestAGISPanel = null;
            float closestAGISPanelDistance = float.MaxValue;

            TechBed closestBed = null;
            float closestBedDistance = float.MaxValue;

            Boombox closestBoombox = null;
            float closestBoomboxDistance = float.MaxValue;

            // Each search keeps the first item found at the smallest distance, because a tie does
            // not pass the strict less-than test; chunk and item order therefore decides ties.
            foreach (Chunk chunk in chunks)
            {
                foreach (InventoryItem item in chunk.InventoryItems)
                {
                    if (item is TechBed)
                    {
                        float distance = GeomUtils.distance(globalCenter.X, globalCenter.Y, item.X, item.Y);
                        if (closestBed == null || distance < closestBedDistance)
                        {
                            closestBed = item as TechBed;
                            closestBedDistance = distance;
                        }
                    }

                    if (item is AGISPanel)
                    {
                        float distance = GeomUtils.distance(globalCenter.X, globalCenter.Y, item.X, item.Y);
                        if (closestAGISPanel == null || distance < closestAGISPanelDistance)
                        {
                            closestAGISPanel = item as AGISPanel;
                            closestAGISPanelDistance = distance;
                        }
                    }

                    // Unlike the bed and panel, the boombox is measured from the player's current
                    // centre, before the player is moved onto the bed below, and uses item centres
                    // rather than item X and Y.
                    if (item is Boombox)
                    {
                        float distance = GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter.X, SpaceGame._playerEntity.CurGlobalCenter.Y, item.CurGlobalCenter.X, item.CurGlobalCenter.Y);
                        if (closestBoombox == null || distance < closestBoomboxDistance)
                        {
                            closestBoombox = item as Boombox;
                            closestBoomboxDistance = distance;
                        }
                    }
                }
            }

            if (closestBoombox != null)
            {
                AudioHandler.PlaySongOnBoombox(closestBoombox, "song_dreams");
            }
            // The panel is disabled now and re-enabled only by Update after the countdown, so the
            // player cannot use it before it has greeted them.
            if (closestAGISPanel != null)
            {
                closestAGISPanel.CanUse = false;
            }
            _closestAGISPanel = closestAGISPanel;
            // Centres the player on the bed and lines up the bottoms of both: for a bed at X 100,
            // width 64, and a player of width 20, X becomes 100 + 32 - 10 = 122.
            if (closestBed != null)
            {
                _playerEntity.X = (closestBed.X + closestBed.Width / 2) - _playerEntity.Width / 2;
                _playerEntity.Y = (closestBed.Y + closestBed.Height) - _playerEntity.Height;
                _playerEntity.Mount(closestBed, "inBed", "inBed", "getOutBed");
            }

            // Uses the same chunks and centre as the searches above, so the dresser must be within
            // this chunk or its neighbours.
            DumpClothesInTechDresser(chunks, globalCenter);


            SP_MaterialDispenser closestMaterialDispenser = null;
            float closestMaterialDispenserDist = float.MaxValue;
            foreach (Chunk chunk in chunks)
            {
                foreach (StaticPrefab prefab in chunk.StaticPrefabs)
                {
                    if (prefab is SP_MaterialDispenser)
                    {
                        float distance = GeomUtils.distance(globalCenter.X, globalCenter.Y, prefab.GlobalCenter.X, prefab.GlobalCenter.Y);
                        if (closestMaterialDispenser == null || distance < closestMaterialDispenserDist)
                        {
                            closestMaterialDispenser = prefab as SP_MaterialDispenser;
                            closestMaterialDispenserDist = distance;
                        }
                    }
                }
            }

            // With no dispenser nearby no apple is given; otherwise exactly one apple is
            // dispensed.
            if (closestMaterialDispenser != null)
            {
                closestMaterialDispenser.DispenseItems(new List<InventoryItemType> { InventoryItemType.FRUIT_APPLE }, new List<int>() { 1 } );
            }

            // Scans every chunk of the map, not just the nearby ones, and calls the respawner scan
            // once for each respawner found.
            foreach (Chunk chunk in _map._chunks)
            {
                foreach (StaticPrefab prefab in chunk.StaticPrefabs)
                {
                    if (prefab.StaticPrefabType == StaticPrefabType.RESPAWNER)
                    {
                        SP_Respawner spRespawner = prefab as SP_Respawner;
                        _map.SetPlayerRespawnerScan(_playerEntity, spRespawner);
                    }
                }
            }

            //mark the flag for the intro map
            _playerEntity.SetFlagValue("FINISHEDHEPHAESTUSINTRO", true);
            _playerEntity.SetFlagValue("DOINGINTROMAP", true);
            _playerEntity.DoingIntroFlags = true;
        }

        /// <summary>
        /// Finds the tech dresser nearest globalCenter and moves the player's shirt, pants and
        /// shoes out of their equipment into it; with no dresser the player stays dressed.
        /// </summary>
        private void DumpClothesInTechDresser(List<Chunk> chunks, Vector2 globalCenter)
        {
            TechDresser closestTechDresser = null;
            float closestTechDresserDist = float.MaxValue;
            foreach (Chunk chunk in chunks)
            {
                foreach (InventoryItem item in chunk.InventoryItems)
                {
                    if (item is TechDresser)
                    {
                        float distance = GeomUtils.distance(globalCenter.X, globalCenter.Y, item.X, item.Y);
                        if (closestTechDresser == null || distance < closestTechDresserDist)
                        {
                            closestTechDresser = item as TechDresser;
                            closestTechDresserDist = distance;
                        }
                    }
                }
            }

            if (closestTechDresser != null)
            {
                // The three items are saved before the equipment slots are cleared, so each one
                // ends up only in the dresser.
                InventoryItem dumpShirt = SpaceGame._playerEntity.Equipment.Shirt;
                InventoryItem dumpPants = SpaceGame._playerEntity.Equipment.Pants;
                InventoryItem dumpShoes = SpaceGame._playerEntity.Equipment.Shoes;
                SpaceGame._playerEntity.Equipment.Shirt = null;
                SpaceGame._playerEntity.Equipment.Pants = null;
                SpaceGame._playerEntity.Equipment.Shoes = null;

                // Each item gets a random X spread across the full width of the dresser's item
                // area, with room left for the item's own width.
                Rectangle bounds = closestTechDresser.GetContainerUI().ItemBounds;
                if (dumpShirt != null)
                {
                    dumpShirt.LocalX = bounds.X + MathUtils.random.Next(bounds.Width - dumpShirt.Width);
                    // Vertical ranges grow per item: with an area height of 200, the shirt lands
                    // in 0 to 49, the pants in 0 to 99 and the shoes in 0 to 149 below the top of
                    // the area.
                    dumpShirt.LocalY = bounds.Y + MathUtils.random.Next(bounds.Height / 4);
                    closestTechDresser.GetContainerUI().AddItemRandom(dumpShirt, false);
                    // CanDelete is cleared after the item is added, so these clothes cannot be
                    // deleted from the dresser.
                    dumpShirt.CanDelete = false;
                }
                if (dumpPants != null)
                {
                    dumpPants.LocalX = bounds.X + MathUtils.random.Next(bounds.Width - dumpPants.Width);
                    dumpPants.LocalY = bounds.Y + MathUtils.random.Next(bounds.Height / 4 * 2);
                    closestTechDresser.GetContainerUI().AddItemRandom(dumpPants, false);
                    dumpPants.CanDelete = false;
                }
                if (dumpShoes != null)
                {
                    dumpShoes.LocalX = bounds.X + MathUtils.random.Next(bounds.Width - dumpShoes.Width);
                    dumpShoes.LocalY = bounds.Y + MathUtils.random.Next(bounds.Height / 4 * 3);
                    closestTechDresser.GetContainerUI().AddItemRandom(dumpShoes, false);
                    dumpShoes.CanDelete = false;
                }

                Chunk curChunk = closestTechDresser.CurChunk;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (_delayUntilAGISMessage > 0)
            {
                // Subtracts the frame's millisecond component; at about 16 ms per frame the 2000
                // ms delay runs out after roughly 125 frames.
                _delayUntilAGISMessage -= gameTime.ElapsedGameTime.Milliseconds;
                if (_delayUntilAGISMessage <= 0)
                {
                    // If Start found no panel, the countdown still runs out but nothing is said
                    // and no flag is set.
                    if (_closestAGISPanel != null)
                    {
                        _closestAGISPanel.SayDialogue(301);
                        _playerEntity.SetFlagValue("AGISPANELSAIDHELLO", true);
                        _closestAGISPanel.CanUse = true;
                        _closestAGISPanel = null;
                    }
                }
            }
        }
    }
}
