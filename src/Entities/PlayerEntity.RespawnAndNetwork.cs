/*
 * Handles a player's death and respawn, mounting and standing, recall channelling, periodic
 * network sync, drawing the aim trajectory, and the binary formats used to send a player to peers.
 * Respawned picks the destination in a fixed priority: an explicit location supplied by the
 * caller, else a homeward totem or active xenolith when an alien mnemonic or dummy device is held,
 * else the player's chosen respawner, else the nearest escape pod (or respawner on the starting
 * asteroid), else the top of the map's centre column. Before the last three options it may call
 * DropBackpack, which moves inventory contents into a dropped backpack and rebuilds the block and
 * crafting pouches. Each serializer here is paired with a deserializer that must read fields in
 * exactly the order they were written: NetworkSerializePlayer with NetworkDeserializePlayer, and
 * NetworkSerializeSpatialState with NetworkDeserializeSpatialState. HandleNetwork decides when the
 * spatial and input state is sent.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.States;
using SignsOfLife.UI;
using SignsOfLife.Utils;

using Log = SignsOfLife.Logger;

namespace SignsOfLife.Entities
{
    internal partial class PlayerEntity : RiggedEntity, IDisposable
    {
        /// <summary>
        /// Moves everything droppable from the player's inventory into a DroppedBackpack that is
        /// dropped into the world, and does nothing when nothing droppable is found. The temporary
        /// backpack has to be filled before the inventory is emptied, because afterwards there
        /// would be nothing left to copy.
        /// </summary>
        public void DropBackpack()
        {
            //First create a fake backpack object to see if there is any items in the backpack.  We pass the
            //contents of our backpack into this temporary backpack object.
            DroppedBackpack tempBackpack = new DroppedBackpack();
            // SetPlayer is called before SetContents, and both receive this player as the source
            // of the backpack's owner and its contents.
            tempBackpack.SetPlayer(this);
            tempBackpack.SetContents(this);

            //if we have no items to drop, dont drop the bag.
            if (!DoesContainerContainDroppableItem(tempBackpack))
                return;

            //Now go through the proper backpack and empty it, since its contents now live in the dropped backpack.
                List<InventoryItem> items = new List<InventoryItem>();

                // Takes a snapshot of the contents, because RemoveItem below changes the inventory
                // while the loop is still walking over it.
                foreach (InventoryItem i in GetInventory().Contents)
                    items.Add(i);

                // Key item satchels are left alone. Block and crafting satchels are removed
                // outright and rebuilt empty further down. Any other hidden container stays in the
                // inventory with its contents cleared. Every visible item is removed.
                foreach (InventoryItem i in items)
                {
                    //Hidden items are containers (satchels) that are handled individually.
                    if (i.HiddenFromPlayer)
                    {
                        //Get the container ui and clear the contents safely.
                        if (i is ContainerItem ci)
                        {
                            //Ignore key item satchel - keep key items on player body when dying.
                            if (i is KeyItemSatchel)
                            {

                            }
                            else if (i is BlockSatchel)
                            {
                                // Removing the whole satchel is needed because CreateBlockPouch
                                // below builds a new one. Leaving the old one in place would give
                                // the player two pouches.
                                _inventory.RemoveItem(i, true, -1, false);
                            }
                            else if (i is CraftingSatchel)
                            {
                                _inventory.RemoveItem(i, true, -1, false);
                            }
                            else
                            {
                                // The container stays in the inventory. Only its contents are
                                // cleared, through its UI.
                                ci.GetContainerUI().ClearContentsSafe();
                            }
                        }
                    }

                    //If the item isnt hidden, we also want to remove it from the backpack.
                    else
                    {
                        // This removes the item from the player's inventory. It is not lost,
                        // because tempBackpack already holds a copy.
                        _inventory.RemoveItem(i, true, -1, false);
                    }
                }

            //Repopulate the new block pouch and crafting pouch pouches.
            CreateBlockPouch();
            // This runs only after the old block and crafting satchels were removed in the loop,
            // so each new pouch is the only one of its kind.
            CreateCraftingPouch();

            //Now pop the contents of our temporary DroppedBackpack object into the world - its already equipped.
            PopItem(tempBackpack);
        }

        /// <summary>
        /// Resets the death state and then moves the player. When findRespawnLocation is false, the
        /// caller has already chosen explicitRespawnLocation, and respawnedAtXenolith decides
        /// whether items are kept. When it is true, the method searches for a destination in
        /// priority order. Several branches also tell peers where the player ended up.
        /// </summary>
        public void Respawned(bool findRespawnLocation, Vector2 explicitRespawnLocation, bool respawnedAtXenolith)
        {
            //Reset everything for this player about dying.
            SimpleRespawned();

            //Teleport to the respawner of their choosing.
            if (findRespawnLocation)
            {
                //Check whether this player has an alien mnemonic, or a dummy teleport device.
                //If they do, teleport them to the nearest valid homeward totem or the nearest active xenolith, otherwise teleport
                //them to the respawner of their choice.

                //Legacy alien mnemonice
                InventoryItem alienMnemonicItem = GetKeyItemIfExists(InventoryItemType.ALIEN_MNEMONIC);
                // Stays null unless the key item found really is an AlienMnemonic. A key item of
                // another class under the same type therefore does not count.
                SignsOfLife.Entities.Items.Materials.AlienMnemonic alienMnemonic = null;
                if (alienMnemonicItem != null)
                    if (alienMnemonicItem is SignsOfLife.Entities.Items.Materials.AlienMnemonic)
                        alienMnemonic = (SignsOfLife.Entities.Items.Materials.AlienMnemonic)alienMnemonicItem;

                //Homeward totem
                XenoidTotem totem = GetNearestValidHomewardTotem();

                //Xenolith
                SP_Xenolith xenolith = GetNearestActiveXenolith();
                // The fast return applies only when the player holds a mnemonic or dummy device
                // and at least one destination exists. In that case nothing is dropped and
                // equipment is kept.
                if ((alienMnemonic != null || DummyHasAlienDevice) && (xenolith != null || totem != null))
                {
                    //404's now.
                    VelY = 0f;
                    // Clears vertical motion and falling time so that fall speed from before death
                    // does not carry over to the new position.
                    _fallingTime = 0;
                    LastVelY = 0;
                    _lastVelocity.Y = 0;

                    //Declare some variables.
                    Vector2 relocation;
                    bool relocatedToXenolith = false, relocatedToTotem = false;

                    //Apply teleport location.
                    if (totem != null)
                    {
                        // Centres the player horizontally on the totem and rests their feet one
                        // unit above its bottom edge. With a totem at X 100, width 64, and a
                        // player width of 36, x is 100 + 32 − 18 = 114. With a totem at Y 500,
                        // height 96, and a player height of 100, y is 500 + 96 − 100 − 1 = 495.
                        relocation = new Vector2(totem.X + (totem.Width / 2) - (Width / 2), totem.Y + totem.Height - Height - 1);
                        relocatedToTotem = true;
                    }
                    else if (xenolith != null)
                    {
                        // Uses the same centring as the totem case, shifted 64 to the right of the
                        // xenolith's centre and placed 32 above its base.
                        relocation = new Vector2(xenolith.X + (xenolith.Width / 2) - (Width / 2) + 64, xenolith.Y + xenolith.Height - 32 - Height - 1);
                        relocatedToXenolith = true;
                    }
                    else
                    {
                        throw new Exception("Failed to find closest anything to send to, something broke!");
                    }

                    //Do the remap, and set up.
                    _map.Teleport(this, relocation);
                    // CurrentlyRespawning is cleared right after the teleport, before peers are
                    // told. The final bool tells peers whether the destination was a xenolith.
                    CurrentlyRespawning = false;
                    SteamNetworkServer.SendRemotePlayerRespawnAtLocationToPeers(this, relocation, relocatedToXenolith);

                    if (relocatedToXenolith)
                    {
                        // Lets the xenolith react to the arrival. A totem used instead is killed
                        // below, so each totem serves one respawn.
                        xenolith.RespawnedPlayer(this);
                    }

                    //If we respawned at a totem, fry the totem.
                    if (relocatedToTotem)
                    {
                        // A totem takes priority over a xenolith and is consumed by the respawn.
                        totem.PerformAction(LivingEntityAction.DIE, 1000, 1000);
                    }

                    //Play the animations.
                    _animationPlayer.StartAnimation("recallExit", false);
                    // Plays the recall exit as an override animation. The override timeout and the
                    // head-match time are both 3000, so the head follows the animation for the
                    // same span.
                    _playingOverrideAnimation = true;
                    _overrideTimeout = 3000;
                    _headMatchAnimationTime = 3000;

                    //Done? We done guys?
                    return;
                }

                //No valid xenolith, sooo we have to run down the list.
                else
                {
                    //Check to see if the player is supposed to drop their items upon dying by using this flag.
                    if (!SpaceGame._playerEntity.GetFlagValue("NODROPITEMS"))
                    {
                        // Only the local player drops a backpack, so a remote copy does not spawn
                        // a second one. Equipment is cleared for both local and remote players.
                        if (IsLocalPlayer)
                            DropBackpack();

                        ClearEquipment();
                    }

                    //Actually relocate the player.
                    bool relocated = false;

                    StaticPrefab respawnPrefab = null;
                    // Scans every chunk for a respawner or escape pod whose RespawnerUUID matches
                    // the one stored for this player. There is no break, so if several match, the
                    // last one scanned wins. Guid.Empty never matches.
                    Guid respawnerUUID = _map.GetPlayersRespawnerUUID(this);
                    foreach (Chunk chunk in _map._chunks)
                    {
                        foreach (StaticPrefab prefab in chunk.StaticPrefabs)
                        {
                            // The type tag filters candidates first. The class checks below then
                            // read the UUID, and a prefab whose class matches none of them keeps
                            // Guid.Empty.
                            if (prefab.StaticPrefabType == StaticPrefabType.RESPAWNER || prefab.StaticPrefabType == StaticPrefabType.ESCAPE_POD || prefab.StaticPrefabType == StaticPrefabType.ESCAPE_POD_NEW)
                            {
                                Guid uuid = Guid.Empty;

                                if (prefab is SP_Respawner)
                                    uuid = (prefab as SP_Respawner).RespawnerUUID;
                                else if (prefab is SP_EscapePod)
                                    uuid = (prefab as SP_EscapePod).RespawnerUUID;
                                else if (prefab is SP_EscapePodNew)
                                    uuid = (prefab as SP_EscapePodNew).RespawnerUUID;

                                if (uuid != Guid.Empty && uuid == respawnerUUID)
                                {
                                    respawnPrefab = prefab;
                                }
                            }
                        }
                    }

                    //Conditions for a module in an asteroid somewhere, namely for stockpile combat drills.
                    List<StaticPrefabType> prefabTypesToCheck = new List<StaticPrefabType>() { StaticPrefabType.ESCAPE_POD, StaticPrefabType.ESCAPE_POD_NEW };
                    // Ordinary respawner modules are fallback candidates only on the starting
                    // asteroid. Elsewhere only escape pods qualify.
                    if (_map.MapGenType == MapGenType.STARTING_ASTEROID)
                        prefabTypesToCheck.Add(StaticPrefabType.RESPAWNER);

                    StaticPrefab nearestRespawnPrefab = null;
                    // Standard running-minimum search. The null check lets the first candidate win
                    // even when its distance equals float.MaxValue, and a later one replaces it
                    // only when it is strictly closer.
                    float distance = float.MaxValue;
                    foreach (Chunk chunk in _map._chunks)
                    {
                        foreach (StaticPrefab prefab in chunk.StaticPrefabs)
                        {
                            // Only the types in prefabTypesToCheck are candidates for the nearest
                            // fallback.
                            if (prefabTypesToCheck.Contains(prefab.StaticPrefabType))
                            {
                                float a = GeomUtils.distance(prefab.GlobalCenter, CurGlobalCenter);
                                if (nearestRespawnPrefab == null || a < distance)
                                {
                                    nearestRespawnPrefab = prefab;
                                    distance = a;
                                }
                            }
                        }
                    }

                    //If the respawner prefab is null, either because of an error or because no escape pod / respawner module was placed
                    //beforehand, set it to the escape pod (or, on the starting asteroid, respawner) closest to the player.
                    if (respawnPrefab == null)
                    {
                        // Falls back to the nearest candidate. This can still be null, which leads
                        // to the map-centre spawn further down.
                        respawnPrefab = nearestRespawnPrefab;
                        Log.WriteLine("No manually defined respawner set, setting respawner to the first one found");
                    }
                    if (respawnPrefab != null)
                    {
                        // Each case starts that prefab's own respawn sequence and marks the player
                        // as relocated. A prefab of any other class leaves relocated false.
                        switch (respawnPrefab)
                        {
                            case SP_Respawner respawner:
                                respawner.StartRespawn(this);

                                //Send an eyeball to the remote player for their map.
                                if (!IsLocalPlayer)
                                {
                                    // A remote player's client may not hold the chunks around the
                                    // respawn point. The chunk and its neighbours are therefore
                                    // sent to that player's SteamID before peers are told of the
                                    // respawn.
                                    foreach (Chunk c in _map.GetChunkAndSurroundingChunks(respawner.GlobalCenter))
                                        SteamNetworkServer.SendChunkData(SteamID, c);
                                }

                                //Send the remote player respawn point to peers.
                                SteamNetworkServer.SendRemotePlayerRespawnAtPrefabToPeers(this, respawner);

                                relocated = true;
                                break;
                            case SP_EscapePod escapePod:
                                escapePod.StartRespawn(this);

                                //Send an eyeball to the remote player for their map.
                                if (!IsLocalPlayer)
                                {
                                    foreach (Chunk c in _map.GetChunkAndSurroundingChunks(escapePod.GlobalCenter))
                                        SteamNetworkServer.SendChunkData(SteamID, c);
                                }

                                //Send the remote player respawn point to peers.
                                SteamNetworkServer.SendRemotePlayerRespawnAtPrefabToPeers(this, escapePod);
                                relocated = true;
                                break;
                            case SP_EscapePodNew escapePodNew:
                                escapePodNew.StartRespawn(this);

                                //Send an eyeball to the remote player for their map.
                                if (!IsLocalPlayer)
                                {
                                    foreach (Chunk c in _map.GetChunkAndSurroundingChunks(escapePodNew.GlobalCenter))
                                        SteamNetworkServer.SendChunkData(SteamID, c);
                                }

                                //Send the remote player respawn point to peers.
                                SteamNetworkServer.SendRemotePlayerRespawnAtPrefabToPeers(this, escapePodNew);
                                relocated = true;
                                break;
                            default:
                                break;
                        }

                    }

                    //This puts us... CLEAR AT THE TOP OF THE WORLD. If we have an asteroid, somehow...
                    if (!relocated)
                    {
                        Vector2 spawn;

                        // With no candidate prefab at all, the player is placed at the map's
                        // middle column, standing on its highest block. For example, with 400
                        // columns the centre column is 200, giving x = 6400. If the highest block
                        // there is 50, y = 1600 − Height.
                        if (nearestRespawnPrefab == null)
                        {
                            int centerCol = _map.GetNumCols() / 2;
                            int highestBlock = _map.GetHighestBlock(centerCol);
                            spawn = new Vector2(centerCol * 32, highestBlock * 32 - Height);
                        }
                        else
                        {
                            if (nearestRespawnPrefab.StaticPrefabType == StaticPrefabType.ESCAPE_POD)
                                (nearestRespawnPrefab as SP_EscapePodNew).StartRespawn(this);
                            else if (nearestRespawnPrefab.StaticPrefabType == StaticPrefabType.ESCAPE_POD_NEW)
                                (nearestRespawnPrefab as SP_EscapePod).StartRespawn(this);

                            //Send an eyeball to the remote player for their map.
                            if (!IsLocalPlayer)
                            {
                                foreach (Chunk c in _map.GetChunkAndSurroundingChunks(nearestRespawnPrefab.GlobalCenter))
                                    SteamNetworkServer.SendChunkData(SteamID, c);
                            }

                            //Send the remote player respawn point to peers.
                            SteamNetworkServer.SendRemotePlayerRespawnAtPrefabToPeers(this, nearestRespawnPrefab);
                            // Returns early because the prefab's StartRespawn handles the
                            // placement. The teleport and velocity reset below apply only to the
                            // map-centre spawn.
                            return;
                        }
                        //404's now.
                        VelY = 0f;
                        _fallingTime = 0;
                        LastVelY = 0;
                        _lastVelocity.Y = 0;

                        // Peers receive the location with the xenolith flag set to false.
                        _map.Teleport(this, spawn);
                        CurrentlyRespawning = false;
                        SteamNetworkServer.SendRemotePlayerRespawnAtLocationToPeers(this, spawn, false);
                    }
                }
            }

            //Here, the players isnt in a pooled state as a result of remote respawning, so its handled in the state itself.
            else
            {
                //While checking for our alien mnemonic, we only check for success case. Otherwise, its fail.
                if (!respawnedAtXenolith && !SpaceGame._playerEntity.GetFlagValue("NODROPITEMS"))
                {
                    // The explicit-location path drops items unless the player respawned at a
                    // xenolith or the NODROPITEMS flag is set. As in the other path, only the
                    // local player drops the backpack.
                    if (IsLocalPlayer)
                    {
                        DropBackpack();
                    }

                    ClearEquipment();
                }

                //404's now.
                VelY = 0f;
                _fallingTime = 0;
                LastVelY = 0;
                _lastVelocity.Y = 0;

                // No peer message is sent here. This branch only applies a location the caller
                // already chose.
                _map.Teleport(this, explicitRespawnLocation);
                CurrentlyRespawning = false;
            }
        }

        /// <summary>
        /// Seats the player on another entity and links the two both ways through _entityMountedOn
        /// and EntitySittingOnMe. Stand undoes both links. The player always faces opposite to the
        /// mount's flip.
        /// </summary>
        public void Mount(Entity entity, string animationMounted, string animationIn, string animationOut)
        {
            _animationPlayer.TransitionToAnimation(animationIn, HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);

            _playingOverrideAnimation = true;

            IsMounted = true;
            MountAnimation = animationMounted;
            _entityMountedOn = entity;
            entity.EntitySittingOnMe = this;

            // A flipped mount leaves the player unflipped with Direction 1. An unflipped mount
            // leaves the player flipped with Direction −1.
            if (entity.IsFlipped == true)
            {
                if (IsFlipped == true)
                    IsFlipped = false;

                if (Direction != 1)
                    Direction = 1;
            }
            else
            {
                if (IsFlipped == false)
                    IsFlipped = true;

                if (Direction != -1)
                    Direction = -1;
            }

            MovementState = MovementState.SITTING;
        }

        /// <summary>
        /// Marks the player as mounted on a static prefab and plays its animation as an override.
        /// When timesOut is false, _overrideTimeout is not touched and keeps whatever value it had.
        /// </summary>
        public void MountStaticPrefab(StaticPrefab staticPrefab, string animationName, bool timesOut, int timeoutMS)
        {
            _animationPlayer.TransitionToAnimation(animationName, 0.25f);

            IsMounted = true;

            _playingOverrideAnimation = true;

            // A timeout is only armed on request, so mounts like beds hold their animation until
            // Stand is called.
            if (timesOut)
            {
                _overrideTimeout = timeoutMS;
            }

            _prefabMountedOn = staticPrefab;
        }

        public StaticPrefab GetPrefabMountedOn()
        {
            return _prefabMountedOn;
        }

        /// <summary>
        /// Undoes both kinds of mount, chooses a dismount animation from the current one, and
        /// returns movement to NORMAL.
        /// </summary>
        public void Stand()
        {
            if (_prefabMountedOn != null)
            {
                // The prefab is told before the reference is cleared, so PlayerStood still sees
                // the player as its occupant.
                _prefabMountedOn.PlayerStood(this);
                _prefabMountedOn = null;
            }


            // Bed and med bay poses get the get-out-of-bed animation for 1500. Crafting-station
            // poses get their dismount animation. Any other pose simply ends the override.
            if (_animationPlayer.CurrentAnimation == "inBed" || _animationPlayer.CurrentAnimation == "getInBed" || _animationPlayer.CurrentAnimation == "getInMedBay")
            {
                _animationPlayer.TransitionToAnimation("getOutBed", 0.25f);

                _playingOverrideAnimation = true;

                _overrideTimeout = 1500;

                // Sleep is stopped only when the active state is a GameState. Other states have no
                // sleep to stop.
                if (SpaceGame.GetState() is GameState)
                    ((GameState)SpaceGame.GetState()).StopSleep();
            }
            else if (_animationPlayer.CurrentAnimation == "cStationIncline" || _animationPlayer.CurrentAnimation == "cStationMount")
            {
                _animationPlayer.TransitionToAnimation("cStationDismount", 0.25f);

                _playingOverrideAnimation = true;

                _overrideTimeout = 1500;
            }
            else
            {
                _playingOverrideAnimation = false;
            }

            // Clears the mounted flag after the animation choice, and clears both sides of an
            // entity mount link.
            IsMounted = false;

            if (_entityMountedOn != null)
            {
                _entityMountedOn.EntitySittingOnMe = null;
                _entityMountedOn = null;
            }

            MovementState = MovementState.NORMAL;
        }

        /// <summary>
        /// Keeps a recall channel going. The method is meant to be called repeatedly: each call
        /// resets the override timeout to 200, so the override lapses soon after calls stop.
        /// </summary>
        public void Channel()
        {
            // Starts recallEntry only if neither the entry nor the loop is already current or
            // transitioning. Without this guard, each call would restart the entry animation.
            if (_animationPlayer.CurrentAnimation != "recallEntry" && _animationPlayer.TransitionAnimation != "recallEntry" &&
                _animationPlayer.CurrentAnimation != "recall" && _animationPlayer.TransitionAnimation != "recall")
            {
                _animationPlayer.TransitionToAnimation("recallEntry", 0.5f);
            }

            // The particle effect plays during the recall loop and the exit, anchored at the
            // bottom centre of the player. The managed id _pIDRecall lets repeated calls keep one
            // persistent effect.
            if (_animationPlayer.CurrentAnimation == "recall" || _animationPlayer.CurrentAnimation == "recallExit")
            {
                ParticleHandler.TriggerManagedPersistent(_pIDRecall, "ParticleEffects/spell_recall", new Vector2(X + Width / 2, Y + Height), ParticleDepth.OVER_LIGHTING, 0f);
            }

            _headMatchAnimationTime = 1000;

            if (HeldItem != null)
            {
                holster();
            }

            _playingOverrideAnimation = true;
            // Holstering above clears the hands for the channel animation.
            _overrideTimeout = 200;
        }

        /// <summary>
        /// Ends a recall. It arms the exit animation and timers, teleports to _recallLocation,
        /// sends the destination's chunks to this player's SteamID, and then tells peers about the
        /// teleport.
        /// </summary>
        public void RecallComplete()
        {
            _headMatchAnimationTime = 3000;
            _recallEntryTimeRemaining = 0;
            _recallExitTimeRemaining = 1000;

            _playingOverrideAnimation = true;

            _overrideTimeout = 3000;
            _animationPlayer.TransitionToAnimation("recallExit", 0.5f);
            // The teleport happens after the exit animation is started, so the exit plays at the
            // destination.
            _map.Teleport(this, _recallLocation);

            foreach (Chunk c in _map.GetChunkAndSurroundingChunks(_recallLocation))
                SteamNetworkServer.SendChunkData(SteamID, c);

            SteamNetworkServer.SendPlayerTeleportToPeers(this, _recallLocation);
        }

        /// <summary>
        /// Sends this player's spatial and input state. It sends at once when SendStateUpdate is
        /// set; otherwise it sends each time the accumulated time reaches
        /// NETWORK_SPATIAL_UPDATE_TIME. Nothing is sent while dying or dead.
        /// </summary>
        public void HandleNetwork(GameTime gameTime)
        {
            if (Dying || IsDead)
                return;

            // An immediate send resets the interval timer, so the next periodic send comes a full
            // interval later.
            if (SendStateUpdate)
            {
                SendStateUpdate = false;
                _curNetworkSpatialUpdateTime = 0;

                SteamNetworkClient.SendPlayerSpatialAndInputState(this);
            }
            else
            {
                // Adds TimeSpan.Milliseconds, which is only the milliseconds component of the
                // frame time. For a 16 ms frame that is 16. The timer resets to 0 on send, so any
                // overshoot is dropped.
                _curNetworkSpatialUpdateTime += gameTime.ElapsedGameTime.Milliseconds;
                if (_curNetworkSpatialUpdateTime >= NETWORK_SPATIAL_UPDATE_TIME)
                {
                    _curNetworkSpatialUpdateTime = 0;
                    SteamNetworkClient.SendPlayerSpatialAndInputState(this);
                }
            }
        }

        /// <summary>
        /// Draws the aim preview in its own additive sprite batch using the camera transform. It
        /// draws the main trajectory point and the preview points, each with a beam triangle from
        /// _laserGlobalCenter, and skips any point outside the camera view.
        /// </summary>
        public void DrawTrajectories(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, SpaceGame.GetCamera().get_transformation());

            Rectangle cameraViewRect = SpaceGame.GetCamera().GetCameraViewRect();

            // Vector2.Zero means there is no main trajectory point. The bounds test is strict, so
            // a point exactly on the view edge is skipped.
            if (_trajectoryPoint != Vector2.Zero && _trajectoryPoint.X > cameraViewRect.X && _trajectoryPoint.X < cameraViewRect.X + cameraViewRect.Width
                && _trajectoryPoint.Y > cameraViewRect.Y && _trajectoryPoint.Y < cameraViewRect.Y + cameraViewRect.Height)
            {
                spriteBatch.Draw(_effectsTexture, _trajectoryPoint, _trajectoryPointBounds,
                    Color.Cyan, 0, new Vector2(_trajectoryPointBounds.Width / 2, _trajectoryPointBounds.Height / 2),
                    new Vector2(1f, 1f), SpriteEffects.None, 0f);

                // The aim angle is turned by π because the triangle's origin is its top-centre,
                // and this rotation makes it extend from the laser centre toward the point.
                float desiredAngleRadians = GeomUtils.getAimAngleRad(_laserGlobalCenter.X, _laserGlobalCenter.Y, _trajectoryPoint.X, _trajectoryPoint.Y);
                desiredAngleRadians += (float)Math.PI;

                // Sets the vertical scale so the triangle's height equals the distance. A texture
                // height of 64 and a distance of 320 give a scale of 5, and the horizontal scale
                // of 0.03 keeps the beam thin.
                float scale = GeomUtils.distance(_laserGlobalCenter.X, _laserGlobalCenter.Y, _trajectoryPoint.X, _trajectoryPoint.Y) / _whiteTriangleFadeBounds.Height;
                spriteBatch.Draw(_effectsTexture, _laserGlobalCenter, _whiteTriangleFadeBounds, Color.Cyan * 0.5f, desiredAngleRadians, new Vector2(_whiteTriangleFadeBounds.Width / 2, 0), new Vector2(0.03f, scale), SpriteEffects.None, 0f);
            }

            int count = _previewTrajectoryPoints.Count;

            for (int i = 0; i < count; i++)
            {
                Vector2 point = _previewTrajectoryPoints[i];

                if (point.X > cameraViewRect.X && point.X < cameraViewRect.X + cameraViewRect.Width
                    && point.Y > cameraViewRect.Y && point.Y < cameraViewRect.Y + cameraViewRect.Height)
                {
                    // Points closer than 200 to the laser centre fade linearly. A distance of 100
                    // gives fade 0.5, and 200 or more gives full opacity.
                    float fadelongDistance = GeomUtils.distance(_laserGlobalCenter.X, _laserGlobalCenter.Y, point.X, point.Y);

                    float fade = 1.0f;
                    if (fadelongDistance < 200)
                    {
                        fade = fadelongDistance / 200;
                    }

                    // Draws two rings for each point, at scales 0.125 and 0.25, both at the same
                    // fade.
                    for (int s = 1; s < 3; s++)
                    {
                        spriteBatch.Draw(_effectsTexture, point, _circularGradientBounds,
                            Color.Cyan * fade, 0, new Vector2(_circularGradientBounds.Width / 2, _circularGradientBounds.Height / 2),
                            new Vector2((float)s * 0.125f, (float)s * 0.125f), SpriteEffects.None, 0f);
                    }

                    float desiredAngleRadians = GeomUtils.getAimAngleRad(_laserGlobalCenter.X, _laserGlobalCenter.Y, point.X, point.Y);
                    desiredAngleRadians += (float)Math.PI;

                    float scale = fadelongDistance / _whiteTriangleFadeBounds.Height;
                    spriteBatch.Draw(_effectsTexture, _laserGlobalCenter, _whiteTriangleFadeBounds, Color.Cyan * 0.5f * fade, desiredAngleRadians, new Vector2(_whiteTriangleFadeBounds.Width / 2, 0), new Vector2(0.03f, scale), SpriteEffects.None, 0f);
                }
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Writes a player's full join record. The order is: id, position, machine name, face, then
        /// hair and facial hair each behind a presence flag. Skin colour, hair colour and gender
        /// follow as bytes, then equipment, the held item, two quickslot items, and the 16-byte
        /// UUID. NetworkDeserializePlayer reads the same order.
        /// </summary>
        public void NetworkSerializePlayer(BinaryWriter outmsg)
        {
            outmsg.Write(PlayerId);
            outmsg.Write(X);
            outmsg.Write(Y);
            outmsg.Write(MachineName);
            outmsg.Write(_curHeadTextureName_variationComponent);

            // Hair and facial hair can be null, so a bool written first tells the reader whether a
            // string follows.
            if (_curHairTextureName_variationComponent == null)
                outmsg.Write(false);
            else
            {
                outmsg.Write(true);
                outmsg.Write(_curHairTextureName_variationComponent);
            }

            if (_curFacialHairTextureName_variationComponent == null)
                outmsg.Write(false);
            else
            {
                outmsg.Write(true);
                outmsg.Write(_curFacialHairTextureName_variationComponent);
            }
            outmsg.Write((byte)_skinColor);
            outmsg.Write((byte)_hairColor);
            outmsg.Write((byte)_playerGender);

            NetworkSerializeEquipment(outmsg);

            // With no held item, an Int32 zero is written where the serialized item would go, and
            // NetworkDeSerializeInventoryItem is called for that slot on read.
            if (_heldItem == null)
                outmsg.Write(0);
            else
                InventoryItemHandler.NetworkSerializeInventoryItem(outmsg, _heldItem);

            //Quickslot stuff per-player...
            if (NewHUD._quickSlots[0].GetItem() == null)
                outmsg.Write(0);
            else
                InventoryItemHandler.NetworkSerializeInventoryItem(outmsg, NewHUD._quickSlots[0].GetItem());
            if (NewHUD._quickSlots[1].GetItem() == null)
                outmsg.Write(0);
            else
                InventoryItemHandler.NetworkSerializeInventoryItem(outmsg, NewHUD._quickSlots[1].GetItem());

            // Guid.ToByteArray yields 16 bytes, which matches ReadBytes(16) on the reading side.
            outmsg.Write(PlayerUUID.ToByteArray());
        }

        /// <summary>
        /// Builds a new PlayerEntity from a record written by NetworkSerializePlayer and reads
        /// fields in the same order. The appearance values are read first and applied after all of
        /// them are known. The held item is equipped, and quickslot items are stored in
        /// _remoteQuickSlotItems rather than the local HUD.
        /// </summary>
        public static PlayerEntity NetworkDeserializePlayer(BinaryReader inmsg)
        {
            int playerId = inmsg.ReadInt32();
            float x = inmsg.ReadSingle();
            float y = inmsg.ReadSingle();
            PlayerEntity playerEntity = new PlayerEntity(x, y, 37, 112);
            playerEntity.PlayerId = playerId;
            playerEntity.MachineName = inmsg.ReadString();
            string curHeadTextureName_variationComponent = inmsg.ReadString();
            playerEntity.SetFaceVariation(curHeadTextureName_variationComponent);
            var hasCurHairTextureName_variationComponent = inmsg.ReadBoolean();
            string curHairTextureName_variationComponent = null;
            if (hasCurHairTextureName_variationComponent)
            {
                curHairTextureName_variationComponent = inmsg.ReadString();
            }
            var hasCurFacialHairTextureName_variationComponent = inmsg.ReadBoolean();
            string curFacialHairTextureName_variationComponent = null;
            if (hasCurFacialHairTextureName_variationComponent)
            {
                curFacialHairTextureName_variationComponent = inmsg.ReadString();
            }

            SkinColor skinColor = (SkinColor)inmsg.ReadByte();
            HairColor hairColor = (HairColor)inmsg.ReadByte();
            PlayerGender gender = (PlayerGender)inmsg.ReadByte();

            // Gender is applied before the hair and facial hair variations and the colours. A null
            // variation is passed through as read.
            playerEntity.ChangeGender(gender);
            playerEntity.SetHairVariation(curHairTextureName_variationComponent);
            playerEntity.SetFacialHairVariation(curFacialHairTextureName_variationComponent);
            playerEntity.SetSkinColor(skinColor);
            playerEntity.SetHairColor(hairColor);

            playerEntity.NetworkDeserializeEquipment(inmsg);

            // Any item that is not a HeldItem, or nothing at all, leaves the player's hands empty.
            InventoryItem item = InventoryItemHandler.NetworkDeSerializeInventoryItem(inmsg);
            if (item is HeldItem)
            {
                HeldItem heldItem = (HeldItem)item;
                playerEntity.EquipHeldItem(heldItem, false);
            }
            else
            {
                playerEntity.EquipHeldItem(null, false);
            }

            //Needed for firing OnEquip for said items.
            playerEntity.PooBrain = true;

            //Quickslot stuff per-player too...
            item = InventoryItemHandler.NetworkDeSerializeInventoryItem(inmsg);
            // Each quickslot item is bound to this remote player through _curPlayerEntity. A
            // non-HeldItem result stores null in that slot.
            if (item is HeldItem)
            {
                HeldItem heldItem = (HeldItem)item;
                playerEntity._remoteQuickSlotItems[0] = heldItem;

                heldItem._curPlayerEntity = playerEntity;
            }
            else
                playerEntity._remoteQuickSlotItems[0] = null;

            //Quickslot stuff per-player too...
            item = InventoryItemHandler.NetworkDeSerializeInventoryItem(inmsg);
            if (item is HeldItem)
            {
                HeldItem heldItem = (HeldItem)item;
                playerEntity._remoteQuickSlotItems[1] = heldItem;

                heldItem._curPlayerEntity = playerEntity;
            }
            else
                playerEntity._remoteQuickSlotItems[1] = null;

            // Reads exactly 16 bytes, matching the UUID written at the end of
            // NetworkSerializePlayer.
            playerEntity.PlayerUUID = new Guid(inmsg.ReadBytes(16));

            return playerEntity;
        }

        /// <summary>
        /// Shows a chat line for 150 per character, with a floor of 5000. A 20-character message
        /// gives 3000, raised to 5000. A 50-character message gives 7500.
        /// </summary>
        public void AddChatLine(string message)
        {
            //Calculate the duration of the message based off of this set of logic
            int timerMS = message.Length * 150;
            // Short messages get the floor so they stay readable. Both the total and remaining
            // duration start at the same value.
            if (timerMS < 5000)
            {
                timerMS = 5000;
            }
            ChatLines.Add(new PlayerChatLine(message, timerMS, timerMS));
        }

        /// <summary>
        /// Writes the frequent spatial update. Velocity and rotations are packed into shorts at
        /// two-decimal precision, health and energy into bytes, followed by the ladder, ammo and
        /// parasite fields. NetworkDeserializeSpatialState reads the same order.
        /// </summary>
        public override void NetworkSerializeSpatialState(BinaryWriter outmsg)
        {
            outmsg.Write(X);
            outmsg.Write(Y);
            // Each value is multiplied by 100 and truncated to a short. A VelX of 3.456 is written
            // as 345 and read back as 3.45.
            outmsg.Write((short)(VelX * 100f));
            outmsg.Write((short)(VelY * 100f));
            outmsg.Write((short)(PointRotation * 100f));
            outmsg.Write((short)(DestHeadRotation * 100f));
            outmsg.Write(FacingLeft);
            outmsg.Write((byte)Health);
            outmsg.Write((byte)Energy);

            // The ladder tile coordinates follow only when the flag is true, so the reader must
            // check the bool before reading two ints.
            if (_attachedToLadder)
            {
                outmsg.Write(true);
                outmsg.Write(_ladderTile.X);
                outmsg.Write(_ladderTile.Y);
            }
            else
                outmsg.Write(false);

            // There are two nested flags: whether a loaded held item exists, and whether it
            // overrides ammo validity. The validity bool is written only when both are true.
            if (HeldItem is LoadedHeldItem)
            {
                LoadedHeldItem loadedHeldItem = (LoadedHeldItem)HeldItem;

                outmsg.Write(true);

                if (loadedHeldItem.DoesOverrideAmmoValid)
                {
                    outmsg.Write(true);

                    bool curAmmoValid = loadedHeldItem.IsCurAmmoValid();
                    outmsg.Write(curAmmoValid);
                }
                else
                    outmsg.Write(false);
            }
            else
                outmsg.Write(false);

            // The parasite growth level is written last as a float.
            outmsg.Write((float)LivingEntityStatusEffects._parasiteGrowthLevel);
        }

        /// <summary>
        /// Applies a spatial update written by NetworkSerializeSpatialState. Every conditional
        /// field has to be consumed even when it is not used, so the reader stays aligned with the
        /// data that follows.
        /// </summary>
        public override void NetworkDeserializeSpatialState(BinaryReader inmsg)
        {
            X = inmsg.ReadSingle();
            Y = inmsg.ReadSingle();
            short velX = inmsg.ReadInt16();
            short velY = inmsg.ReadInt16();
            VelX = velX / 100f;
            VelY = velY / 100f;

            short pointRot = inmsg.ReadInt16();
            short destHeadRot = inmsg.ReadInt16();
            PointRotation = pointRot / 100f;
            DestHeadRotation = destHeadRot / 100f;

            bool left = inmsg.ReadBoolean();

            // A change of facing triggers the short turn transition before the new facing is
            // stored.
            if (FacingLeft != left)
                _animationPlayer.TransitionToAnimation("turn", 0.08f);

            FacingLeft = left;

            Health = inmsg.ReadByte();
            Energy = inmsg.ReadByte();

            // The ladder coordinates are read to keep the stream aligned. Only the detached case
            // changes _attachedToLadder.
            if (inmsg.ReadBoolean())
            {
                int ladderX = inmsg.ReadInt32();
                int ladderY = inmsg.ReadInt32();
            }
            else
            {
                _attachedToLadder = false;
            }

            // The outer flag says the sender held a loaded item and the inner flag says an ammo
            // state follows; the state is applied only when the local copy also holds a
            // LoadedHeldItem.
            if (inmsg.ReadBoolean())
            {
                if (inmsg.ReadBoolean())
                {
                    bool curAmmoValid = inmsg.ReadBoolean();
                    if (HeldItem is LoadedHeldItem loadedHeldItem)
                        loadedHeldItem.OverrideAmmoValid = curAmmoValid;
                }
            }

            LivingEntityStatusEffects._parasiteGrowthLevel = inmsg.ReadSingle();
        }

        /// <summary>
        /// Packs eight movement flags into one byte and eight mouse, shield, quickslot and grapple
        /// flags into a second byte. Each array slot maps to one bit through
        /// NetworkUtils.ConvertToByte, so a receiver must use the same slot order.
        /// </summary>
        public void NetworkSerializeInputState(BinaryWriter outmsg)
        {
            _inputStatebooleanArray1[0] = MovingLeft;
            _inputStatebooleanArray1[1] = MovingRight;
            _inputStatebooleanArray1[2] = HoldingClimb;
            _inputStatebooleanArray1[3] = HoldingDown;
            _inputStatebooleanArray1[4] = HoldingRun;
            _inputStatebooleanArray1[5] = HoldingCrouch;
            _inputStatebooleanArray1[6] = HoldingKick;
            _inputStatebooleanArray1[7] = HoldingSpace;

            // A new BitArray is built from the reused bool array on each call, and its eight
            // entries fill the byte.
            byte byte1 = NetworkUtils.ConvertToByte(new System.Collections.BitArray(_inputStatebooleanArray1));
            outmsg.Write(byte1);

            //THEN CERTAIN KEYS...
            _inputStatebooleanArray2[0] = LeftMouseDown;
            _inputStatebooleanArray2[1] = RightMouseDown;
            _inputStatebooleanArray2[2] = MiddleMouseDown;
            _inputStatebooleanArray2[3] = HoldingShield;
            _inputStatebooleanArray2[4] = QuickSlot0Active;
            _inputStatebooleanArray2[5] = QuickSlot1Active;
            _inputStatebooleanArray2[6] = GrappleButtonDown;
            // The eighth slot is always false, so the second byte has one unused bit.
            _inputStatebooleanArray2[7] = false;

            byte byte2 = NetworkUtils.ConvertToByte(new System.Collections.BitArray(_inputStatebooleanArray2));
            outmsg.Write(byte2);
        }
    }
}
