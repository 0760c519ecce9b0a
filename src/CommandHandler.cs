/*
 * Turns chat-style slash commands into direct debug, cheat, editing and emote actions on the
 * running game. HandleCommand splits the text on spaces, upper-cases the first token and tests it
 * against a long chain of exact command literals; the matching branch reads or changes the shared
 * static game objects in SpaceGame (_playerEntity, _map, _hud and others) and often the world
 * point under the mouse. Area-editing commands read the start and end tiles held by a
 * SelectUtilityTool in the player's hand. Teleporting, time of day and item spawning go to
 * separate helpers, and /TESTALLPREFABS calls a prefab layout routine. Every path returns true
 * except a /LOADWORLD that finds its map, which returns false after handing control to a map
 * loading state.
 */
using ProjectMercury.Controllers;
using Microsoft.Xna.Framework;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Lidgren.Network;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using log4net;
using SignsOfLife.States;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Entities.Items.HeldItems.Guns;
using SignsOfLife.Entities.Items.HeldItems.Guns.Projectiles;
using SignsOfLife.XML;
using SignsOfLife.Utils;
using SignsOfLife.Crafting;
using SignsOfLife.UI;
using SignsOfLife.Maps;
using SignsOfLife.IO;
using SignsOfLife.Background;
using SignsOfLife.Tiles;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Flora;
using SignsOfLife.Entities.Items.HeldItems.BuildUtilityTools;
using SignsOfLife.Entities.Items.HeldItems.Consumables;
using SignsOfLife.UI.Containers;
using SignsOfLife.Particles;
using SignsOfLife.Steam;
using SignsOfLife.Network;
using SignsOfLife.Generators;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Prefabs;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Entities.Items.Weapons;
using SignsOfLife.Entities.Items.HeldItems.Xenoid;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Entities.Vehicles;
using SignsOfLife.Types;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.Entities.Items.Furniture;
using FontStashSharp;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.NPCs;
using SignsOfLife.Entities.Items.Furniture.Tech;
using SignsOfLife.Entities.Items.Blueprints;
using Blueprint = SignsOfLife.Entities.Items.Blueprints.Blueprint;
using SignsOfLife.Entities.Items.HeldItems.Gadgets;
using SignsOfLife.Audio;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.HeldItems.Guns;
using TiledSharp;
using SignsOfLife.Entities.Items.Materials.Ores;
using SignsOfLife.Entities.Plants;

namespace SignsOfLife
{
    /// <summary>
    /// Static command dispatcher with no per-instance state; its results show up only as side
    /// effects on the global game objects and the one static particle field.
    /// </summary>
    class CommandHandler
    {     
        /// <summary>
        /// Set by /LOADPARTICLE to the effect it loads; the same instance is handed to
        /// ParticleHandler.AddEffect. It stays null until that command has run.
        /// </summary>
        public static ProjectMercury.ParticleEffect LoadedParticleEffect;

        private static byte[] tempByteArray;

