/*
 * Runs a two-state turret. ToggleDeploy flips _deployed and starts a timed transform, and Update
 * counts that transform down. Once the turret is active, Update fires on the host. A shot needs an
 * expired cooldown, a target from FindTarget and one ammo taken from the turret's window; only
 * then is the cooldown reset and a 9mm round spawned toward the target. The deployed flag travels
 * in network messages, and removal from the world folds the turret back.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.RiggedItems
{
    /// <summary>
    /// A small steel turret. Placed in the world and switched on from its window it unfolds,
    /// then shoots 9mm rounds (taken from the window's ammo slot) at the nearest creature hostile
    /// to players within range.
    /// </summary>
    class TurretSteel : RiggedContainer
    {
        /// <summary>
        /// RANGE is in world units and caps the target distance. The two times are in milliseconds,
        /// so at 350 ms the turret fires at most about 2.9 shots a second.
        /// </summary>
        const float RANGE = 600f;
        const double FIRE_DELAY_MS = 350;
        const double TRANSFORM_TIME_MS = 800;

        public bool _deployed;
        public bool _transforming;
        double _transformTimeRemaining;
        double _fireCooldown;

        public TurretSteel() : base("turret_steel", new GUMP_Turret())
        {
            Name = "Steel Turret";
            Description = "A compact automated turret. Load it with 9mm rounds and switch it on.";
            NewInventoryItemType = InventoryItemType.TURRET_STEEL;
            WorldCursorOverrideType = CursorType.USE;
            AddAnimation("default", ContentHandler.GetAnimation("Animations/RiggedItems/Turrets/steel_turret_default"));
            AddAnimation("deploy", ContentHandler.GetAnimation("Animations/RiggedItems/Turrets/steel_turret_deploy"));
            AddAnimation("undeploy", ContentHandler.GetAnimation("Animations/RiggedItems/Turrets/steel_turret_undeploy"));
            AnimationPlayer.StartAnimation("default", false);
        }

        public bool IsActive()
        {
            return _deployed && !_transforming;
        }

        public void ToggleDeploy()
        {
            ToggleDeploy(!_deployed);
        }

        public void ToggleDeploy(bool on)
        {
            // A request for the state it already has, or a toggle while it is not placed, does
            // nothing. Otherwise the flag changes at once, but IsActive stays false until the 800
            // ms transform ends.
            if (on == _deployed || !IsInWorld)
            {
                return;
            }
            _deployed = on;
            _transforming = true;
            _transformTimeRemaining = TRANSFORM_TIME_MS;
            AnimationPlayer.TransitionToAnimation(on ? "deploy" : "undeploy", 0.1f);
            AudioHandler.PlayPositionalSoundFX(on ? "turret_deploy" : "turret_undeploy", CurGlobalCenter);
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            if (_transforming)
            {
                _transformTimeRemaining -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_transformTimeRemaining <= 0)
                {
                    _transforming = false;
                }
            }
            // Clients still count the transform down, but only the host counts the cooldown, picks
            // targets and spends ammo.
            if (!IsActive() || !NetworkUtils.IsHost)
            {
                return;
            }
            // The cooldown keeps falling while there is no target or ammo and goes negative, so
            // the next valid shot fires at once.
            _fireCooldown -= gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_fireCooldown > 0)
            {
                return;
            }
            LivingEntity target = FindTarget();
            if (target == null)
            {
                return;
            }
            GUMP_Turret gump = GetContainerUI() as GUMP_Turret;
            // Ammo is taken only after a target is found, so an idle turret spends no rounds. A
            // NULL result skips the shot and leaves the cooldown unset.
            if (gump == null || gump.TakeAmmo() == InventoryItemType.NULL)
            {
                return;
            }
            _fireCooldown = FIRE_DELAY_MS;
            Vector2 muzzle = CurGlobalCenter;
            // Radians from the turret center to the target center. For example, a target 100 units
            // along X and 100 along Y gives atan2(100, 100) = pi/4.
            float angle = (float)Math.Atan2(target.CurGlobalCenter.Y - muzzle.Y, target.CurGlobalCenter.X - muzzle.X);
            IsFlipped = target.CurGlobalCenter.X < muzzle.X;
            EntityHandler.AddTopProjectile(map, new Round_9mm(muzzle.X, muzzle.Y, 2, 2, angle, this, 1f));
            AudioHandler.PlayPositionalSoundFX("gun_pistol_fire", muzzle);
        }

        LivingEntity FindTarget()
        {
            if (CurChunk == null)
            {
                return null;
            }
            LivingEntity closest = null;
            // Because the best distance starts at RANGE, only creatures strictly closer than 600
            // qualify. The nearest one in line of sight wins, and on a tie the first one seen is
            // kept.
            float closestDistance = RANGE;
            foreach (LivingEntity livingEntity in CurChunk.NearbyMobs)
            {
                if (livingEntity is PlayerEntity || !livingEntity.HostileToPlayer || livingEntity.IsDead || livingEntity.Dying)
                {
                    continue;
                }
                float distance = GeomUtils.distance(CurGlobalCenter, livingEntity.CurGlobalCenter);
                // The line-of-sight test runs only for creatures that already beat the current
                // best distance.
                if (distance < closestDistance && _map.IsLineOfSight(CurGlobalCenter, livingEntity.CurGlobalCenter, null, false))
                {
                    closest = livingEntity;
                    closestDistance = distance;
                }
            }
            return closest;
        }

        /// <summary>
        /// The turret resets straight to folded with no transform, so a turret placed again starts
        /// inactive.
        /// </summary>
        public override void RemovedFromWorld(Map map)
        {
            base.RemovedFromWorld(map);
            _deployed = false;
            _transforming = false;
            AnimationPlayer.StartAnimation("default", false);
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            outmsg.Write(_deployed);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            _deployed = inmsg.ReadBoolean();
            // The received state jumps straight to the matching animation and starts no transform
            // timer.
            AnimationPlayer.StartAnimation(_deployed ? "deploy" : "default", false);
        }
    }
}
