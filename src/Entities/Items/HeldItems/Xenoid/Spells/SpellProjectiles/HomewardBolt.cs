/*
 * Sends whatever a player's bolt hits back toward a homeward anchor. On an entity hit, only the
 * local player's own bolts act. The host picks a destination and teleports the target, telling
 * peers when the target is a player; a client instead asks the host, sending its last xenolith's
 * id. Destinations are tried in order: nearest valid homeward totem, then last xenolith, then
 * closest xenolith. On the host, hitting a living xenostone marks it homeward and drops a husk
 * item beside the owner's xenolith.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Utils;
using SignsOfLife.Network;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class HomewardBolt : MagicProjectile
    {
        public HomewardBolt(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner, 
            LivingEntity target, int alienEnergyValue, float damageMod) 
            : base(spell, map, x, y, velocity, owner, target, alienEnergyValue, damageMod)
        {
            HarmsPlayers = true;
            HarmsMobs = true;
            HarmsOwner = true;

            NoticesGravity = false;
            Seeking = false;
            CollidesWithGround = true;
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);

            // The base handling above has already run in every case; the checks below only decide
            // whether a teleport happens.
            if (lE == null)
            {
                return;
            }

            if (!lE.CanBeTeleported)
            {
                return;
            }

            if (!lE._canShoveAround)
            {
                //Tank mobs
                return;
            }

            if (Owner is PlayerEntity pe)
            {
                // Only the machine whose local player fired the bolt acts on the hit, so one shot
                // does not start a teleport on every machine.
                if (pe == SpaceGame._playerEntity)
                {
                    if (NetworkUtils.IsHost)
                    {
                        //find nearest totem
                        var totem = pe.GetNearestValidHomewardTotem();
                        bool success = false;
                        var teleportArea = Vector2.Zero;

                        if (totem != null)
                        {
                            // Centers the entity horizontally on the totem and lines its bottom up
                            // with the totem's bottom. Example: a totem at (100,200) sized 32x64
                            // and an entity sized 20x40 give (106,224).
                            teleportArea = new Vector2(totem.X + totem.Width / 2 - lE.Width / 2, totem.Y + totem.Height - lE.Height);
                            success = true;
                        }
                        else
                        {
                            //Find lastXenolith
                            SP_Xenolith xeno = null;
                            var lastXenolith = pe.GetLastXenolith();
                            if (lastXenolith != null)
                            {
                                xeno = lastXenolith;
                            }
                            else
                            {
                                xeno = pe.GetClosestXenolith();
                            }

                            if (xeno != null)
                            {
                                // A xenolith destination uses its GlobalCenter as is, without the
                                // size adjustment used for totems.
                                teleportArea = xeno.GlobalCenter;
                                success = true;
                            }
                        }

                        // With no totem and no xenolith there is nowhere to send the target, so
                        // the hit has no further effect.
                        if (success == false)
                        {
                            return;
                        }

                        //Check if LE is playerEntity
                        if (lE is PlayerEntity)
                        {
                            _map.Teleport(lE, teleportArea);

                            // Peers are told about the player entity that was hit, and they
                            // get the destination point.
                            SteamNetworkServer.SendPlayerTeleportToPeers((PlayerEntity)lE, teleportArea);
                        }
                        else
                        {
                            _map.Teleport(lE, teleportArea);
                            // Non-player targets are not announced to peers here; they are only
                            // flagged _important after the move.
                            lE._important = true;
                        }


                    }
                    else
                    {
                        // Clients do not pick a destination; they send the target and their last
                        // xenolith's id to the host.
                        SteamNetworkClient.SendPlayerRequestHomeward(SpaceGame._playerEntity, lE, SpaceGame._playerEntity.GetLastXenolithGuid());
                    }
                }
            }
        }

        protected override void HitStaticPrefab(StaticPrefab staticPrefab, Vector2 collisionPoint)
        {
            base.HitStaticPrefab(staticPrefab, collisionPoint);

            // Only the host handles xenostone hits, and only for player-owned bolts that have a
            // xenolith to drop near.
            if(staticPrefab.StaticPrefabType == StaticPrefabType.LIVING_XENOSTONE)
            {
                if (NetworkUtils.IsHost)
                {
                    if(Owner is PlayerEntity pe)
                    {
                        SP_Xenolith xeno = null;
                        var lastXenolith = pe.GetLastXenolith();
                        if (lastXenolith != null)
                        {
                            xeno = lastXenolith;
                        }
                        else
                        {
                            xeno = pe.GetClosestXenolith();
                        }

                        if (xeno != null)
                        {
                            staticPrefab.SetState("homeward", true, 0);

                            var husk = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.LIVING_XENOSTONE_HUSK);

                            var dropMinX = xeno.X + 160;

                            var dropY = xeno.Y + xeno.Height - 32;

                            // Places the husk at a random X in [xeno.X + 160, xeno.X + 352 -
                            // husk.Width), so it lies fully inside a 192-pixel strip, and rests
                            // its bottom on xeno.Y + xeno.Height - 32. Example: xeno.X 1000 and
                            // husk width 32 give X from 1160 up to 1320.
                            husk.X = (float) (MathUtils.random.NextDouble() * (192 - husk.Width)) + dropMinX;
                            husk.Y = dropY - husk.Height;

                            _map.ServerOnlyAddItem(husk);
                        }
                    }
                }
            }
        }

        protected override void ExplodeFX()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/spell_homeward_impact", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING);
        }

        protected override void HandleDurationFX()
        {
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spell_homeward", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING);
        }
    }
}
