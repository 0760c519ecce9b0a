/*
 * Runs a portal that moves entities to DestinationPositionCenter, either at once on right-click or
 * after they linger inside it. Update drives sound, particles and light for every peer. On the
 * host it then gathers nearby non-Xenoid mobs and motionless idle or crouching players in line of
 * sight, and SeenTarget charges a timer for each one in two parallel lists. A countdown loop
 * drains every timer, drops targets whose time runs out, and hands those reaching 2000 to
 * ServerTeleportTarget. Clients send a teleport request on right-click instead, and the
 * destination moves between peers through NetworkSerialize and NetworkDeserialize.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using SignsOfLife.Entities.MagicStructures;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Types;
using System;
using System.Collections.Generic;
using System.IO;

namespace SignsOfLife.Entities.MagicStructures
{
    class MS_Gate : MagicStructure
    {
        private int _pIDPortal;
        /// <summary>
        /// Set by the creator or by NetworkDeserialize; the constructor leaves it at zero.
        /// </summary>
        public Vector2 DestinationPositionCenter;

        Rectangle _globalRect;

        /// <summary>
        /// Parallel to _teleportTimeSoFarMS: index i of one belongs with index i of the other, so
        /// every add or removal must touch both lists.
        /// </summary>
        List<LivingEntity> _teleportTargets = new List<LivingEntity>();
        /// <summary>
        /// Charge in milliseconds for each target; reaching 2000 triggers the teleport, and falling
        /// to 0 or below drops the target.
        /// </summary>
        List<int> _teleportTimeSoFarMS = new List<int>();

        /// <summary>
        /// Hides the inherited PositionCenter; this class reads its own copy, which the constructor
        /// sets to the same value the base receives.
        /// </summary>
        private Vector2 PositionCenter;

        /// <summary>
        /// Looping cue passed back into UpdatePersistentCue on each frame the local player is close
        /// enough.
        /// </summary>
        Cue _activeLoop;

        /// <summary>
        /// Controls both the creation sound in the constructor and the closing sound in Died.
        /// </summary>
        private bool _playSound = true;
        public MS_Gate(Map map, Vector2 positionCenter, int lifetimeMS, bool playSound = true)
            : base(map, positionCenter, lifetimeMS, MagicStructureType.GATE_PORTAL)
        {
            PositionCenter = positionCenter;
            _pIDPortal = ParticleHandler.GetNextParticleID();
            // Example: a center of (500, 300) gives a rectangle at (468, 236), 64 wide and 128
            // tall.
            _globalRect = new Rectangle((int)(positionCenter.X - 32), (int)(positionCenter.Y - 64), 64, 128);
            CanRightClick = true;
            CursorOverrideType = CursorType.USE;
            _playSound = playSound;
            if (playSound)
            {
                Audio.AudioHandler.PlayPositionalSoundFX("xenoid_warp_gate_creation", positionCenter);
            }

        }
        public override bool IsAtPoint(Vector2 globalPosition)
        {
            if (Utils.GeomUtils.IsWithinBounds(globalPosition.X, globalPosition.Y, _globalRect))
            {
                return true;
            }

            return false;
        }

        public override void RightClicked(Vector2 globalPOsition)
        {
            //remove ongoing teleports
            for (int i = _teleportTargets.Count - 1; i >= 0; i--)
            {
                if (_teleportTargets[i] == SpaceGame._playerEntity)
                {
                    _teleportTargets.RemoveAt(i);
                    _teleportTimeSoFarMS.RemoveAt(i);
                }
            }
            //teleport request
            Audio.AudioHandler.PlayPositionalSoundFX("xenoid_warp_gate_creation", PositionCenter);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/xenolith_activate", SpaceGame._playerEntity.CurGlobalCenter, ParticleDepth.OVER_LIGHTING);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/xenolith_activate", DestinationPositionCenter, ParticleDepth.OVER_LIGHTING);
            // The host moves the player itself; a client only asks the server for the top-left
            // position it wants.
            if (NetworkUtils.IsHost)
            {
                ServerTeleportTarget(SpaceGame._playerEntity);
            }
            else
            {   
                // Same math as ServerTeleportTarget: a 32 by 64 player and a destination of (2000,
                // 1000) give (1984, 968).
                Vector2 globalPosition = DestinationPositionCenter + new Vector2(-SpaceGame._playerEntity.Width/2, -SpaceGame._playerEntity.Height/2);
                SteamNetworkClient.SendPlayerRequestTeleport(SpaceGame._playerEntity, globalPosition);
            }
        }

        public override void Died()
        {
            if (_playSound)
            {
                Audio.AudioHandler.PlayPositionalSoundFX("xenoid_warp_gate_close", PositionCenter);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Distance to the local player only; beyond 1500 the cue is not updated on this frame.
            float dist = Utils.GeomUtils.distance(PositionCenter, SpaceGame._playerEntity.CurGlobalCenter);
            if (dist < 1500)
            {
                _activeLoop = Audio.AudioHandler.UpdatePersistentCue(_activeLoop, "xenoid_gate_loop", dist);
            }

            ParticleHandler.TriggerManagedPersistent(_pIDPortal, "ParticleEffects/xenoid_spacetime_tunnel", this.PositionCenter, ParticleDepth.UNDER_CREATURES);
            _map.NaiveLightRadiusDynamic(PositionCenter, 10);
            //teleport logic server-side..
            //teleport stuff

            if (!NetworkUtils.IsHost) { return; }

            Chunk cChunk = _map.GetChunkAtPoint(PositionCenter);
            List<LivingEntity> cTargets = new List<LivingEntity>();

            if (cChunk != null)
            {
                int nearbyMobsCount = cChunk.NearbyMobs.Count;
                for (int i = 0; i < nearbyMobsCount; i++)
                {
                    LivingEntity nextMobEntity = cChunk.NearbyMobs[i];

                    // Xenoids are never picked up by the gate.
                    if (!(nextMobEntity is Xenoid))
                    {
                        if(Utils.GeomUtils.isWithin(nextMobEntity.CurGlobalCenter, this.PositionCenter, 64))
                        {
                            if (_map.IsLineOfSight(this.PositionCenter, nextMobEntity.CurGlobalCenter))
                            {
                                cTargets.Add(nextMobEntity);
                            }
                        }
                    }
                }
            }
            foreach (PlayerEntity player in _map.Players)
            {
                // A player counts only while standing still in the idle or crouch animation, so
                // moving through the gate doesn't charge it.
                if (player.VelX == 0 && player.VelY == 0)
                {
                    if (player._animationPlayer.CurrentAnimation == "idle" || player._animationPlayer.CurrentAnimation == "crouch")
                    {
                        if (Utils.GeomUtils.isWithin(player.CurGlobalCenter, this.PositionCenter, 64))
                        {
                            if (_map.IsLineOfSight(this.PositionCenter, player.CurGlobalCenter))
                            {
                                cTargets.Add(player);
                            }
                        }
                    }
                }
            }

            // SeenTarget runs before the countdown in the same Update, so a seen target gains
            // twice the elapsed time and loses it once, netting +elapsed per frame. At 16 ms
            // frames a fresh entry starts at 32, drops to 16 in the same Update, and reaches 2000
            // after 125 frames in a row.
            foreach (LivingEntity entity in cTargets)
            {
                SeenTarget(gameTime, entity);
            }

            //tick down the existing ones..
            for (int i = _teleportTargets.Count - 1; i >= 0; i--)
            {
                int timeSoFar = _teleportTimeSoFarMS[i];
                // Milliseconds is only the millisecond part of the TimeSpan, 0 to 999; on a frame
                // with zero elapsed time a new entry stays at 0 and is removed at once.
                timeSoFar -= gameTime.ElapsedGameTime.Milliseconds;

                if (timeSoFar <= 0)
                {
                    _teleportTimeSoFarMS.RemoveAt(i);
                    _teleportTargets.RemoveAt(i);
                }
                else if (timeSoFar >= 2000)
                {
                    // Read the target before its entry is removed, because RemoveAt shifts the
                    // list.
                    LivingEntity target = _teleportTargets[i];
                    _teleportTimeSoFarMS.RemoveAt(i);
                    _teleportTargets.RemoveAt(i);
                    //teleport...
                    ServerTeleportTarget(target);

                }
                else
                {
                    _teleportTimeSoFarMS[i] = timeSoFar;
                }
            }
        }
        private void ServerTeleportTarget(LivingEntity teleportTarget)
        {
            if (!NetworkUtils.IsHost) { return; }
            // Subtracts half the target's size from the destination center, so the target's center
            // lands there.
            Vector2 globalPosition = DestinationPositionCenter + new Vector2(-teleportTarget.Width/2, -teleportTarget.Height/2);

            PlayerEntity asPlayer = teleportTarget as PlayerEntity;
            if (asPlayer != null)
            {
                // The host's own player is moved, and then the peers are told.
                if (asPlayer == SpaceGame._playerEntity)
                {
                    _map.Teleport(teleportTarget, globalPosition);
                    SteamNetworkServer.SendPlayerTeleportToPeers(SpaceGame._playerEntity, globalPosition);
                }
                else
                {   
                    // A remote player is moved, then the chunk at the destination and those around
                    // it are sent to that player's SteamID before the teleport notice goes out to
                    // the peers.
                    _map.Teleport(teleportTarget, globalPosition);

                    //send all chunks around..
                    List<Chunk> chunksAround = _map.GetChunkAndSurroundingChunks(globalPosition);
                    foreach (Chunk cChunk in chunksAround)
                    {
                        SteamNetworkServer.SendChunkData(asPlayer.SteamID, cChunk);
                    }
                    //send teleport..
                    SteamNetworkServer.SendPlayerTeleportToPeers(asPlayer, globalPosition);
                }
            }
            else
            {
                // Mobs are only moved on the host map; nothing is sent from here.
                _map.Teleport(teleportTarget, DestinationPositionCenter + new Vector2(-teleportTarget.Width / 2, -teleportTarget.Height / 2));

            }
        }

        private void SeenTarget(GameTime gameTime, LivingEntity target)
        {
            if (_teleportTargets.Contains(target))
            {
                // IndexOf finds the target's slot, which is also the slot of its timer.
                int index = _teleportTargets.IndexOf(target);
                int timeSoFar = _teleportTimeSoFarMS[index];
                timeSoFar += gameTime.ElapsedGameTime.Milliseconds * 2;
                _teleportTimeSoFarMS[index] = timeSoFar;
            }
            else
            {
                _teleportTargets.Add(target);
                _teleportTimeSoFarMS.Add(gameTime.ElapsedGameTime.Milliseconds * 2);
            }
        }

        /// <summary>
        /// Writes only the destination, as two floats, X then Y; NetworkDeserialize must read them
        /// in the same order.
        /// </summary>
        public override void NetworkSerialize(BinaryWriter binWriter)
        {

            binWriter.Write(DestinationPositionCenter.X);
            binWriter.Write(DestinationPositionCenter.Y);
        }
        public override void NetworkDeserialize(BinaryReader binReader)
        {
            float xVal = binReader.ReadSingle();
            float yVal = binReader.ReadSingle();

            this.DestinationPositionCenter = new Vector2(xVal, yVal);

        }
    }
}
