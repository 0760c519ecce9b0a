/*
 * Handles the player's scripted animations, collisions, projectile deflection, pets and item
 * pickup. OverrideAnimation, Stun, Smash and the landing branches of Collided all write the same
 * override flag, override timeout and DisruptTime. Collided runs after the base collision and
 * applies radiation, lava, landing and fall damage, then may anchor the player to a wall while
 * grappling. Auto-pickup filters nearby items through CanPickUp and passes each accepted item to
 * SuckedUpItemFromWorld. That method moves the item from the map into the inventory or the key
 * item pouch and reports the pickup over the network.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectMercury;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Consumables;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Entities.Items.Explosives;
using SignsOfLife.Entities.Items.Furniture;
using SignsOfLife.Entities.Items.HeldItems.Gadgets;
using SignsOfLife.Entities.Items.HeldItems.Melee;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;
using SignsOfLife.Entities.Items.Materials.Misc;
using SignsOfLife.Entities.Items.Materials.Misc.Scrap;
using SignsOfLife.Entities.Items.Misc;
using SignsOfLife.Entities.Items.RiggedItems;
using SignsOfLife.Entities.Items.Weapons.Guns;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.UI;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities {
    partial class PlayerEntity : RiggedEntity, IDisposable {
        /// <summary>
        /// Sets the speed multiplier, the override flag and the timeout, then starts the
        /// transition. With lockHead, the head lock lasts as long as the animation, and with
        /// disrupt, so does DisruptTime. For example, OverrideAnimation("x", 800, disrupt: true)
        /// gives an 800 ms override and an 800 ms disrupt.
        /// </summary>
        public void OverrideAnimation(string animationName, int lengthMS, float transitionTime = 0.25f, bool lockHead = false, bool disrupt = false) {
            // Resets the speed multiplier so the override plays at normal rate whatever multiplier
            // was set before.
            _animationPlayer.PlaySpeedMultiplier = 1.0f;
            _playingOverrideAnimation = true;
            _overrideTimeout = lengthMS;
            _animationPlayer.TransitionToAnimation(animationName, transitionTime);

            if (lockHead) {
                _headMatchAnimationTime = lengthMS;
            }

            if (disrupt) {
                Disrupt();
                // DisruptTime is assigned after Disrupt() runs, so the length passed in is the
                // final value whatever Disrupt sets.
                DisruptTime = lengthMS;
            }
        }

        /// <summary>
        /// Runs the same steps as OverrideAnimation with lockHead and disrupt both true, so the
        /// override, the head lock and the disrupt all last stunTimeMS.
        /// </summary>
        public void Stun(int stunTimeMS, string stunAnimation = "stun", float transitionTime = 0.25f) {
            _animationPlayer.PlaySpeedMultiplier = 1.0f;
            _playingOverrideAnimation = true;
            _overrideTimeout = stunTimeMS;
            _animationPlayer.TransitionToAnimation(stunAnimation, transitionTime);
            _headMatchAnimationTime = stunTimeMS;
            Disrupt();
            DisruptTime = stunTimeMS;
        }

        /// <summary>
        /// Plays the faceplant animation and clears each equipped suit piece. It strips the listed
        /// item types from the inventory and grants one CompositeScrap per removed item, then
        /// applies explosion damage of four times SpaceGame._playerEntity.MaxHealth. For example,
        /// an equipped helmet and torso plus two picks in the inventory yield 4 scrap.
        /// </summary>
        public void Smash() {
            _animationPlayer.TransitionToAnimation("faceplant", HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);

            int numComposites = 0;

            // Each slot is checked on its own and skipped when null, so after these seven checks
            // numComposites is between 0 and 7.
            if (Equipment.Helmet != null && Equipment.Helmet.NewInventoryItemType == InventoryItemType.HEPHAESTUS_MINING_SUIT_HELMET) {
                Equipment.Helmet = null;
                numComposites++;
            }

            if (Equipment.Torso != null && Equipment.Torso.NewInventoryItemType == InventoryItemType.HEPHAESTUS_MINING_SUIT_TORSO) {
                Equipment.Torso = null;
                numComposites++;
            }

            if (Equipment.Legs != null && Equipment.Legs.NewInventoryItemType == InventoryItemType.HEPHAESTUS_MINING_SUIT_LEGS) {
                Equipment.Legs = null;
                numComposites++;
            }

            if (Equipment.Boots != null && Equipment.Boots.NewInventoryItemType == InventoryItemType.HEPHAESTUS_MINING_SUIT_BOOTS) {
                Equipment.Boots = null;
                numComposites++;
            }

            if (Equipment.Gloves != null && Equipment.Gloves.NewInventoryItemType == InventoryItemType.HEPHAESTUS_MINING_SUIT_GLOVES) {
                Equipment.Gloves = null;
                numComposites++;
            }

            if (Equipment.Arms != null && Equipment.Arms.NewInventoryItemType == InventoryItemType.HEPHAESTUS_MINING_SUIT_ARMS) {
                Equipment.Arms = null;
                numComposites++;
            }

            if (Equipment.Back != null && Equipment.Back.NewInventoryItemType == InventoryItemType.HEPHAESTUS_MINING_SUIT_BACKPACK) {
                Equipment.Back = null;
                numComposites++;
            }

            // Lists the seven suit pieces, the pick, and a type looked up by UUID through
            // InventoryItemHandler.
            List<InventoryItemType> invItemTypesToRemove = new List<InventoryItemType>();
            invItemTypesToRemove.Add(InventoryItemType.HEPHAESTUS_MINING_SUIT_HELMET);
            invItemTypesToRemove.Add(InventoryItemType.HEPHAESTUS_MINING_SUIT_TORSO);
            invItemTypesToRemove.Add(InventoryItemType.HEPHAESTUS_MINING_SUIT_LEGS);
            invItemTypesToRemove.Add(InventoryItemType.HEPHAESTUS_MINING_SUIT_ARMS);
            invItemTypesToRemove.Add(InventoryItemType.HEPHAESTUS_MINING_SUIT_GLOVES);
            invItemTypesToRemove.Add(InventoryItemType.HEPHAESTUS_MINING_SUIT_BOOTS);
            invItemTypesToRemove.Add(InventoryItemType.HEPHAESTUS_MINING_SUIT_BACKPACK);
            invItemTypesToRemove.Add(InventoryItemType.HEPHAESTUS_PICK);
            invItemTypesToRemove.Add(InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.power_core"));

            foreach (InventoryItemType invItemType in invItemTypesToRemove) {
                // RecursivelyRemoveMatching is asked for up to 100 of each type, and the number
                // removed is added to numComposites. For example, if the player carries 3 picks,
                // 3 is added, so each listed type adds at least 0 and at most 100 to the scrap count.
                int numRemoved = GetInventory().RecursivelyRemoveMatching(invItemType, 100);
                int numSpawned = numRemoved;
                numComposites += numSpawned;
            }

            // One CompositeScrap is added per count, which includes equipped suit pieces removed
            // above plus the items removed in the inventory pass. Each item goes to
            // SpaceGame._playerEntity's inventory rather than this entity's.
            for (int i = 0; i < numComposites; i++) {
                InventoryItem item = new CompositeScrap();
                SpaceGame._playerEntity.GetInventory().AddItemRandom(item);
            }

            // Scrap is granted before this damage is applied. The damage has a null source and
            // uses the explosion type at the entity's center.
            DamagedByDirectDamage(null, SpaceGame._playerEntity.MaxHealth * 4.0f, CurGlobalCenter, DamageType.EXPLOSION);
        }

        /// <summary>
        /// Calls the base collision first, then runs each check in turn. Radiation is checked on a
        /// timer, lava on a cooldown, and landing plus fall damage only when arriving from the air.
        /// The grapple wall anchor is checked last, so an anchor happens after any landing effects
        /// of the same collision.
        /// </summary>
        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint) {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            Vector2 block = new Vector2(X + Width / 2f, Y + Height / 2f);
            int xBlock = (int)Math.Floor(block.X / 32);
            int yBlock = (int)Math.Floor(block.Y / 32);

            // Check for radiation first
            TimeSpan sinceStandingOnIrradiatedTile = DateTime.Now - _lastRadDamageTime;
            // Uses wall-clock DateTime.Now, not game time. _lastRadDamageTime is updated only when
            // damage is applied, so the floor is probed on every collision until the player stands
            // on an irradiated tile.
            if (sinceStandingOnIrradiatedTile.TotalMilliseconds > _floorRadDamageDelayMS && CurChunk != null) {
                // The probe point lies 16 px below the bottom edge of the hitbox (center plus half
                // height plus 16), so it samples the tile under the feet rather than the collided
                // tile.
                IntPoint floorCheckTile = Map.GetTileLocAtPoint(new Vector2(CurGlobalCenter.X, CurGlobalCenter.Y + Height / 2 + 16));
                if (CurChunk.IsTileIrradiated(floorCheckTile.X, floorCheckTile.Y)) {
                    // Damage is 200 per second scaled by frame time. A 16.67 ms frame gives about
                    // 3.33 damage, applied at most once per _floorRadDamageDelayMS.
                    float dmgToApply = (float)(SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f) * 200.0f;
                    DamagedByDirectDamage(null, dmgToApply, CurGlobalCenter, DamageType.ENERGY);
                    _lastRadDamageTime = DateTime.Now;
                }
            }

            // Now check for floor damage type
            Tile floorTile = _map.GetTileSafe(collidedTileLoc.X, collidedTileLoc.Y);
            // Lava only hurts when the collided tile is not air, the cooldown has reached zero or
            // below, and the player is neither dying nor dead.
            if (!floorTile.IsAir()
                && _curDamageTileCooldownTime <= 0 && !Dying && !IsDead
                && floorTile.TileID == TileID.HOT_LAVA) {
                // The cooldown is set before the damage, so further lava contacts are ignored
                // while it stays above zero.
                _curDamageTileCooldownTime = _maxDamageTileCooldownTime;
                Vector2 tileCenter = new Vector2(collidedTileLoc.X * 32 + 16, collidedTileLoc.Y * 32 + 16);
                // dir is the unit vector from the tile center toward the player's center. The
                // point 16 px along it lies on the tile edge facing the player, since tiles are 32
                // px wide.
                Vector2 dir = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(tileCenter.X, tileCenter.Y, CurGlobalCenter.X, CurGlobalCenter.Y));
                Vector2 point = tileCenter + dir * 16.0f;
                DamagedByTouch(null, 10.0f, new Vector2(point.X, point.Y), 1.0f, DamageType.PHYSICAL);
                // Adds a push of 10 along dir, knocking the player away from the lava tile.
                Velocity += dir * 10.0f;
            }

            bool impactSolesEquipped = Equipment.IsAccessoryEquipped(InventoryItemType.ACC_IMPACT_SOLES);
            // Landing reactions need the previous frame in air and no roll. A bottom collision is
            // a landing, and a side collision goes to HandleLadders.
            if (_wasInAir && !_rolling) {
                if (collidedSide == BoxSide.BOTTOM) {
                    // Landed on ground
                    if (_lastVelocity.Y > _veryHeavyFallVelocityCutoff) {
                        _playingOverrideAnimation = true;
                        _overrideTimeout = 1500;
                        Downed = true;
                        Tile tileLanded = GetTileStandingOn();
                        AudioHandler.PlayStep(this, tileLanded);

                        // With the new animation system on, the flags and timers are still set but
                        // no transition is started here.
                        if (!_newAnimationSystem) {
                            _animationPlayer.TransitionToAnimation("faceplant", HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                        }

                        DisruptTime = 5000;
                    }
                    else if (_lastVelocity.Y > _heavyFallVelocityCutoff) {
                        _playingOverrideAnimation = true;
                        _overrideTimeout = 1500;
                        Downed = true;
                        Tile tileLanded = GetTileStandingOn();
                        AudioHandler.PlayStep(this, tileLanded);

                        if (!_newAnimationSystem) {
                            _animationPlayer.TransitionToAnimation("landHard", HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                        }

                        DisruptTime = 1000;
                    }
                    else if (_lastVelocity.Y > _mediumFallVelocityCutoff) {
                        _playingOverrideAnimation = true;
                        _overrideTimeout = 1500;
                        Tile tileLanded = GetTileStandingOn();
                        AudioHandler.PlayStep(this, tileLanded);

                        if (!_newAnimationSystem) {
                            _animationPlayer.TransitionToAnimation("land", 0.05f);
                        }
                        
                        DisruptTime = 800;
                    }
                    else if (_lastVelocity.Y > _landSoftCutoff) {
                        // A soft landing clears the override flag, ending any override that was
                        // running.
                        _playingOverrideAnimation = false;
                        Tile tileLanded = GetTileStandingOn();

                        if (!_newAnimationSystem) {
                            _animationPlayer.TransitionToAnimation("landSoft", HOLD_ANGLE_UPDATE_THRESHHOLD_DEG);
                        }
                        AudioHandler.PlayStep(this, tileLanded);
                    }

                    // Check for fall damage
                    float fallDamageVelocityCutoff = _heavyFallVelocityCutoff;

                    if (_lastVelocity.Y > _heavyFallVelocityCutoff) {
                        float yVelocityToCalcFor = _lastVelocity.Y;
                        if (yVelocityToCalcFor < 0) {
                            yVelocityToCalcFor = 0;
                        }

                        // Adds 0.5 for each second of falling, since _fallingTime is divided by
                        // 2000.
                        float timeScaleFactor = 1.0f + (_fallingTime / 2000.0f);
                        float howMuchOverMax = yVelocityToCalcFor - fallDamageVelocityCutoff;
                        if (howMuchOverMax > 0) {
                            float dmg = ((howMuchOverMax / (32f - fallDamageVelocityCutoff)) * 60.0f) * timeScaleFactor;
                            dmg *= LivingEntityStatusEffects.FallDamageModifier;
                            DamagedByDirectDamage(null, dmg, CurGlobalCenter + new Vector2(0, Height / 2), DamageType.FALL);
                            AudioHandler.PlayPositionalSoundFX("ImpactGround", CurGlobalCenter);
                        }
                    }

                    // Particles
                    Vector2 floor = new Vector2(X + Width / 2, Y + Height + 5);
                    IntPoint tileFloorLoc = Map.GetTileLocAtPoint(floor.X, floor.Y);
                    Tile floorTiles = _map.GetTileUnsafe(tileFloorLoc.X, tileFloorLoc.Y);
                    if (!floorTiles.IsAir() && floorTiles.CoveringType == CoveringType.GRASS) {
                        ParticleHandler.TriggerManagedOnce("ParticleEffects/grass_kickup", new Vector2(floor.X, floor.Y - 5), ParticleDepth.UNDER_LIGHTING);
                    }

                }
                else if (collidedSide == BoxSide.LEFT || collidedSide == BoxSide.RIGHT) {
                    HandleLadders();
                }
            }

            // Check whether we should automatically anchor to a wall or not
            // Refine by checking the number of wall squares; only grapple if there is one gap. Otherwise,
            // the player will be stuck up top.

            if (_grappleLaser != null && _grappleLaser.IsGrappling) {
                // Checks one tile per whole 32 px of height, because integer division drops the
                // remainder. A 96 px player checks 3 tiles, sampled 16 px outside the hit side at
                // each row center, going up from the bottom.
                int tilesToCheckForGrapple = Height / 32;
                int numAirTiles = 0;
                if (collidedSide == BoxSide.LEFT) {
                    for (int i = 0; i < tilesToCheckForGrapple; i++) {
                        Vector2 checkPos = new Vector2(X - 16, Y + Height - (i * 32) - 16);
                        Tile tileToCheck = _map.GetTileAtPoint(checkPos);
                        if (tileToCheck.IsAir()) {
                            numAirTiles++;
                        }
                    }

                    // Anchors when at most one sampled tile is air. Returning here skips nothing,
                    // since this is the method's last step.
                    if (numAirTiles <= 1) {
                        AnchorThisFrame(BoxSide.LEFT);
                        return;
                    }
                }
                else if (collidedSide == BoxSide.RIGHT) {
                    for (int i = 0; i < tilesToCheckForGrapple; i++) {
                        Vector2 checkPos = new Vector2(X + Width + 16, Y + Height - (i * 32) - 16);
                        Tile tileToCheck = _map.GetTileAtPoint(checkPos);
                        if (tileToCheck.IsAir()) {
                            numAirTiles++;
                        }
                    }

                    if (numAirTiles <= 1) {
                        AnchorThisFrame(BoxSide.RIGHT);
                    }
                }
            }

        }

        private void HandleLadders() {
            
        }

        private void HandleOrePips(GameTime gameTime) {
            // Iterates backwards so RemoveAt does not skip the entry that shifts into the removed
            // index. Each tile is updated before its IsDead check, so a tile that dies during its
            // update is removed in the same call.
            for (int i = _litTiles.Count - 1; i >= 0; i--) {
                LitTile litTile = _litTiles[i];
                litTile.Update(gameTime);
                if (litTile.IsDead) {
                    _litTiles.RemoveAt(i);
                    continue;
                }
            }
        }

        public override bool IsValidTarget() {
            // A respawning player is never a valid target. The base check is consulted only when
            // not respawning.
            return !CurrentlyRespawning && base.IsValidTarget();
        }

        /// <summary>
        /// While the repulsor timer is positive, pushes each projectile within 500 px sideways, at
        /// a cost of 15 energy per second per projectile. Three affected projectiles cost 45 energy
        /// per second. A projectile is skipped once a frame's cost is no longer below the remaining
        /// energy.
        /// </summary>
        private void HandleProjectileRepulsor(GameTime gameTime, Map map) {
            if (LivingEntityStatusEffects._projectileRepulsorTime > 0) {
                float grabRange = 500.0f;
                float forcePerSecond = 15.0f;

                List<Projectile> projectiles = EntityHandler.GetProjectilesWithin(CurGlobalCenter, grabRange);
                foreach (Projectile projectile in projectiles) {
                    // Crawler darts that have hit the ground are ignored. Other darts are pushed
                    // even while colliding, and all other projectiles only while not colliding.
                    if (projectile is CrawlerDart && ((CrawlerDart)projectile)._hitGround) {
                        continue;
                    }

                    if (projectile is CrawlerDart || !projectile._isColliding) {
                        float power = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f) * forcePerSecond;
                        if (Energy > power) {
                            Energy -= power;

                            // Pull it toward the center line
                            Vector2 centerLineVector = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(projectile.X, projectile.Y, CurGlobalCenter.X, CurGlobalCenter.Y));
                            // The tangent is perpendicular to the line between the projectile and
                            // the player, so the push turns the projectile aside rather than
                            // slowing it.
                            Vector2 tangent = Vector2.Normalize(GeomUtils.Perpendicular(centerLineVector));

                            float distance = GeomUtils.distance(CurGlobalCenter.X, CurGlobalCenter.Y, projectile.X, projectile.Y);
                            // The strength falls off linearly with distance: 1 at the center and 0
                            // at 500 px. At 250 px the force is 3000 * 0.5 = 1500 per second,
                            // scaled by frame seconds.
                            float sample = 1.0f - (distance / grabRange);
                            Vector2 force = tangent * 3000.0f * sample;

                            float speedOfProj = projectile.Velocity.Length();
                            Vector2 normalizedProjectileDir = Vector2.Normalize(projectile.Velocity);
                            float angleDiff = GeomUtils.diffAngleRadSlow(GeomUtils.DirectionVector2AngleRad(centerLineVector),
                                    GeomUtils.DirectionVector2AngleRad(projectile.Velocity));

                            // The sign of the angle difference between the center line and the
                            // projectile's heading picks which way along the tangent the push
                            // goes.
                            if (angleDiff < 0) {
                                projectile.Velocity = projectile.Velocity + (force * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f));
                            }
                            else {
                                projectile.Velocity = projectile.Velocity - (force * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes an open container's UI and removes the item from the map. It clears the dropped
        /// and shot flags and the rotation, shows a pickup notice, then stores the item. Key items
        /// go to the key item pouch, which is opened beside the inventory with a sound and a help
        /// entry. Everything else goes to the inventory.
        /// </summary>
        public void SuckedUpItemFromWorld(InventoryItem item) {
            ContainerItem containerItem = item as ContainerItem;
            if (containerItem != null) {
                containerItem.GetContainerUI().Close(SpaceGame._hud, true);
            }

            _map.RemoveItemFromWorld(item);
            item._mobDropped = false;
            item._shot = false;
            item.Rotation = 0.0f;
            // The amount for the notice is read before the item is handed to a container.
            NewHUD.AddPickupDisplay(item, item.Amount);

            if (item.IsKeyItem) {
                _keyItemPouch.GetContainerUI().AddItemAutoStackRandom(item, false, true);
                // The pouch opens at an offset of (28, 197) from the inventory panel of
                // SpaceGame._playerEntity.
                Vector2 openLocation = new Vector2(SpaceGame._playerEntity._inventory.X + 28, SpaceGame._playerEntity._inventory.Y + 197);
                _keyItemPouch.Open(openLocation);
                AudioHandler.PlaySoundFX("discoverytheme");
                SpaceGame._hud._helpMenu.AddEntry("KEYITEMS", false);
            }
            else {
                GetInventory().AddItemAutoStackRandom(item, false, true);
            }

            // Cleared after storing. CanPickUp rejects items with IsInWorld false, so the same
            // item cannot be picked up a second time.
            item.IsInWorld = false;
            // Tells the network client about the pickup after the local state is updated.
            SteamNetworkClient.SendPlayerPickedUpItem(this, item);
            AudioHandler.PlaySoundFX("inventory_rustle");
        }

        /// <summary>
        /// Scans every chunk within the array's own bounds. Both live mobs and queued mobs are
        /// included, so mobs waiting to spawn are also linked to their owner.
        /// </summary>
        public void LookForPets() {
            // Go through all chunks, and look for pets.
            Chunk[,] chunks = _map._chunks;
            int maxX = chunks.GetUpperBound(0);
            int maxY = chunks.GetUpperBound(1);
            for (int x = chunks.GetLowerBound(0); x <= maxX; x++) {
                for (int y = chunks.GetLowerBound(1); y <= maxY; y++) {
                    Chunk chunkToCheck = chunks[x, y];
                    // Check for all mobs in the chunk
                    foreach (LivingEntity entity in chunkToCheck.Mobs) {
                        CheckForPetOwner(entity);
                    }

                    // Also check in the queued mobs list
                    foreach (LivingEntity entity in chunkToCheck.GetQueuedMobs()) {
                        CheckForPetOwner(entity);
                    }
                }   
            }
        }

        private void CheckForPetOwner(LivingEntity mob) {
            // Matches on the stored owner UUID and sets Owner to this player. The Contains check
            // keeps Pets free of duplicates when LookForPets runs more than once.
            if (mob.OwnerUUID == PlayerUUID) {
                mob.Owner = this;
                mob.OwnerUUID = PlayerUUID;
                if (!Pets.Contains(mob)) {
                    Pets.Add(mob);
                }
            }
        }

        /// <summary>
        /// Rejects null items and items with SuckableType NONE first. Hovered items skip the next
        /// block, so a hovered item whose type is neither NORMAL nor NONE can still pass. Per-type
        /// state checks come next, then the in-world check, then attached placeables.
        /// </summary>
        public bool CanPickUp(InventoryItem item, InventoryItem itemAtMouse) {
            if (item == null) {
                return false;
            }

            if (item.SuckableType == SuckableType.NONE) {
                return false;
            }

            // This branch applies when the item is not the one under the mouse, which covers all
            // auto-pickup calls since they pass null. Items that are only picked up when hovered
            // are rejected here.
            if (itemAtMouse != item) {
                if (item.SuckableType != SuckableType.NORMAL) {
                    return false;
                }

                if (item.Floating && item.NewInventoryItemType != InventoryItemType.XENOID_REFLECTOR) {
                    // We don't want to pickup floating particle items... except for the Xenoid Reflector.
                    return false;
                }

                if (item._onObject) {
                    return false;
                }

                if (item.DisableBroadGrabLaserCheckTimeMS > 0.0d) {
                    return false;
                }
            }

            // Each of these rejects an item in an active state: a deployed turret, a locked
            // elevator, a bomb with a lit fuse, a planted seed, a fired flare arrow, or a decoy
            // reporting it cannot be picked up.
            if (item is TurretSteel && ((TurretSteel)item)._deployed) {
                return false;
            }

            if (item is Elevator && ((Elevator)item)._lockedIn) {
                return false;
            }

            if (item is Bomb && ((Bomb)item)._fuseStarted) {
                return false;
            }

            if (item is Seed && ((Seed)item)._planted == 1) {
                return false;
            }

            if (item is FlareArrowAmmo && ((FlareArrowAmmo)item)._shot) {
                return false;
            }

            if (item is HologramDecoy && !((HologramDecoy)item).CanPickUp) {
                return false;
            }

            if (!item.IsInWorld) {
                return false;
            }

            // A placeable whose AttachedDirection is anything but NULL is attached and stays put.
            if (item is Placeable && ((Placeable)item).AttachedDirection != AttachDirection.NULL) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs only for the local player (SpaceGame._playerEntity), when it is a valid target and
        /// has a current chunk. Matches are collected first and picked up afterwards, so the world
        /// is not changed while CurChunk.NearbyItems is being enumerated.
        /// </summary>
        private void HandleAutoPickup() {
            if (_grabLaser != null) {
                // A setting of 0 turns auto-pickup off, except with empty hands while holster to
                // pick up items is on. Auto-pickup also needs a grab laser.
                if (Settings.AutoPickup == 0 && (Settings.HolsterToPickupItems == 0 || HeldItem != null)) {
                    return;
                }

                if (IsValidTarget()) {
                    if (this == SpaceGame._playerEntity) {
                        if (CurChunk != null) {
                            List<InventoryItem> itemsToPickUp = new List<InventoryItem>();

                            foreach (InventoryItem invItem in CurChunk.NearbyItems) {
                                // Items must be on the ground, have their center inside the rough
                                // bounding box, and pass CanPickUp with no hovered item.
                                if (invItem.IsOnGround() && IsPointWithinRoughBoundingBox(invItem.CurGlobalCenter) && CanPickUp(invItem, null)) {
                                    itemsToPickUp.Add(invItem);
                                }
                            }

                            foreach (InventoryItem item in itemsToPickUp) {
                                SuckedUpItemFromWorld(item);
                                // Releases the grab laser's hold on each item once it has been
                                // picked up.
                                _grabLaser.StopSuckingOn(item);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shifts the point up 16 px and divides by the 32 px tile size; the int cast truncates
        /// toward zero. A point at (100, 80) maps to tile (3, 2).
        /// </summary>
        private bool IsPointAtLadder(Vector2 pointToCheck, Map map) {
            // Check if we're at the bottom rung of a ladder, so we can anchor to it
            int tileX = (int)(pointToCheck.X / 32);
            int tileY = (int)((pointToCheck.Y - 16) / 32);
            // The looped lookup is used for the tile, which counts as a ladder only when it is not
            // air and has IsLadder set.
            Tile tileToCheck = map.GetLoopedTileSafe(tileX, tileY);

            if (!tileToCheck.IsAir() && tileToCheck.IsLadder) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only while attached to a ladder with one of eight mount or dismount
        /// animations playing. Names are compared exactly, so any new mount or dismount animation
        /// must be added to this list.
        /// </summary>
        public bool IsMountingOrDismountingLadder() {
            if (_attachedToLadder) {
                if (_animationPlayer.CurrentAnimation == "ladderStandingMountAbove" ||
                        _animationPlayer.CurrentAnimation == "ladderStandingMountAbove_fast" ||
                        _animationPlayer.CurrentAnimation == "ladderStandingMountBelow" ||

                        _animationPlayer.CurrentAnimation == "ladderStandingDismountAbove" ||
                        _animationPlayer.CurrentAnimation == "ladderStandingDismountAbove_fast" ||
                        _animationPlayer.CurrentAnimation == "ladderStandingDismountAbovePlatform" ||

                        _animationPlayer.CurrentAnimation == "ladderCrouchingDismountAbove" ||
                        _animationPlayer.CurrentAnimation == "ladderDismountBelow") {

                    return true;
                }
            }

            return false;
        }
    }
}