        /// <summary>
        /// Places one prefab of each StaticPrefabType id from minId up to but not including maxId
        /// into the current map, packing them left to right in rows measured in tiles. Each row is
        /// as tall as its tallest prefab, and rows are separated by 10 empty tiles. An exception
        /// for one id is logged to the console and the loop goes on to the next id.
        /// </summary>
        private static void TestAllPrefabs()
        {
            // The ids are cast straight to StaticPrefabType, so values with no matching enum
            // member still reach the factory; a null result is skipped below.
            int minId = 0;
            int maxId = 301;

            int perRow = 0;
            int x = 0;

            // Placement starts at tile row 10. h holds the height of the tallest prefab placed so
            // far in the current row and sets how far down the next row starts.
            int y = 10;
            int h = 0;

            // Row width limit in tiles, taken from the map's column count.
            int w = SpaceGame._map.GetNumCols();

            for (int k = minId; k < maxId; k++)
            {
                StaticPrefabType staticPrefabTypeToTest = (StaticPrefabType)k;

                try
                {
                    StaticPrefab staticPrefab = StaticPrefabHandler.GetNewStaticPrefabByStaticPrefabType(staticPrefabTypeToTest);
                    if (staticPrefab != null)
                    {
                        // The test uses >=, so a prefab that would end exactly at the map width
                        // also wraps. With w = 100 and widths 40, 40, 30: the first goes at x 0,
                        // the second at x 40 (40 + 40 = 80 < 100), and the third wraps because 80
                        // + 30 = 110. The new row starts at y = 10 + tallest height + 10.
                        if (x + staticPrefab.TileWidth >= w)
                        {
                            x = 0;
                            // The row advance uses the old h, so h must be reset only after this
                            // line.
                            y += h + 10;
                            h = 0;
                        }

                        SpaceGame._map.AddStaticPrefab(staticPrefab, new IntPoint(x, y));

                        // x and h are updated only after AddStaticPrefab returns. A prefab that
                        // throws during placement therefore takes no room in the row.
                        x += staticPrefab.TileWidth;
                        if (staticPrefab.TileHeight > h)
                        {
                            h = staticPrefab.TileHeight;
                        }
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine("failed on id" + k.ToString());
                }
            }
        }

        /// <summary>
        /// Dispatches one command string. Only the first token is upper-cased; the arguments keep
        /// their case and are read by index from splitMessage. Unknown commands do nothing and
        /// return true. The only false return is a /LOADWORLD that has switched to a loading state.
        /// Many branches index splitMessage[1] or cast the held item without checking first, so
        /// their exceptions reach the caller.
        /// </summary>
        public static bool HandleCommand(string command)
        {
            PlayerEntity player = SpaceGame._playerEntity;

            // Splitting on a single space keeps empty tokens. "/tp  5 6" gives ["/tp", "", "5",
            // "6"], so arguments move by one index when spaces repeat.
            string[] splitMessage = command.Split(' ');
            string firstCommand = splitMessage[0].ToUpper();

            // The two override flags are always set as a pair. POWERON and POWEROFF each clear the
            // other flag, and RESETPOWEROVERRIDE clears both.
            if (firstCommand == "/POWERON")
            {
                Map.OverridePowerOn = true;
                Map.OverridePowerOff = false;
            }
            else if (firstCommand == "/POWEROFF")
            {
                Map.OverridePowerOn = false;
                Map.OverridePowerOff = true;
            }
            else if (firstCommand == "/RESETPOWEROVERRIDE")
            {
                Map.OverridePowerOn = false;
                Map.OverridePowerOff = false;
            }
            else if (firstCommand == "/TIME")
            {
                HandleCommand_Time(splitMessage);
            }
            else if (firstCommand == "/TESTALLPREFABS")
            {
                TestAllPrefabs();
            }
            else if (firstCommand == "/TP" || firstCommand == "/TELEPORT")
            {
                HandleCommand_TeleportTo(splitMessage);
            }
            else if (firstCommand == "/HEAL")
            {
                // These stat commands set current values to the player's matching maximum or to
                // the fullness ends 1.0 and 0.0.
                SpaceGame._playerEntity.Health = SpaceGame._playerEntity.MaxHealth;
            }
            else if (firstCommand == "/ENERGY")
            {
                SpaceGame._playerEntity.Energy = SpaceGame._playerEntity.MaxEnergy;
            }
            else if (firstCommand == "/ALIENENERGY")
            {
                SpaceGame._playerEntity.AlienEnergy = SpaceGame._playerEntity.MaxAlienEnergy;
            }
            else if (firstCommand == "/GIVEMAXALIENENERGY")
            {
                // Increments EarnedAlienEnergy by one per call instead of filling the pool as
                // /ALIENENERGY does.
                SpaceGame._playerEntity.EarnedAlienEnergy++;
            }
            else if (firstCommand == "/FULL")
            {
                SpaceGame._playerEntity.FullnessPercent = 1.0f;
            }
            else if (firstCommand == "/HUNGRY")
            {
                SpaceGame._playerEntity.FullnessPercent = 0.0f;
            }
            else if (firstCommand == "/CREATIVE" || firstCommand == "/C")
            {
                // Toggles creative mode on the HUD, then recomputes the button holder positions
                // straight after.
                NewHUD.ToggleCreative();
                NewHUD.CalculateButtonHolderPositions();
            }
            else if (firstCommand == "/DEVCRASH")
            {
                // Integer division by the zero in all throws DivideByZeroException, which leaves
                // HandleCommand and reaches its caller.
                int all = 0;

                Logger.Echo("Fart: " + (10 / all).ToString());
            }
            else if (firstCommand == "/GROWTHSTATE")
            {
                // The argument is cast to GrowthState and applied to every ConsumableLettuce among
                // the items near the player's chunk. Int32.Parse throws on a non-numeric argument,
                // and nothing here catches it.
                if (splitMessage.Length > 1)
                {
                    int intTest = Int32.Parse(splitMessage[1]);

                    foreach (InventoryItem inventoryItem in player.CurChunk.NearbyItems)
                    {
                        if (inventoryItem is ConsumableLettuce)
                        {
                            (inventoryItem as ConsumableLettuce).SetGrowthState((GrowthState)intTest, true);
                        }
                    }
                }
            }
            else if (firstCommand == "/FART")
            {
                // Writes every InventoryItemType name to the console, then one sample enum value
                // converted with ToString.
                string[] names = Enum.GetNames(typeof(InventoryItemType));
                for (int i = 0; i < names.Length; i++)
                {
                    Console.WriteLine(names[i]);
                }
                var docId = "EnumToString: ";
                var docValue = InventoryItemType.ACCESS_CARD;
                Console.WriteLine(docId + docValue.ToString());
            }
            else if (firstCommand == "/CLEARNEARBYTARGETS")
            {
                foreach (LivingEntity mob in SpaceGame._playerEntity.CurChunk.NearbyMobs)
                {
                    mob.Target = null;
                }
            }
            else if (firstCommand == "/SPAWNCRAWLER")
            {
                // Calls AttemptSpawnMob near the player's center again and again until it returns
                // true. The command does not return until a spawn succeeds.
                bool successfulSpawn = false;
                while (!successfulSpawn)
                {
                    successfulSpawn = SpaceGame._map.MobSpawnHandler.AttemptSpawnMob(SpaceGame._playerEntity.CurGlobalCenter, SpaceGame._map, SpaceGame._map.WorldGenDetails, true);
                }
            }
            else if (firstCommand == "/SAVE")
            {
                // TryForceSave only queues the save; the chat line reports whether it was accepted
                // or refused because the database is busy.
                if (SaveHandler.TryForceSave())
                {
                    SpaceGame._hud.AddChatLine("Performing save next update.");
                }
                else
                {
                    SpaceGame._hud.AddChatLine("Forced save could not procede, the database is currently in use");
                }
            }
            else if (firstCommand == "/MARK")
            {
                // Calls Mark with the player on every XenoidLocationMarker in the main inventory,
                // so several markers are all marked at once.
                foreach (InventoryItem inventoryItem in SpaceGame._playerEntity.GetInventory().Contents)
                {
                    if (inventoryItem is XenoidLocationMarker)
                    {
                        (inventoryItem as XenoidLocationMarker).Mark(SpaceGame._playerEntity);
                    }
                }
            }
            else if (firstCommand == "/GENANDWARP")
            {
                // Only raises a flag on the current GameState; the generate-and-warp work happens
                // later, wherever that flag is read. Nothing happens when the active state is not
                // a GameState.
                GameState containersTestState = (SpaceGame.GetState() as GameState);
                if (containersTestState != null)
                {
                    containersTestState._queuedGenerateAndWarpToBauble = true;
                }
            }
            else if (firstCommand == "/CHARMAP")
            {
                // /CHARMAP, /CLEARCHARMAP, /ANIMTEST and /LAYEGG all act on every
                // BUFFMECHINGTON_MK2 among the mobs near the player's chunk, not only the closest
                // one.
                foreach (LivingEntity mob in SpaceGame._playerEntity.CurChunk.NearbyMobs)
                {
                    if (mob.LivingEntityType == LivingEntityType.BUFFMECHINGTON_MK2)
                    {
                        (mob as BuffMechingtonMk2).SetDamageState();
                    }
                }
            }
            else if (firstCommand == "/CLEARCHARMAP")
            {
                foreach (LivingEntity mob in SpaceGame._playerEntity.CurChunk.NearbyMobs)
                {
                    if (mob.LivingEntityType == LivingEntityType.BUFFMECHINGTON_MK2)
                    {
                        (mob as BuffMechingtonMk2).ClearCharmap();
                    }
                }
            }
            else if (firstCommand == "/ANIMTEST")
            {
                foreach (LivingEntity mob in SpaceGame._playerEntity.CurChunk.NearbyMobs)
                {
                    if (mob.LivingEntityType == LivingEntityType.BUFFMECHINGTON_MK2)
                    {
                        (mob as BuffMechingtonMk2).PerformAction(LivingEntityAction.LAND, 2500, 2500);
                    }
                }
            }
            else if (firstCommand == "/SHAKE")
            {
                // Screen shake with two float parameters, 12 and 10000.
                CameraHandler.ShakeScreen(12.0f, 10000.0f);
            }            
            else if (firstCommand == "/PTEST")
            {
                // Plays the tree fall dust effect once at the player's center, drawn under
                // lighting.
                ParticleHandler.TriggerManagedOnce("ParticleEffects/tree_fall_dust", SpaceGame._playerEntity.CurGlobalCenter, ParticleDepth.UNDER_LIGHTING);
            }
            else if (firstCommand == "/SMASH")
            {
                SpaceGame._playerEntity.Smash();
            }
            else if (firstCommand == "/BINDCAPSULESPELL")
            {
                // Takes the spell type as an integer id from the first argument and binds a new
                // spell of that type to the held item after casting it to XenoidCapsule.
                SpellType spellType = (SpellType)int.Parse(splitMessage[1]);

                (SpaceGame._playerEntity.HeldItem as XenoidCapsule).BindSpell(Spell.GetNewSpellBySpellType(spellType));
            }
            else if (firstCommand == "/WIND")
            {
                // Both wind commands set WindDirection to -1; they differ only in WindBlowing.
                SpaceGame._playerEntity._map.Weather.WindBlowing = true;
                SpaceGame._playerEntity._map.Weather.WindDirection = -1;
            }
            else if (firstCommand == "/NOWIND")
            {
                SpaceGame._playerEntity._map.Weather.WindBlowing = false;
                SpaceGame._playerEntity._map.Weather.WindDirection = -1;
            }
            else if (firstCommand == "/TESTSAYQUIET")
            {
                SpaceGame._playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_NORMAL, "HI", 1.0f);
            }
            else if (firstCommand == "/PROJ")
            {
                // The projectile is looked up by the hashed int of its string id, the same hashing
                // SpawnItem uses for item names. It is placed 100 units above the player's center,
                // given velocity (10, 0), and added as a top projectile on the player's map.
                LoadedProjectile proj = Config.GetNewLoadedProjectile(StringUtils.GetHashedIntFromString("sol.bustnut_shrapnel"));
                proj.Pos = SpaceGame._playerEntity.CurGlobalCenter + new Vector2(0, -100);
                proj.Velocity = new Vector2(10, 0);
                EntityHandler.AddTopProjectile(SpaceGame._playerEntity._map, proj);
            }
            else if (firstCommand == "/COUNT")
            {
                SpaceGame._playerEntity.GetInventory().PrintCounted();
            }
            else if (firstCommand == "/AFRUIT")
            {
                Vector2 globalMousePos = GameInput.GetGlobalMousePosition();
                // The plant found at the mouse point is not kept, so this branch has no effect
                // beyond the lookup itself.
                SpaceGame._playerEntity._map.GetSpriterPlantAtPoint(globalMousePos, false);
            }
            else if (firstCommand == "/SPTEST")
            {
                ParticleHandler.PlaySpriterFX(SpaceGame._playerEntity._map, "sol.bee_sting", SpaceGame._playerEntity);
            }
            else if (firstCommand == "/STREE")
            {
                // Creates flora from the id in the first argument, centered on the player
                // horizontally. Any exception, including a missing argument, is swallowed and
                // nothing is created.
                try
                {
                    string treeId = splitMessage[1];
                    // Y + Height - 1 is the lowest pixel row still inside the player, so the flora
                    // is anchored at the player's feet.
                    SpaceGame._playerEntity._map.CreateFlora(treeId, SpaceGame._playerEntity.CurGlobalCenter.X, SpaceGame._playerEntity.Y + SpaceGame._playerEntity.Height - 1, 1.0f);
                }
                catch (Exception)
                {

                }
            }
            else if (firstCommand == "/LABELPREFAB")
            {
                // Finds the chunk under the mouse, then takes the first prefab in that chunk's
                // nearby list whose simple bounds contain the mouse point. Later overlapping
                // prefabs are ignored.
                Vector2 mousePos = GameInput.GetGlobalMousePosition();
                Chunk curChunk = SpaceGame._playerEntity._map.GetChunkAtPoint(mousePos);
                if (curChunk != null)
                {
                    StaticPrefab foundPrefab = null;

                    foreach (StaticPrefab prefab in curChunk.NearbyStaticPrefabs)
                    {
                        if (prefab.IsWithinSimpleBounds(mousePos, 0))
                        {
                            foundPrefab = prefab;
                            break;
                        }
                    }

                    if (foundPrefab != null)
                    {
                        foundPrefab.Label = splitMessage[1];
                    }
                }
            }
            else if (firstCommand == "/SPAWN")
            {
                // Refused while connected to a remote server. The entity type is resolved from the
                // first argument, and a null result means nothing is spawned.
                if (!NetworkUtils.IsConnectedToRemoteServer && splitMessage.Length > 1)
                {
                    string inputString = splitMessage[1];

                    LivingEntity targetTypeEntity = LivingEntity.CreateNew(LivingEntity.GetLivingEntityTypeByName(inputString));
                    // ARMOREDXENOID is compared after upper-casing the input; it spawns whatever
                    // type the name resolves to and switches it to armored if that entity is a
                    // Xenoid.
                    if (targetTypeEntity != null && inputString.ToUpper() == "ARMOREDXENOID")
                    {
                        Xenoid xenoidTest = (targetTypeEntity as Xenoid);
                        if (xenoidTest != null)
                        {
                            xenoidTest.SetArmored(true);
                        }
                    }

                    if (targetTypeEntity != null)
                    {
                        // The mob is centered on the player, bottom edges aligned, then moved 25
                        // units left. Example: player X 1000 and width 30, mob width 40 gives 1000
                        // + 15 - 20 = 995, then 970.
                        targetTypeEntity.X = SpaceGame._playerEntity.X + (SpaceGame._playerEntity.Width / 2) - (targetTypeEntity.Width / 2);
                        targetTypeEntity.Y = SpaceGame._playerEntity.Y + SpaceGame._playerEntity.Height - targetTypeEntity.Height;
                        targetTypeEntity.X -= 25;
                        SpaceGame._playerEntity._map.AddMobToWorld(targetTypeEntity, true);
                    }
                }                
            }
            else if (firstCommand == "/MAKECAPTAIN")
            {
                // Nearest-match search. The null check on targetWorker makes the first worker win
                // even before minDist has shrunk, and later ones replace it only when strictly
                // closer.
                float minDist = float.MaxValue;
                LivingEntity targetWorker = null;

                foreach (LivingEntity curMob in SpaceGame._playerEntity.CurChunk.NearbyMobs)
                {
                    if (curMob.LivingEntityType == LivingEntityType.PIONEER_MAINTENANCE_WORKER)
                    {
                        float candidateDist = GeomUtils.distance(curMob.CurGlobalCenter, SpaceGame._playerEntity.CurGlobalCenter);
                        if (targetWorker == null || candidateDist < minDist)
                        {
                            targetWorker = curMob;
                            minDist = candidateDist;
                        }
                    }
                }

                if (targetWorker != null)
                {
                    (targetWorker as PioneerMaintenanceWorker)._isCaptain = true;
                }
            }
            else if (firstCommand == "/SPAWNALIENPOD")
            {
                // Despite its name, this point is the player's center, not the mouse.
                Vector2 globalMousePos = SpaceGame._playerEntity.CurGlobalCenter;
                XenoidDeploymentPod pod = new XenoidDeploymentPod(SpaceGame._playerEntity._map, Vector2.Zero);
                IntPoint targetLoc = Map.GetTileLocAtPoint(globalMousePos);
                // The pod's tile is 8 columns left and 20 rows above the player's tile, then
                // converted at 32 units per tile. Player tile (100, 50) gives tile (92, 30) and
                // position (2944, 960).
                int x = targetLoc.X - 2;
                int y = targetLoc.Y - 20;
                x = x - 6;
                Vector2 targetPos = new Vector2(x * 32, y * 32);
                pod.Pos = targetPos;
                // The pod is registered only by adding it to the map's _escapePods list; no other
                // setup is done here.
                SpaceGame._playerEntity._map._escapePods.Add(pod);
            }
            else if (firstCommand == "/REPLACE")
            {
                // Needs exactly two arguments: splitMessage[1] is the tile id to look for and
                // splitMessage[2] the id written in its place. Any exception, such as a held item
                // that is not a SelectUtilityTool or an unparsable id, is swallowed by the empty
                // catch.
                if (splitMessage.Length == 3)
                {
                    try
                    {
                        Map map = SpaceGame._playerEntity.Map;

                        SelectUtilityTool selectUtilityTool = (SpaceGame._playerEntity.HeldItem as SelectUtilityTool);
                        IntPoint? _startSelection = selectUtilityTool._startSelection;
                        IntPoint? _endSelection = selectUtilityTool._endSelection;

                        int replacementTileId = Convert.ToInt32(splitMessage[1], CultureInfo.InvariantCulture);
                        int tileIdWithTarget = Convert.ToInt32(splitMessage[2], CultureInfo.InvariantCulture);

                        // Both loops run from the start tile to the end tile inclusive. If a start
                        // coordinate is greater than the end one on an axis, the body never runs
                        // on that axis.
                        for (int y = _startSelection.Y(); y <= _endSelection.Y(); y++)
                        {
                            for (int x = _startSelection.X(); x <= _endSelection.X(); x++)
                            {
                                Tile targetTile = map.GetTileUnsafe(x, y);

                                // Air tiles never match, even if their TileID equals the searched
                                // id.
                                if (!targetTile.IsAir() && targetTile.TileID == replacementTileId)
                                {
                                    Tile newTile = TileHandler.GetNewTileByID(tileIdWithTarget);

                                    // Rotation and flip are copied so that the new tile keeps the
                                    // old tile's orientation.
                                    newTile.RotByte = targetTile.RotByte;
                                    newTile.Flipped = targetTile.Flipped;

                                    map.SetTile(x, y, newTile, true);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if (firstCommand == "/KILLMOB")
            {
                // Marks every nearby mob under the mouse as dead; several overlapping mobs all
                // die.
                foreach (LivingEntity mob in SpaceGame._playerEntity.CurChunk.NearbyMobs)
                {
                    if (mob.IsAtPointSemiOptimized(GameInput.GetGlobalMousePosition()))
                    {
                        mob.IsDead = true;
                    }
                }
            }
            else if (firstCommand == "/BOOMBOX")
            {
                // Looks for the closest boombox, whether a Boombox item near the player or the
                // boombox carried by a MECHINGTON_EGG mob. Plays a fixed song on whichever is
                // nearest.
                float minDist = float.MaxValue;
                Boombox closestBoombox = null;

                foreach (InventoryItem inventoryItem in SpaceGame._playerEntity.CurChunk.NearbyItems)
                {
                    if (inventoryItem is Boombox)
                    {
                        float curItemDist = GeomUtils.distance(inventoryItem.CurGlobalCenter.X, inventoryItem.CurGlobalCenter.Y, SpaceGame._playerEntity.CurGlobalCenter.X, SpaceGame._playerEntity.CurGlobalCenter.Y);

                        if (closestBoombox == null || curItemDist < minDist)
                        {
                            closestBoombox = inventoryItem as Boombox;
                            minDist = curItemDist;
                        }
                    }
                }

                // The egg search keeps the same minDist as the item search, so an egg replaces the
                // item only when it is strictly closer than the nearest boombox item.
                foreach (LivingEntity mob in SpaceGame._playerEntity.CurChunk.NearbyMobs)
                {
                    if (mob.LivingEntityType == LivingEntityType.MECHINGTON_EGG)
                    {
                        MechingtonEgg eggMob = mob as MechingtonEgg;
                        float candidateDist = GeomUtils.distance(mob.CurGlobalCenter.X, mob.CurGlobalCenter.Y, SpaceGame._playerEntity.CurGlobalCenter.X, SpaceGame._playerEntity.CurGlobalCenter.Y);

                        if (closestBoombox == null || candidateDist < minDist)
                        {
                            closestBoombox = eggMob.MyBoombox;
                            minDist = candidateDist;
                        }
                    }
                }

                if (closestBoombox != null)
                {
                    AudioHandler.PlaySongOnBoombox(closestBoombox, "HopeIsNotLost-SynthKid");
                }
            }
            else if (firstCommand == "/SWITCHPOLE")
            {
                // Flips whether the held item counts as in front of the player. A null held item
                // makes this throw.
                SpaceGame._playerEntity.HeldItem._inFrontOfPlayer = !SpaceGame._playerEntity.HeldItem._inFrontOfPlayer;
            }
            else if (firstCommand == "/TREETEST")
            {
                // Logs the count of new trees near the player's chunk. Also dumps WristLaser debug
                // output when one is held.
                int numTrees = player.CurChunk.NearbyNewTrees.Count;

                Logger.WriteLine("TREE DEBUG: Num Nearby Trees: " + numTrees);

                if (SpaceGame._playerEntity.HeldItem != null && SpaceGame._playerEntity.HeldItem is WristLaser)
                {
                    (SpaceGame._playerEntity.HeldItem as WristLaser).OutputDebugInfo();
                }
            }
            else if (firstCommand == "/GETY")
            {
                // Echoes the tile row of the player's center: center Y divided by 32 and
                // truncated. Y 1000 gives row 31.
                Logger.Echo(((int)(SpaceGame._playerEntity.CurGlobalCenter.Y / 32)).ToString());
            }
            else if (firstCommand == "/OPENKEYITEMS")
            {
                // Revives the key item pouch UI by clearing IsDead before it is re-added to the
                // HUD. The open sound depends on the container's sound type; other types play
                // nothing.
                SpaceGame._playerEntity._keyItemPouch.GetContainerUI().IsDead = false;

                switch (SpaceGame._playerEntity._keyItemPouch.GetContainerUI()._containerSoundType)
                {
                    case ContainerSoundType.SOFT:
                        AudioHandler.PlaySoundFX("inventory_rustle");
                        break;
                    case ContainerSoundType.HARD:
                        AudioHandler.PlaySoundFX("rigid_container_open");
                        break;
                }

                SpaceGame._hud.AddTempUIElement(SpaceGame._playerEntity._keyItemPouch.GetContainerUI());

                // The menu is toggled only when it is closed, so running the command while the
                // menu is open leaves the menu open.
                if (!SpaceGame._playerEntity.IsMenuOpen)
                {
                    GameInput.toggleMenu(SpaceGame._playerEntity);
                }

                Container containerTest = SpaceGame._playerEntity._keyItemPouch.GetContainerUI();
                // Centers the container on screen. With a screen width of 1920 and a container
                // width of 400, X becomes 960 - 200 = 760.
                containerTest.X = SpaceGame.SCREEN_WIDTH / 2 - containerTest.Width / 2;
                containerTest.Y = SpaceGame.SCREEN_HEIGHT / 2 - containerTest.Height / 2;
            }
            else if (firstCommand == "/DIR")
            {
                // Echoes the name of each item in the main inventory, one line per item.
                foreach (InventoryItem inventoryItem in SpaceGame._playerEntity._inventory.Contents)
                {
                    Logger.Echo(inventoryItem.Name);
                }
            }
            else if (firstCommand == "/ORGANIZE")
            {
                SpaceGame._playerEntity._inventory.Organize();
            }
            else if (firstCommand == "/SETGATEKEY")
            {
                // Uses the static prefab under the mouse when it is an SP_HangarSecurityGate, and
                // does nothing for any other prefab or empty space.
                SP_HangarSecurityGate gate = SpaceGame._playerEntity._map.GetStaticPrefabAtPoint(GameInput.GetGlobalMousePosition().X, GameInput.GetGlobalMousePosition().Y, StaticPrefabType.NULL) as SP_HangarSecurityGate;
                if (gate != null)
                {
                    int gateKey = 0;
                    // The catch covers both a non-numeric argument and a missing one, since both
                    // throw inside the try; either case appends "Invalid index" to the chat log
                    // and leaves the gate key unchanged.
                    try
                    {
                        gateKey = Int32.Parse(splitMessage[1], CultureInfo.InvariantCulture);
                        gate._gateKey = gateKey;

                        System.Console.WriteLine("GateKey: " + gate._gateKey.ToString());
                    }
                    catch (Exception)
                    {
                        SpaceGame._hud.ChatLog += "\nInvalid index";
                    }
                }
            }
            else if (firstCommand == "/SETSIGNINDEX")
            {
                // Same lookup-and-parse pattern as /SETGATEKEY, applied to an SP_Signage. The
                // value goes into _curIndex with no range check here.
                SP_Signage sign = SpaceGame._playerEntity._map.GetStaticPrefabAtPoint(GameInput.GetGlobalMousePosition().X, GameInput.GetGlobalMousePosition().Y, StaticPrefabType.NULL) as SP_Signage;
                if (sign != null)
                {
                    int newIndex = 0;
                    try
                    {
                        newIndex = Int32.Parse(splitMessage[1], CultureInfo.InvariantCulture);
                        sign._curIndex = newIndex;
                    }
                    catch (Exception)
                    {
                        SpaceGame._hud.ChatLog += "\nInvalid index";
                    }
                }
            }
            else if (firstCommand == "/LAYEGG")
            {
                foreach (LivingEntity mob in SpaceGame._playerEntity.CurChunk.NearbyMobs)
                {
                    if (mob.LivingEntityType == LivingEntityType.BUFFMECHINGTON_MK2)
                    {
                        // The egg is laid to the right when the mob is flipped and to the left
                        // otherwise.
                        if (mob.IsFlipped)
                        {
                            mob.PerformAction(LivingEntityAction.LAY_EGG_RIGHT, 5000, 5000);
                        }
                        else
                        {
                            mob.PerformAction(LivingEntityAction.LAY_EGG_LEFT, 5000, 5000);
                        }
                    }
                }
            }
            else if (firstCommand == "/PGUARETRACT")
            {
                // The PGUA commands send RETRACT, DEPLOY or MELEE_ATTACK, with -1 for both
                // numbers, to every PIONEER_GARAGE_UTILITY_ARM near the player.
                foreach (LivingEntity mob in SpaceGame._playerEntity.CurChunk.NearbyMobs)
                {
                    if (mob.LivingEntityType == LivingEntityType.PIONEER_GARAGE_UTILITY_ARM)
                    {
                        mob.PerformAction(LivingEntityAction.RETRACT, -1, -1);
                    }
                }
            }
            else if (firstCommand == "/DEBUGCLEANUP")
            {
                // Visits every chunk of the map across both array dimensions using their real
                // lower and upper bounds. Each mob listed in a chunk's Mobs collection is marked
                // dead, not only mobs near the player.
                Chunk[,] chunks = SpaceGame._playerEntity._map._chunks;
                int maxX = chunks.GetUpperBound(0);
                int maxY = chunks.GetUpperBound(1);
                int minY = chunks.GetLowerBound(0);
                while (minY <= maxX)
                {
                    int minX = chunks.GetLowerBound(1);
                    while (minX <= maxY)
                    {
                        foreach (LivingEntity mob in chunks[minY, minX].Mobs)
                        {
                            mob.IsDead = true;
                        }
                        minX++;
                    }
                    minY++;
                }
            }
            else if (firstCommand == "/PGUAEXTEND")
            {
                foreach (LivingEntity mob in SpaceGame._playerEntity.CurChunk.NearbyMobs)
                {
                    if (mob.LivingEntityType == LivingEntityType.PIONEER_GARAGE_UTILITY_ARM)
                    {
                        mob.PerformAction(LivingEntityAction.DEPLOY, -1, -1);
                    }
                }
            }
            else if (firstCommand == "/SETFLOATING")
            {
                // Marks the inventory item lying at the mouse point as floating; nothing happens
                // if none is there.
                InventoryItem item = SpaceGame._playerEntity._map.getInventoryItemAtPoint(GameInput.GetGlobalMousePosition(), false);
                if (item != null)
                {
                    item.Floating = true;
                }
            }
            else if (firstCommand == "/PGUAMELEE")
            {
                foreach (LivingEntity mob in SpaceGame._playerEntity.CurChunk.NearbyMobs)
                {
                    if (mob.LivingEntityType == LivingEntityType.PIONEER_GARAGE_UTILITY_ARM)
                    {
                        mob.PerformAction(LivingEntityAction.MELEE_ATTACK, -1, -1);
                    }
                }
            }
            else if (firstCommand == "/REMOVEACTIVERECIPE" || firstCommand == "/RAR")
            {
                // Removes the recipe currently selected in the crafting window from that window's
                // list.
                SpaceGame._hud._craftingWindow.RemoveRecipe(SpaceGame._hud._craftingWindow._selectedRecipe);
            }
            else if (firstCommand == "/TOGGLEDROPITEMS")
            {
                // Flips a boolean flag stored on the player entity and reports the new state in
                // the chat log. /TOGGLEMOBDESTRUCTION uses the same pattern with its own flag.
                if (SpaceGame._playerEntity.GetFlagValue("NODROPITEMS"))
                {
                    SpaceGame._playerEntity.SetFlagValue("NODROPITEMS", false);
                    SpaceGame._hud.ChatLog += "\nItem drop on death ENABLED.";
                }
                else
                {
                    SpaceGame._playerEntity.SetFlagValue("NODROPITEMS", true);
                    SpaceGame._hud.ChatLog += "\nItem drop on death DISABLED.";
                }
            }
            else if (firstCommand == "/TOGGLEMOBDESTRUCTION")
            {
                if (SpaceGame._playerEntity.GetFlagValue("NOMOBDESTRUCTION"))
                {
                    SpaceGame._playerEntity.SetFlagValue("NOMOBDESTRUCTION", false);
                    SpaceGame._hud.ChatLog += "\nMob destruction ENABLED.";
                }
                else
                {
                    SpaceGame._playerEntity.SetFlagValue("NOMOBDESTRUCTION", true);
                    SpaceGame._hud.ChatLog += "\nMob destruction DISABLED.";
                }
            }
            else if (firstCommand == "/IGNORESOUND")
            {
                // Passes the first argument to AudioHandler.AddIgnoreSound unchanged, with its
                // case kept.
                if (splitMessage.Length > 1)
                {
                    AudioHandler.AddIgnoreSound(splitMessage[1]);
                }
            }
            else if (firstCommand == "/ENABLEPODDROPS" || firstCommand == "/ENABLEPODDROP")
            {
                // Pod drops are controlled by a flag on the map, not on the player, so the setting
                // belongs to the current map.
                player._map.SetFlagValue("STOP_POD_DROPS", false);
            }
            else if (firstCommand == "/DISABLEPODDROPS" || firstCommand == "/DISABLEPODDROP")
            {
                player._map.SetFlagValue("STOP_POD_DROPS", true);
            }
            else if (firstCommand == "/CRAFTINGSORTMODE")
            {
                // A missing argument returns at once. A non-numeric one reports a chat error and
                // leaves mode at -1, so the check below returns as well. Any non-negative number
                // reaches SetSortMode.
                if (splitMessage.Length <= 1)
                {
                    return true;
                }

                int mode = -1;
                try
                {
                    mode = Int32.Parse(splitMessage[1], CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    SpaceGame._hud.ChatLog += "\nInvalid sort mode, use 0, 1, or 2";
                }

                if (mode < 0)
                {
                    return true;
                }

                SpaceGame._hud._craftingWindow.SetSortMode(mode);
            }
            else if (firstCommand == "/REFRESHCREATIVE" || firstCommand == "/RC")
            {
                // The old creative container is closed before the new one is made and added to the
                // HUD. The replacement starts hidden.
                SpaceGame._creativeContainer.Close(SpaceGame._hud, true);
                SpaceGame._creativeContainer = new CreativeContainer();
                SpaceGame._hud.AddUIElement(SpaceGame._creativeContainer);
                SpaceGame._creativeContainer.Hidden = true;
            }
            else if (firstCommand == "/GHOST")
            {
                SpaceGame._playerEntity.GhostModeEnabled = !SpaceGame._playerEntity.GhostModeEnabled;
            }
            else if (firstCommand == "/DECALSELECTION")
            {
                // Requires a decal image name. The optional second argument is a light level
                // parsed with int.Parse, which throws on bad input. The decal is stamped on every
                // tile of the inclusive selection rectangle of the held SelectUtilityTool.
                if (splitMessage.Length <= 1)
                {
                    return true;
                }

                Map decalMap = SpaceGame._playerEntity.Map;
                SelectUtilityTool selectUtilityTool = (SpaceGame._playerEntity.HeldItem as SelectUtilityTool);
                IntPoint? _startSelection = selectUtilityTool._startSelection;
                IntPoint? _endSelection = selectUtilityTool._endSelection;

                string imageName = splitMessage[1];
                int lightLevel = 0;
                if (splitMessage.Length > 2)
                {
                    lightLevel = int.Parse(splitMessage[2]);
                }

                for (int y = _startSelection.Y(); y <= _endSelection.Y(); y++)
                {
                    for (int x = _startSelection.X(); x <= _endSelection.X(); x++)
                    {
                        // Each tile looks up its own chunk, so a selection that crosses chunk
                        // boundaries adds each decal to the chunk that holds that tile.
                        Chunk selectChunk = decalMap.GetChunkAtTile(x, y);

                        // The source rectangle is looked up by image name in the decal sprite
                        // sheet map; it is the same for every tile of the selection.
                        Rectangle decalRect = ContentHandler.GetCompiledRectangle(DecalTile.DecalSpriteSheetMapPath, imageName);
                        selectChunk.AddDecal(imageName, decalRect, x, y, 0, 0, Vector2.Zero, lightLevel);
                    }
                }
            }
            else if (firstCommand == "/DECAL")
            {
                // Single-tile version of /DECALSELECTION. It uses the tile under the mouse and the
                // chunk that contains the mouse point.
                if (splitMessage.Length <= 1)
                {
                    return true;
                }

                int lightLevel = 0;
                if (splitMessage.Length > 2)
                {
                    lightLevel = int.Parse(splitMessage[2]);
                }

                Map decalMap = SpaceGame._playerEntity._map;
                string imageName = splitMessage[1];
                Vector2 mousePos = GameInput.GetGlobalMousePosition();
                Chunk selectChunk = decalMap.GetChunkAtPoint(mousePos);
                IntPoint tileLocAtPoint = Map.GetTileLocAtPoint(mousePos);

                Rectangle decalRect = ContentHandler.GetCompiledRectangle(DecalTile.DecalSpriteSheetMapPath, imageName);
                selectChunk.AddDecal(imageName, decalRect, tileLocAtPoint.X, tileLocAtPoint.Y, 0, 0, Vector2.Zero, lightLevel);
            }
            else if (firstCommand == "/DECALREMOVE")
            {
                // Removes the decal on the tile under the mouse from the chunk that holds the
                // mouse point. /DECALREMOVEBULK below runs the same steps.
                Map decalMap = SpaceGame._playerEntity._map;
                Vector2 mousePos = GameInput.GetGlobalMousePosition();
                Chunk selectChunk = decalMap.GetChunkAtPoint(mousePos);
                IntPoint tileLocAtPoint = Map.GetTileLocAtPoint(mousePos);

                selectChunk.RemoveDecalTile(tileLocAtPoint.X, tileLocAtPoint.Y);
            }
            else if (firstCommand == "/DECALREMOVEBULK")
            {
                Map decalMap = SpaceGame._playerEntity._map;
                Vector2 mousePos = GameInput.GetGlobalMousePosition();
                Chunk selectChunk = decalMap.GetChunkAtPoint(mousePos);
                IntPoint tileLocAtPoint = Map.GetTileLocAtPoint(mousePos);

                selectChunk.RemoveDecalTile(tileLocAtPoint.X, tileLocAtPoint.Y);
            }
            else if (firstCommand == "/GIVEALLRECIPES")
            {
                // Adds every configured recipe the crafting window lacks. The Contains check keeps
                // an already known recipe from being added twice.
                foreach (Recipe containsTest in Config.GetRecipes())
                {
                    if (!SpaceGame._hud._craftingWindow._recipes.Contains(containsTest))
                    {
                        SpaceGame._hud._craftingWindow.AddNewRecipe(containsTest);
                    }
                }
            }
            else if (firstCommand == "/GIVERECIPE")
            {
                if (splitMessage.Length >= 2)
                {
                    // Joins all arguments with single spaces, upper-cases and trims the result,
                    // then compares it with each recipe name upper-cased. "/giverecipe iron plate"
                    // looks for "IRON PLATE", and every recipe with that name is added if missing.
                    StringBuilder recipeQuery = new StringBuilder();

                    int numParams = splitMessage.Length;
                    for (int k = 1; k < numParams; k++)
                    {
                        string param = splitMessage[k];
                        recipeQuery.Append(param).Append(" ");
                    }

                    string targetRecipeName = recipeQuery.ToString().ToUpper().Trim();
                    foreach (Recipe containsTest in Config.GetRecipes())
                    {
                        if ((containsTest.Name.ToUpper() == targetRecipeName) && !SpaceGame._hud._craftingWindow._recipes.Contains(containsTest))
                        {
                            SpaceGame._hud._craftingWindow.AddNewRecipe(containsTest);
                        }
                    }
                }
            }
            else if (firstCommand == "/GIVEALLDATAPADS")
            {
                // Adds every configured datapad text entry to the bestiary.
                foreach (DatapadTextData datapadData in Config.GetAllDatapadData())
                {
                    SpaceGame._hud._bestiary.AddDatapad(datapadData);
                }
            }
            else if (firstCommand == "/GIVEALLSTRUCTURES")
            {
                SpaceGame._hud._bestiary.AddAllStructures();
            }
            else if (firstCommand == "/GIVEALLSPELLS")
            {
                // The mnemonic key item is looked up once. With no mnemonic the loop still runs
                // but adds nothing.
                AlienMnemonic mnemonic = SpaceGame._playerEntity.GetKeyItemIfExists(InventoryItemType.ALIEN_MNEMONIC) as AlienMnemonic;
                foreach (SpellType spellType in Spell.AllSpellTypes)
                {
                    if (mnemonic != null)
                    {
                        mnemonic.AddSpell(Spell.GetNewSpellBySpellType(spellType));
                    }
                }
            }
            else if (firstCommand == "/GIVEALLSYMBOLS")
            {
                AlienMnemonic mnemonic = SpaceGame._playerEntity.GetKeyItemIfExists(InventoryItemType.ALIEN_MNEMONIC) as AlienMnemonic;
                if (mnemonic != null)
                {
                    mnemonic.AddAllSymbols();
                }
            }
            else if (firstCommand == "/GIVESPELL")
            {
                // Requires exactly one numeric argument, cast to SpellType. A parse failure is
                // swallowed, and nothing happens without a mnemonic.
                if (splitMessage.Length == 2)
                {
                    try
                    {
                        int spellId = Int32.Parse(splitMessage[1]);
                        AlienMnemonic mnemonic = SpaceGame._playerEntity.GetKeyItemIfExists(InventoryItemType.ALIEN_MNEMONIC) as AlienMnemonic;
                        if (mnemonic != null)
                        {
                            mnemonic.AddSpell(Spell.GetNewSpellBySpellType((SpellType)spellId));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if (firstCommand == "/FILLCODEX")
            {
                SpaceGame._hud._bestiary.AddAllCreatures();
            }
            else if (firstCommand == "/BESTIARYSCALE")
            {
                // Scale and offset overrides set a value and its Do flag together;
                // /REMOVEBESTIARYOVERRIDE clears only the flags and leaves the stored values.
                Bestiary.OverrideScale = float.Parse(splitMessage[1], CultureInfo.InvariantCulture);
                Bestiary.DoOverrideScale = true;
            }
            else if (firstCommand == "/BESTIARYOFFSET")
            {
                // Both floats are parsed with the invariant culture, so the decimal separator is
                // always a dot.
                float offsetX = float.Parse(splitMessage[1], CultureInfo.InvariantCulture);
                float offsetY = float.Parse(splitMessage[2], CultureInfo.InvariantCulture);

                Bestiary.OverrideOffset.X = offsetX;
                Bestiary.OverrideOffset.Y = offsetY;
                Bestiary.DoOverrideOffset = true;
            }
            else if (firstCommand == "/CLEARCYBERNETICS")
            {
                // Unequips all cybernetics first, then clears the window's equipment.
                SpaceGame._hud._cyberneticsWindow.UnequipAllCybernetics();
                SpaceGame._hud._cyberneticsWindow.ClearAllEquipment();
            }
            else if (firstCommand == "/REMOVEBESTIARYOVERRIDE")
            {
                Bestiary.DoOverrideScale = false;
                Bestiary.DoOverrideOffset = false;
            }
            else if (firstCommand == "/GRANTHELPDATA")
            {
                // The key is used exactly as typed. An unknown key returns without adding a help
                // entry.
                string helpKey = splitMessage[1];
                if (!Config.HelpDataByKeyDict.ContainsKey(helpKey))
                {
                    return true;
                }

                SpaceGame._hud._helpMenu.AddEntry(Config.HelpDataByKeyDict[helpKey], false);
            }
            else if (firstCommand == "/SAVEWORLDGEN")
            {
                // Writes the current map's world generation details to a file.
                SpaceGame._map.WorldGenDetails.SerializeToFile();
            }
            else if (firstCommand == "/CLEAR")
            {
                // Needs a held SelectUtilityTool; otherwise it returns at once.
                HeldItem heldItem = SpaceGame._playerEntity.HeldItem;
                if (heldItem == null || !(heldItem is SelectUtilityTool))
                {
                    return true;
                }

                SelectUtilityTool selectUtilityTool = (heldItem as SelectUtilityTool);
                IntPoint? _startSelection = selectUtilityTool._startSelection;
                IntPoint? _endSelection = selectUtilityTool._endSelection;

                // Each selection corner tile becomes the pixel center of that tile: tile (3, 4)
                // gives (3 * 32 + 16, 4 * 32 + 16) = (112, 144). The bounds passed to ClearBounds
                // therefore run from center to center.
                Vector2 selectTopLeft = new Vector2(_startSelection.X() * 32 + 16, _startSelection.Y() * 32 + 16);
                Vector2 selectBottomRight = new Vector2(_endSelection.X() * 32 + 16, _endSelection.Y() * 32 + 16);

                SpaceGame._playerEntity._map.ClearBounds(selectTopLeft, selectBottomRight);
            }
            else if (firstCommand == "/FINDTABLE")
            {
                // Echoes "Found" once for each TECH_TABLE item near the player.
                foreach (InventoryItem inventoryItem in SpaceGame._playerEntity.CurChunk.NearbyItems)
                {
                    if (inventoryItem.NewInventoryItemType == InventoryItemType.TECH_TABLE)
                    {
                        Logger.Echo("Found");
                    }
                }
            }
            else if (firstCommand == "/PLANTBUSH")
            {
                // Point at the bottom center of the player: center plus half the height.
                Vector2 globalPos = SpaceGame._playerEntity.CurGlobalCenter + new Vector2(0, SpaceGame._playerEntity.Height / 2);
                Chunk chunk = SpaceGame._playerEntity._map.GetChunkAtPoint(globalPos);
                BushData bushData = Background.BiomeHandler.BushDataBySeedTypeIDDict[17103];
                int bushTileX = (int)(globalPos.X / 32);
                // The extra 3 units choose the tile row under the feet when the feet sit on a tile
                // boundary. Feet at Y 320 give (320 + 3) / 32 = 10, the row starting at 320. Feet
                // at 316 give 9.
                int bushTileY = (int)((globalPos.Y + 3) / 32);
                // The bush is planted at the horizontal center and top edge of that tile, using
                // the bush data for seed type id 17103 and a random variant from 0 to 2 (Next's
                // upper bound is exclusive).
                SpaceGame._playerEntity._map._biome.PlantBush(SpaceGame._playerEntity._map, new Vector2((float)bushTileX * 32 + 16, (float)bushTileY * 32), bushData._id, MathUtils.random.Next(0, 3), 0, 0);
            }
            else if (firstCommand == "/NEWTREE")
            {
                // Defaults are a very large wood tree. The first argument picks the species and,
                // only when there are exactly two arguments, the second picks the size.
                // Unrecognized words keep the defaults.
                TreeSpecies treeSpecies = TreeSpecies.WOOD;
                TreeSize treeSize = TreeSize.VERYLARGE;

                if (splitMessage.Length > 1)
                {
                    switch (splitMessage[1].ToUpper())
                    {
                        case "WOOD":
                            treeSpecies = TreeSpecies.WOOD;
                            break;
                        case "RUBBER":
                            treeSpecies = TreeSpecies.RUBBER;
                            break;
                    }

                    if (splitMessage.Length == 3)
                    {
                        switch (splitMessage[2].ToUpper())
                        {
                            case "SMALL":
                                treeSize = TreeSize.SMALL;
                                break;
                            case "MEDIUM":
                                treeSize = TreeSize.MEDIUM;
                                break;
                            case "LARGE":
                                treeSize = TreeSize.LARGE;
                                break;
                            case "VERYLARGE":
                                treeSize = TreeSize.VERYLARGE;
                                break;
                        }
                    }
                }

                Chunk chunk = SpaceGame._playerEntity.CurChunk;
                // Always uses the tree data entry with key 3 whatever species is chosen. The tree
                // is generated at the player's bottom center and added to the player's current
                // chunk.
                NewTree tree = new NewTree(treeSpecies, Background.BiomeHandler.TreeDataDict[3]);
                tree.Generate(SpaceGame._playerEntity._map, SpaceGame._playerEntity.CurGlobalCenter + new Vector2(0, SpaceGame._playerEntity.Height / 2), treeSize);
                chunk.AddTree(tree);
            }
            else if (firstCommand == "/SETCONTAINEDITEM")
            {
                if (splitMessage.Length <= 1)
                {
                    return true;
                }

                // Both a parse failure and a literal -1 end in the early return below. Other
                // numbers, negative or not, are cast to InventoryItemType.
                int containedItemTypeId = -1;
                try
                {
                    containedItemTypeId = Int32.Parse(splitMessage[1], CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    containedItemTypeId = -1;
                }

                if (containedItemTypeId == -1)
                {
                    return true;
                }

                InventoryItemType containedItemType = (InventoryItemType)containedItemTypeId;

                StaticPrefab prefab = SpaceGame._playerEntity._map.GetStaticPrefabAtPoint(GameInput.GetGlobalMousePosition().X, GameInput.GetGlobalMousePosition().Y, StaticPrefabType.NULL);
                // Works only on an SP_TechItemTerminal under the mouse.
                if (prefab == null || !(prefab is SP_TechItemTerminal))
                {
                    return true;
                }

                (prefab as SP_TechItemTerminal)._containedItemType = containedItemType;
                (prefab as SP_TechItemTerminal)._containedItem = null;
                (prefab as SP_TechItemTerminal).SetState("idle", true, 0);
            }
            else if (firstCommand == "/SETLEVEL")
            {
                if (splitMessage.Length <= 1)
                {
                    return true;
                }

                // An unparsable level becomes 0 instead of cancelling, so "/setlevel x" sets level
                // 0 on a terminal under the mouse.
                int providedLevel = 0;
                try
                {
                    providedLevel = Int32.Parse(splitMessage[1], CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    providedLevel = 0;
                }

                StaticPrefab prefab = SpaceGame._playerEntity._map.GetStaticPrefabAtPoint(GameInput.GetGlobalMousePosition().X, GameInput.GetGlobalMousePosition().Y, StaticPrefabType.NULL);
                if (prefab == null || !(prefab is SP_TechItemTerminal))
                {
                    return true;
                }

                (prefab as SP_TechItemTerminal).SetLevel(providedLevel);
            }
            else if (firstCommand == "/CLOUDDENSITY")
            {
                if (splitMessage.Length <= 1)
                {
                    return true;
                }

                // An unparsable density becomes 0. The value is stored as the map's next cloud
                // density, not applied directly.
                float cloudDensity = 0;
                try
                {
                    cloudDensity = float.Parse(splitMessage[1], CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    cloudDensity = 0.0f;
                }

                SpaceGame._playerEntity._map._nextCloudDensity = cloudDensity;
            }
            else if (firstCommand == "/GIRLMODE")
            {
                // After the gender change, the player's own current skin color is set again,
                // reapplying it.
                SpaceGame._playerEntity.ChangeGender(PlayerGender.FEMALE);
                SpaceGame._playerEntity.SetSkinColor(SpaceGame._playerEntity.SkinColor);
            }
            else if (firstCommand == "/BOYMODE")
            {
                SpaceGame._playerEntity.ChangeGender(PlayerGender.MALE);
                SpaceGame._playerEntity.SetSkinColor(SpaceGame._playerEntity.SkinColor);
            }

            // A second if chain that is tested after the first one, whatever that one did. The
            // comparisons below are still evaluated when a branch above has already run.
            if (firstCommand == "/DANCE")
            {
                // The emotes blend into a named animation over 0.25.
                player._animationPlayer.TransitionToAnimation("dance", 0.25f);
            }
            else if (firstCommand == "/ROCKOUT")
            {
                player._animationPlayer.TransitionToAnimation("rockOut", 0.25f);
            }
            else if (firstCommand == "/BOW")
            {
                player._animationPlayer.TransitionToAnimation("bow", 0.25f);
            }
            else if (firstCommand == "/SALUTE")
            {
                player._animationPlayer.TransitionToAnimation("salute", 0.25f);
            }
            else if (firstCommand == "/SAVESCHEMATIC" || firstCommand == "/SS")
            {
                // Schematic save and load commands pass only the first argument as the name; the
                // save handler does the work.
                if (splitMessage.Length > 1)
                {
                    SaveHandler.SaveSchematic(splitMessage[1]);
                }
            }
            else if (firstCommand == "/WORKSHOPSAVESCHEMATIC" || firstCommand == "/WSSS")
            {
                if (splitMessage.Length > 1)
                {
                    SaveHandler.WorkshopSaveSchematic(splitMessage[1]);
                }
            }
            else if (firstCommand == "/LOADSCHEMATIC" || firstCommand == "/LS")
            {
                if (splitMessage.Length > 1)
                {
                    SaveHandler.LoadSchematic(splitMessage[1]);
                }
            }
            else if (firstCommand == "/HIDEITEM")
            {
                // Flips the held item's auto slot indexing and rebuilds the HUD slots so the
                // change shows.
                SpaceGame._playerEntity.HeldItem.AllowAutoSlotIndexing = !SpaceGame._playerEntity.HeldItem.AllowAutoSlotIndexing;
                NewHUD.CalculateSlots();
            }
            else if (firstCommand == "/DOORLEVEL")
            {
                // Cycles the door's level under the mouse through 0, 1 and 2. Level 2 becomes 3,
                // which wraps to 0.
                StaticPrefab prefab = SpaceGame._playerEntity._map.GetStaticPrefabAtPoint(GameInput.GetGlobalMousePosition().X, GameInput.GetGlobalMousePosition().Y, StaticPrefabType.NULL);
                if (prefab != null && prefab is SP_TechDoorWithPanel)
                {
                    SP_TechDoorWithPanel door = prefab as SP_TechDoorWithPanel;
                    int doorLevel = door.GetLevel();
                    doorLevel++;
                    if (doorLevel > 2)
                    {
                        doorLevel = 0;
                    }

                    door.SetLevel(doorLevel);
                }
            }
            else if (firstCommand == "/PODSTATE")
            {
                // Toggles a hangar pod bay between "disabled" and "lowered". Any state other than
                // "disabled" goes to "disabled".
                StaticPrefab prefab = SpaceGame._playerEntity._map.GetStaticPrefabAtPoint(GameInput.GetGlobalMousePosition().X, GameInput.GetGlobalMousePosition().Y, StaticPrefabType.NULL);
                if (prefab != null && prefab is SP_HephaestusHangarPodBay)
                {
                    SP_HephaestusHangarPodBay bay = prefab as SP_HephaestusHangarPodBay;
                    if (bay.State == "disabled")
                    {
                        bay.SetState("lowered", true, 0);
                    }
                    else
                    {
                        bay.SetState("disabled", true, 0);
                    }
                }
            }
            else if (firstCommand == "/LOADTMX")
            {
                if (splitMessage.Length > 1)
                {
                    string tmxMapName = splitMessage[1];
                    // The map name is looked up under the Schematics folder and loaded through
                    // SaveHandler.LoadTMX.
                    TmxMap tmxMap = new TmxMap("Schematics/" + tmxMapName);
                    SaveHandler.LoadTMX(tmxMap);
                }
            }
            else if (firstCommand == "/REMOVECHEEV")
            {
                if (splitMessage.Length > 1)
                {
                    // Achievement names are upper-cased before removal.
                    SteamHandler.RemoveAchievement(splitMessage[1].ToUpper());
                }
            }
            else if (firstCommand == "/DISABLEPOOCHEEV")
            {
                // The poo achievement block is a player flag; the enable command below clears it.
                SpaceGame._playerEntity.SetFlagValue("POOCHEEVBLOCKED", true);
                SpaceGame._hud.ChatLog += "\nPoo Achievement Blocked";
            }
            else if (firstCommand == "/ENABLEPOOCHEEV")
            {
                SpaceGame._playerEntity.SetFlagValue("POOCHEEVBLOCKED", false);
                SpaceGame._hud.ChatLog += "\nPoo Achievement Unblocked";
            }
            else if (firstCommand == "/WORKSHOPLOADSCHEMATIC" || firstCommand == "/WSLS")
            {
                if (splitMessage.Length > 1)
                {
                    SaveHandler.WorkshopLoadSchematic(splitMessage[1]);
                }
            }
            else if (firstCommand == "/LOADIMAGESCHEMATIC" || firstCommand == "/LIS")
            {
                if (splitMessage.Length > 1)
                {
                    SaveHandler.LoadImageSchematic(splitMessage[1]);
                }
            }
            else if (firstCommand == "/FILLFOREGROUND" || firstCommand == "/FILL" || firstCommand == "/FF")
            {
                // The fill and clear commands all call SaveHandler.Fill with the whole token
                // array. The second flag is true for the foreground forms, and the third is true
                // for the clear forms.
                SaveHandler.Fill(splitMessage, true, false);
            }
            else if (firstCommand == "/FILLBACKGROUND" || firstCommand == "/FB")
            {
                SaveHandler.Fill(splitMessage, false, false);
            }
            else if (firstCommand == "/CLEARFOREGROUND" || firstCommand == "/CF")
            {
                SaveHandler.Fill(splitMessage, true, true);
            }
            else if (firstCommand == "/CLEARBACKGROUND" || firstCommand == "/CB")
            {
                SaveHandler.Fill(splitMessage, false, true);
            }
            else if (firstCommand == "/DAMAGEBLOCK")
            {
                // Calls IronbackHit on each nearby SP_XenostonePlatformBlock whose center is
                // within 512 units of the player's center.
                foreach (StaticPrefab prefab in SpaceGame._playerEntity.CurChunk.NearbyStaticPrefabs)
                {
                    if (prefab is SP_XenostonePlatformBlock && GeomUtils.isWithin(prefab.X + (prefab.Width / 2), prefab.Y + (prefab.Height / 2), SpaceGame._playerEntity.CurGlobalCenter.X, SpaceGame._playerEntity.CurGlobalCenter.Y, 512))
                    {
                        (prefab as SP_XenostonePlatformBlock).IronbackHit();
                    }
                }
            }
            else if (firstCommand == "/COPPER")
            {
                // Adds a copper ore overlay to every non-air tile in a 41 by 41 tile square
                // centered on the player's tile (20 each way, inclusive), writing each tile back
                // to the map.
                int targetTileX = (int)(SpaceGame._playerEntity.CurGlobalCenter.X / 32.0f);
                int targetTileY = (int)(SpaceGame._playerEntity.CurGlobalCenter.Y / 32.0f);

                int minX = targetTileX - 20;
                int minY = targetTileY - 20;
                int maxX = targetTileX + 20;
                int maxY = targetTileY + 20;

                for (int x = minX; x <= maxX; x++)
                {
                    for (int y = minY; y <= maxY; y++)
                    {
                        Tile tile = SpaceGame._playerEntity._map.GetTileUnsafe(x, y);

                        if (!tile.IsAir())
                        {
                            tile.OverlayType = OverlayType.COPPER_ORE;
                            SpaceGame._playerEntity._map.SetTile(x, y, tile, true);
                        }
                    }
                }
            }
            else if (firstCommand == "/SETBLOCK")
            {
                if (splitMessage.Length > 1)
                {
                    // The block name is upper-cased before lookup. A null result does not stop the
                    // command: the selection is then filled with SpaceGame.DummyTile.
                    TileData tileData = Config.GetTileDataByTileName(splitMessage[1].ToUpper());
                    PlayerEntity player2 = SpaceGame._playerEntity;
                    Map map = SpaceGame._playerEntity._map;
                    HeldItem heldItem = player2.HeldItem;

                    if (!(heldItem is SelectUtilityTool))
                    {
                        SpaceGame._hud.ChatLog += "\nCan't set block unless you are using the selection tool.";
                        return true;
                    }

                    SelectUtilityTool selectUtilityTool = (heldItem as SelectUtilityTool);
                    IntPoint? _startSelection = selectUtilityTool._startSelection;
                    IntPoint? _endSelection = selectUtilityTool._endSelection;

                    // Both selection corners must be set; otherwise a chat message explains and
                    // the command returns.
                    if (!_startSelection.HasValue || !_endSelection.HasValue)
                    {
                        SpaceGame._hud.ChatLog += "\nMust use left and right selection.";
                        return true;
                    }

                    for (int x = _startSelection.X(); x <= _endSelection.X(); x++)
                    {
                        for (int y = _startSelection.Y(); y <= _endSelection.Y(); y++)
                        {
                            if (tileData != null)
                            {
                                map.SetTileByID(x, y, tileData.ID, true);
                            }
                            else
                            {
                                map.SetTile(x, y, SpaceGame.DummyTile, true);
                            }
                        }
                    }
                }
            }
            else if (firstCommand == "/SPEEDUP")
            {
                // Sets the player animation play speed to four times normal. No command here sets
                // it back.
                SpaceGame._playerEntity._animationPlayer.PlaySpeedMultiplier = 4.0f;
            }
            else if (firstCommand == "/XENOLITHPRIME")
            {
                Chunk chunk = SpaceGame._playerEntity.CurChunk;
                if (chunk != null)
                {
                    foreach (StaticPrefab prefab in chunk.NearbyStaticPrefabs)
                    {
                        // Calls SetPrime(1) on each XENOLITH near the player whose position (its X
                        // and Y, not its center) is within 800 units of the player's center.
                        if (prefab.StaticPrefabType == StaticPrefabType.XENOLITH && GeomUtils.isWithin(prefab.X, prefab.Y, SpaceGame._playerEntity.CurGlobalCenter.X, SpaceGame._playerEntity.CurGlobalCenter.Y, 800))
                        {
                            (prefab as SP_Xenolith).SetPrime(1);
                        }
                    }
                }
            }
            else if (firstCommand == "/SETCOVERING")
            {
                Map map = SpaceGame._playerEntity._map;

                IntPoint tileLocAtPoint = Map.GetTileLocAtPoint(GameInput.GetGlobalMousePosition());
                // Puts an iron ore overlay on the tile under the mouse, even when it is air, and
                // writes the tile back.
                Tile tile = map.GetTileUnsafe(tileLocAtPoint.X, tileLocAtPoint.Y);
                tile.OverlayType = OverlayType.IRON_ORE;
                map.SetTile(tileLocAtPoint.X, tileLocAtPoint.Y, tile, true);
            }
            else if (firstCommand == "/PRUNE")
            {
                Chunk chunk = SpaceGame._playerEntity.CurChunk;

                // Walks backward so that removing a bush does not shift the ones still to be
                // visited.
                for (int k = chunk.Bushes.Count - 1; k >= 0; k--)
                {
                    Bush bush = chunk.Bushes[k];
                    chunk.RemoveBush(bush);
                }
            }
            else if (firstCommand == "/DEBUGCLEAN")
            {
                // Flips the global DEBUGCLEAN switch.
                SpaceGame.DEBUGCLEAN = !SpaceGame.DEBUGCLEAN;
            }
            else if (firstCommand == "/STF")
            {
                if (splitMessage.Length > 1)
                {
                    // Minutes to skip forward. Parse failures become -1, and only values above
                    // zero skip time.
                    int minsToShift = -1;
                    try
                    {
                        minsToShift = Int32.Parse(splitMessage[1], CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        minsToShift = -1;
                    }

                    if (minsToShift > 0)
                    {
                        SpaceGame._playerEntity.Map.SkipTimeForward(minsToShift);
                    }
                }
            }
            else if (firstCommand == "/HIDECHAT")
            {
                // Flips chat visibility on the HUD.
                Hud._hideChat = !Hud._hideChat;
            }
            else if (firstCommand == "/GIVEBLOCK")
            {
                if (splitMessage.Length > 1)
                {
                    // Needs a tile id above 0 with a tile config entry, or nothing is given. A
                    // missing or unparsable amount becomes 1, and the block item is added to a
                    // random inventory slot.
                    int tileId = -1;
                    int amount = 1;

                    try
                    {
                        tileId = Int32.Parse(splitMessage[1], CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        tileId = -1;
                    }

                    if (splitMessage.Length > 2)
                    {
                        try
                        {
                            amount = Int32.Parse(splitMessage[2], CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            amount = 1;
                        }
                    }

                    if (tileId > 0)
                    {
                        TileData tileData = Config.GetTileConfigData(tileId);
                        if (tileData != null)
                        {
                            InventoryItem inventoryItem = new BlockItem(tileData);
                            inventoryItem.Amount = amount;
                            SpaceGame._playerEntity.GetInventory().AddItemRandom(inventoryItem, false);
                        }
                    }
                }
            }
            else if (firstCommand == "/LOADPARTICLE")
            {
                // Loads the named effect from ParticleEffects, logs the key/value pairs of each
                // EffectPropertiesController it has, then adds the effect to the particle handler.
                if (splitMessage.Length > 1)
                {
                    string particleName = splitMessage[1];

                    CommandHandler.LoadedParticleEffect = ContentHandler.getParticleEffect("ParticleEffects/" + particleName);

                    foreach (Controller controller in CommandHandler.LoadedParticleEffect.Controllers)
                    {
                        EffectPropertiesController propertiesController = controller as EffectPropertiesController;
                        if (propertiesController != null)
                        {
                            Logger.WriteLine("Particle \"{0}\" props:", new object[] { particleName });

                            foreach (KeyValuePair<string, string> keyValuePair in propertiesController.Properties)
                            {
                                Logger.WriteLine("{0} : {1}", new object[] { keyValuePair.Key, keyValuePair.Value });
                            }
                        }
                    }

                    ParticleHandler.AddEffect(CommandHandler.LoadedParticleEffect);
                }
            }
            else if (firstCommand == "/GENCAVE")
            {
                // Generates a cave between the held selection tool's two corners. Without that
                // tool it returns early, and without both corners it does nothing.
                Map map = SpaceGame._playerEntity._map;

                HeldItem heldItem = SpaceGame._playerEntity.HeldItem;
                if (!(heldItem is SelectUtilityTool))
                {
                    return true;
                }

                SelectUtilityTool selectUtilityTool = (heldItem as SelectUtilityTool);
                IntPoint? _startSelection = selectUtilityTool._startSelection;
                IntPoint? _endSelection = selectUtilityTool._endSelection;

                if (_startSelection != null && _endSelection != null)
                {
                    CaveGenerator.GenerateCave(SpaceGame._playerEntity._map, _startSelection.GetValueOrDefault(), _endSelection.GetValueOrDefault());
                }
            }
            else if (firstCommand == "/TESTWATER")
            {
                // Runs the current chunk's compressed water encoding test routine.
                SpaceGame._playerEntity.CurChunk.TestEncodeWaterCompressed();
            }
            else if (firstCommand == "/ITEMENCODE")
            {
                // Runs the current chunk's network encoding of item spatial state.
                SpaceGame._playerEntity.CurChunk.NetworkEncodeItemsSpatialState();
            }
            else if (firstCommand == "/CREATEWORLD")
            {
                // Needs exactly a name and a type. Only NEWEARTH, STARTINGASTEROID and HEPHAESTUS,
                // in any case, are accepted. Anything else returns without creating a map. New
                // maps are medium sized with the fixed arguments 1 and "sandbox".
                if (splitMessage.Length == 3)
                {
                    string mapName = splitMessage[1];
                    string mapType = splitMessage[2];

                    MapGenType mapGenType = MapGenType.NULL;

                    switch (mapType.ToUpper())
                    {
                        case "NEWEARTH":
                            mapGenType = MapGenType.NEW_EARTH;
                            break;
                        case "STARTINGASTEROID":
                            mapGenType = MapGenType.STARTING_ASTEROID;
                            break;
                        case "HEPHAESTUS":
                            mapGenType = MapGenType.HEPHAESTUS;
                            break;
                    }

                    if (mapGenType == MapGenType.NULL)
                    {
                        return true;
                    }

                    SpaceGame.CreateNewMap(mapName, MapSize.MEDIUM, mapGenType, 1, "sandbox");
                }
            }
            else if (firstCommand == "/LOADWORLD")
            {
                if (splitMessage.Length > 1)
                {
                    // Rejoins every argument with single spaces so names with spaces work. Because
                    // empty tokens are kept, "/loadworld My  World" splits to ["My", "", "World"]
                    // and rejoins to "My  World", keeping the double space.
                    string mapName = "";
                    for (int j = 1; j < splitMessage.Length; j++)
                    {
                        mapName += splitMessage[j];
                        if (j != splitMessage.Length - 1)
                        {
                            mapName += " ";
                        }
                    }

                    Logger.Info("{0}.", new object[] { mapName });

                    List<MapData> existingMaps = SignsOfLife.IO.IOHandler.GetExistingMapsData();
                    MapData loadMapData = SaveHandler.GetMapDataByName(mapName, existingMaps);

                    if (loadMapData != null)
                    {
                        Logger.Echo("Found");

                        // The current player is parked in _tempPlayerEntity, and its PlayerId is
                        // read from there after _playerEntity has been replaced by the saved
                        // player. The temp slot is cleared only after that read.
                        SpaceGame._tempPlayerEntity = SpaceGame._playerEntity;
                        MapLoadingState loadingState = new MapLoadingState(true);
                        SpaceGame.SetState(loadingState);
                        SpaceGame._playerEntity = SaveHandler.RetrievePlayerEntity(SpaceGame._tempPlayerEntity.PlayerId);
                        SpaceGame._tempPlayerEntity = null;

                        loadingState.LoadMap(loadMapData);
                        // The only false return: the map loading state now owns the flow.
                        return false;
                    }
                }
            }
            else if (firstCommand == "/CHANGERES")
            {
                // Needs exactly a width and a height. Parse errors and any exception from the
                // resolution change are swallowed.
                if (splitMessage.Length == 3)
                {
                    try
                    {
                        int newWidth = Int32.Parse(splitMessage[1], CultureInfo.InvariantCulture);
                        int newHeight = Int32.Parse(splitMessage[2], CultureInfo.InvariantCulture);
                        SpaceGame.ChangeResolution(newWidth, newHeight);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if (firstCommand == "/FULLSCREEN")
            {
                SpaceGame.SetFullscreen(true);
            }
            else if (firstCommand == "/WINDOW")
            {
                SpaceGame.SetFullscreen(false);
            }
            else if (firstCommand == "/CLEANTHING")
            {
                Chunk playerChunk = SpaceGame._playerEntity.CurChunk;
                // Chunks cover 64 by 64 tiles, so chunk X 2 covers tile columns 128 to 191. Each
                // tile reporting IsDummy is replaced with SpaceGame.DummyTile.
                for (int x = playerChunk.X * 64; x < playerChunk.X * 64 + 64; x++)
                {
                    for (int y = playerChunk.Y * 64; y < playerChunk.Y * 64 + 64; y++)
                    {
                        if (SpaceGame._playerEntity._map.GetTileUnsafe(x, y).IsDummy)
                        {
                            SpaceGame._playerEntity._map.SetTile(x, y, SpaceGame.DummyTile, true);
                        }
                    }
                }
            }
            else if (firstCommand == "/FLORA")
            {
                // Runs the map's tree line generation.
                SpaceGame._playerEntity._map.GenerateTreeLine();
            }
            else if (firstCommand == "/CLEARINVENTORY")
            {
                // Walks backward because items are removed by index. Visible items are removed.
                // Hidden crafting and block satchels are kept, but their container contents are
                // emptied. All other hidden items stay untouched.
                for (int i = SpaceGame._playerEntity.GetInventory().Contents.Count - 1; i >= 0; i--)
                {
                    InventoryItem inventoryItem = SpaceGame._playerEntity.GetInventory().Contents[i];

                    if (!inventoryItem.HiddenFromPlayer)
                    {
                        SpaceGame._playerEntity.GetInventory().RemoveFromContentsSafe(inventoryItem, i);
                    }
                    else if (inventoryItem.NewInventoryItemType == InventoryItemType.CRAFTING_SATCHEL || inventoryItem.NewInventoryItemType == InventoryItemType.BLOCK_SATCHEL)
                    {
                        ContainerItem containerItem = inventoryItem as ContainerItem;
                        if (containerItem != null)
                        {
                            Container containerUI = containerItem.GetContainerUI();
                            if (containerUI != null)
                            {
                                containerUI.Contents.Clear();
                            }
                        }
                    }
                }
            }
            else if (firstCommand == "/ITEM")
            {
                if (splitMessage.Length > 1)
                {
                    // "h" or "help" searches instead of spawning. With no search words it prints
                    // usage. Otherwise each following word is matched, case-insensitively, as a
                    // substring of item names, type id strings and InventoryItemType enum names.
                    bool printHelpMenu = splitMessage[1].ToUpper() == "H" || splitMessage[1].ToUpper() == "HELP";
                    if (printHelpMenu)
                    {
                        if (splitMessage.Length == 2)
                        {
                            SpaceGame._hud.AddChatLine("Usage: /item h <part of item name>");
                        }
                        else if (splitMessage.Length > 2)
                        {
                            int splitMessageLength = splitMessage.Length;
                            if (splitMessageLength > 2)
                            {
                                string matches = "Matching Items: ";
                                List<InventoryItem> itemsArray = Config._dataInventoryItemByID.Values.ToList();
                                int itemsArrayLength = itemsArray.Count;

                                int numMatches = 0;

                                // Each configured item is counted at most once. The inner loop
                                // breaks at the first word that matches either its name or its
                                // type id string.
                                for (int k = 0; k < itemsArrayLength; k++)
                                {
                                    InventoryItem curItem = itemsArray[k];
                                    string itemName = curItem.Name;

                                    bool didFindMatch = false;
                                    for (int j = 2; j < splitMessageLength; j++)
                                    {
                                        if (itemName.ToUpper().Contains(splitMessage[j].ToUpper()))
                                        {
                                            matches += itemsArray[k].ItemTypeIDString + ", ";
                                            didFindMatch = true;
                                            numMatches++;
                                            break;
                                        }
                                        else if (curItem.ItemTypeIDString.ToUpper().Contains(splitMessage[j].ToUpper()))
                                        {
                                            matches += itemsArray[k].ItemTypeIDString + ", ";
                                            didFindMatch = true;
                                            numMatches++;
                                            break;
                                        }
                                    }
                                }

                                // The enum pass has no break, so an enum name matching two search
                                // words is listed twice. NULL is never listed because its parsed
                                // value is filtered out.
                                string[] enumNames = Enum.GetNames(typeof(InventoryItemType));
                                for (int j = 0; j < enumNames.Length; j++)
                                {
                                    string enumName = enumNames[j];

                                    for (int k = 2; k < splitMessageLength; k++)
                                    {
                                        if (enumName.ToUpper().Contains(splitMessage[k].ToUpper()))
                                        {
                                            InventoryItemType enumValue = InventoryItemType.NULL;
                                            Enum.TryParse(enumName, true, out enumValue);
                                            if (enumValue != InventoryItemType.NULL)
                                            {
                                                matches += "(" + enumName + ": " + ((int)enumValue) + "), ";
                                                numMatches++;
                                            }
                                        }
                                    }
                                }

                                if (numMatches > 0)
                                {
                                    // Cuts the trailing ", " left by the last match.
                                    matches = matches.Substring(0, matches.Length - 2);
                                }
                                else
                                {
                                    matches = "No matching items found";
                                }

                                // The result is wrapped to the screen width less 32 pixels and
                                // each wrapped line is posted as its own chat line.
                                string[] matchLines = StringUtils.WrapText3(ContentHandler.SpriteFont, matches, SpaceGame.SCREEN_WIDTH - 32).Split('\n');
                                for (int j = 0; j < matchLines.Length; j++)
                                {
                                    SpaceGame._hud.AddChatLine(matchLines[j]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any first argument other than h or help is an item spawn request.
                        SpawnItem(splitMessage);
                    }
                }
            }
            else if (firstCommand == "/FILTER")
            {
                // With no argument the filter is set to null. The inventory is then reorganized
                // either way so the change shows.
                string headerFilter;
                if (splitMessage.Length <= 1)
                {
                    headerFilter = null;
                }
                else
                {
                    headerFilter = splitMessage[1];
                }

                player.GetInventory()._filterString = headerFilter;
                player.GetInventory().Organize();
            }
            else if (firstCommand == "/GETTILELOC")
            {
                // Prints the player's X and Y divided by 32 to the console as a tile location.
                Console.WriteLine("TileLocation: (" + (player.X / 32).ToString() + "," + (player.Y / 32).ToString() + ")");
            }
            else if (firstCommand == "/SETGOLEM")
            {
                // Binds a new golem animating spell to each nearby SP_XenostoneDripper whose
                // global center is within 1000 units of the player's center.
                foreach (StaticPrefab staticPrefab in player.CurChunk.NearbyStaticPrefabs)
                {
                    if (staticPrefab is SP_XenostoneDripper && GeomUtils.isWithin(staticPrefab.GlobalCenter, player.CurGlobalCenter, 1000))
                    {
                        (staticPrefab as SP_XenostoneDripper).BindSpell(Spell.GetNewSpellBySpellType(SpellType.ANIMATE_MATERIAL_GOLEM));
                    }
                }
            }
            else if (firstCommand == "/TPCARRIER")
            {
                // Fixed destination: tile column 100, row 59 at 32 units per tile.
                SpaceGame._playerEntity._map.Teleport(SpaceGame._playerEntity, new Vector2(3200, 59*32));
            }
            else if (firstCommand == "/DISABLESPAWNING")
            {
                // Sets the map's Hostility to 0.
                SpaceGame._playerEntity._map.Hostility = 0;
            }
            // Reached by every path except the early returns above and the successful /LOADWORLD.
            return true;
        }

        /// <summary>
        /// Adds one or more items to a random inventory slot. The first argument is a numeric item
        /// type id, a special name (DATAPAD, DOORPANEL, UPGRADETERMINAL, BLUEPRINT, BLOCK), or a
        /// string id that is hashed to a type. The optional second argument is the amount.
        /// </summary>
        private static void SpawnItem(string[] splitMessage)
        {
            bool isConnectedToClient = NetworkUtils.IsConnectedToRemoteServer;
            // Spawning is allowed offline, or when connected to a remote server that reports
            // AllowCheats as nonzero.
            bool doSpawn = !isConnectedToClient || SteamNetworkClient.AllowCheats != 0;
            if (!doSpawn)
            {
                return;
            }

            if (splitMessage.Length > 1)
            {
                int amount = 1;
                if (splitMessage.Length == 3)
                {
                    // Int32.TryParse writes 0 to amount when parsing fails, so "/item 5 abc" runs
                    // the loop zero times and spawns nothing.
                    Int32.TryParse(splitMessage[2], out amount);
                }

                // Each pass builds a fresh item. Stackable or special items break out after the
                // first add, so the loop repeats only for non-stackable ordinary items. For those,
                // "/item 5 3" adds three separate items.
                for (int i = 0; i < amount; i++)
                {
                    InventoryItem item = null;
                    bool singleSpawn = true;
                    string itemName = splitMessage[1];
                    int itemId;
                    if (Int32.TryParse(itemName, out itemId))
                    {
                        item = InventoryItemHandler.GetNewItemByItemTypeID(itemId);
                    }
                    else
                    {
                        int textID;
                        int level;
                        int terminalLevel;
                        int blueprintTargetType;
                        int blockDataId;

                        // For the special names, the second argument was already read above as
                        // amount and is read again here as the item's setting. "/item DATAPAD 7"
                        // sets text id 7 and, since singleSpawn is false, adds only one datapad.
                        switch (itemName.ToUpper())
                        {
                            case "DATAPAD":
                                item = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.DATAPAD);
                                Datapad datapad = item as Datapad;
                                if (splitMessage.Length == 3 && Int32.TryParse(splitMessage[2], out textID))
                                {
                                    datapad.SetTextID(textID);
                                }
                                singleSpawn = false;
                                break;
                            case "DOORPANEL":
                                item = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.DOOR_PANEL);
                                DoorPanel doorPanel = item as DoorPanel;
                                if (splitMessage.Length == 3 && Int32.TryParse(splitMessage[2], out level))
                                {
                                    doorPanel.SetPowered(true);
                                    doorPanel.SetLevel(level);
                                }
                                singleSpawn = false;
                                break;
                            case "UPGRADETERMINAL":
                                item = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.ACCESS_CARD_UPGRADE_TERMINAL);
                                AccessCardUpgradeTerminal accessTerminal = item as AccessCardUpgradeTerminal;
                                if (splitMessage.Length == 3 && Int32.TryParse(splitMessage[2], out terminalLevel))
                                {
                                    accessTerminal.SetLevel(terminalLevel);
                                    accessTerminal.SetPowered(true);
                                }
                                singleSpawn = false;
                                break;
                            case "BLUEPRINT":
                                item = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.BLUEPRINT);
                                Blueprint blueprint = item as Blueprint;
                                if (splitMessage.Length == 3 && Int32.TryParse(splitMessage[2], out blueprintTargetType))
                                {
                                    blueprint.SetBlueprintType((InventoryItemType)blueprintTargetType);
                                }
                                singleSpawn = false;
                                break;
                            case "BLOCK":
                                item = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.BLOCK_ITEM);
                                BlockItem blockItem = item as BlockItem;
                                if (splitMessage.Length == 3 && Int32.TryParse(splitMessage[2], out blockDataId))
                                {
                                    blockItem.SetTileDataByID(blockDataId);
                                }
                                singleSpawn = false;
                                break;
                            default:
                                // Any other name is hashed with StringUtils.GetHashedIntFromString
                                // and the result is cast to InventoryItemType, the same hashing
                                // /PROJ uses for projectile ids.
                                item = InventoryItemHandler.GetNewItemByItemType((InventoryItemType)StringUtils.GetHashedIntFromString(itemName));
                                break;
                        }
                    }

                    if (item != null)
                    {
                        // A stackable item carries the whole amount in one stack; the loop then
                        // stops at the break below.
                        if (item.Stackable)
                        {
                            item.Amount = amount;
                        }

                        SpaceGame._playerEntity.GetInventory().AddItemRandom(item, false);

                        // A null item skips this block, so the loop keeps trying until amount
                        // passes are used up.
                        if (item.Stackable || !singleSpawn)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the time of day from the second token. DAY and NIGHT set both the map's clock and
        /// the angle of the first celestial object that is a light source. SUNRISE, SUNSET and
        /// unknown words do nothing.
        /// </summary>
        public static void HandleCommand_Time(string[] splitCommand)
        {
            if (splitCommand.Length > 1)
            {
                Map _map = SpaceGame._playerEntity._map;

                switch (splitCommand[1].ToUpper())
                {
                    case "DAY":
                        foreach (CelestialObject celestialTest in _map.ParallaxMap._celestialObjects)
                        {
                            // Only the first light source is rotated because of the break; any
                            // other light sources keep their angle.
                            if (celestialTest.IsLightSource)
                            {
                                celestialTest.RotationDeg = 45.0f;
                                break;
                            }
                        }

                        _map.TimeMS = _map.DayStartTime;
                        break;
                    case "NIGHT":
                        foreach (CelestialObject celestialTest in _map.ParallaxMap._celestialObjects)
                        {
                            if (celestialTest.IsLightSource)
                            {
                                celestialTest.RotationDeg = 190.0f;
                                break;
                            }
                        }

                        // NIGHT puts the clock at the map's DawnStartTime, with the light source
                        // turned to 190 degrees.
                        _map.TimeMS = _map.DawnStartTime;
                        break;
                    case "SUNRISE":
                        break;
                    case "SUNSET":
                        break;
                }
            }
        }

        /// <summary>
        /// Teleports the player either to a tile given as two integers or by a number of tiles in a
        /// direction word (UP, DOWN, LEFT, RIGHT). The teleport always happens when at least one
        /// argument is given, even if parsing failed, in which case the target is the player's
        /// current position.
        /// </summary>
        public static void HandleCommand_TeleportTo(string[] splitCommand)
        {
            if (splitCommand.Length > 1)
            {
                // Starts as the player's current X and Y, so every failed parse falls back to
                // staying in place.
                Vector2 targetPos = new Vector2(SpaceGame._playerEntity.X, SpaceGame._playerEntity.Y);

                try
                {
                    int clickedX = Convert.ToInt32(splitCommand[1], CultureInfo.InvariantCulture);
                    int clickedY = Convert.ToInt32(splitCommand[2], CultureInfo.InvariantCulture);

                    // Centers the player on the tile column and puts the player's bottom edge at
                    // the top of the tile row. Tile (10, 20) with width 24 and height 64 gives X
                    // 320 + 16 - 12 = 324 and Y 640 - 64 = 576.
                    targetPos.X = (clickedX * 32) + 16 - (SpaceGame._playerEntity.Width / 2);
                    targetPos.Y = (clickedY * 32) - SpaceGame._playerEntity.Height;
                }
                catch (Exception)
                {
                    // Reached when either coordinate is not a number or the second one is missing.
                    // The first token is then treated as a direction word. A direction without a
                    // count, or an unknown word, leaves the position unchanged.
                    Map _map = SpaceGame._playerEntity._map;
                    try
                    {
                        switch (splitCommand[1].ToUpper())
                        {
                            case "UP":
                                if (splitCommand.Length == 3)
                                {
                                    int numTilesToTPUp = Int32.Parse(splitCommand[2], CultureInfo.InvariantCulture);
                                    targetPos.Y -= (32 * numTilesToTPUp);
                                }
                                break;
                            case "DOWN":
                                if (splitCommand.Length == 3)
                                {
                                    int numTilesToTPDown = Int32.Parse(splitCommand[2], CultureInfo.InvariantCulture);
                                    targetPos.Y += (32 * numTilesToTPDown);
                                }
                                break;
                            case "LEFT":
                                if (splitCommand.Length == 3)
                                {
                                    int numTilesToTPLeft = Int32.Parse(splitCommand[2], CultureInfo.InvariantCulture);
                                    targetPos.X -= (32 * numTilesToTPLeft);
                                }
                                break;
                            case "RIGHT":
                                if (splitCommand.Length == 3)
                                {
                                    int numTilesToTPRight = Int32.Parse(splitCommand[2], CultureInfo.InvariantCulture);
                                    targetPos.X += (32 * numTilesToTPRight);
                                }
                                break;
                        }

                        // Only direction moves wrap horizontally, by one map width. With 1000
                        // columns the width is 32000, so X -64 becomes 31936 and X 32100 becomes
                        // 100. Numeric tile coordinates are never wrapped.
                        float mapWidth = _map.GetNumCols() * 32;

                        if (targetPos.X < 0)
                        {
                            targetPos.X = mapWidth + targetPos.X;
                        }

                        if (targetPos.X > mapWidth)
                        {
                            targetPos.X = targetPos.X - mapWidth;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Teleports through the player's map with the computed pixel position.
                SpaceGame._playerEntity.Map.Teleport(SpaceGame._playerEntity, targetPos);
            }
        }
    }
}
