/*
 * Implements a throwable explosive charge that cannot be lit and instead goes off when a
 * projectile hits it. DamagedByProjectile asks for the EXPLODE action, and DoItemAction runs
 * Explode only offline, on the host, or when the action comes from the server, so a remote client
 * waits for the server.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades
{
    class ThrownExplosiveCharge : Throwable
    {
        private bool _exploded;

        public ThrownExplosiveCharge() : base("explosive_charge")
        {
            Name = "Explosive Charge";
            Description = "A hunk of volatile explosives.";
            NewInventoryItemType = InventoryItemType.EXPLOSIVE_CHARGE;
            ProjectileCollisions = true;
            _hitsMobs = false;
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
        }

        public override bool CanIgnite()
        {
            // The charge can never be ignited; a projectile hit is what sets it off.
            return false;
        }

        public override void DamagedByProjectile(DynamicEntity entityDamager, Projectile projectile, Vector2 collisionPoint, DamageType damageType)
        {
            base.DamagedByProjectile(entityDamager, projectile, collisionPoint, damageType);
            // This passes fromServer false, so on a client of a remote server the hit does not set
            // off the blast locally.
            DoItemAction(ItemAction.EXPLODE, false, Vector2.Zero, 0);
        }

        public override void DoItemAction(ItemAction itemAction, bool fromServer, Vector2 additionalVector, int additionalInt, PlayerEntity fromPlayer = null)
        {
            if ((NetworkUtils.IsConnectedToRemoteServer == false || fromServer == true) && itemAction == ItemAction.EXPLODE)
            {
                Explode();
            }
            base.DoItemAction(itemAction, fromServer, additionalVector, additionalInt);
        }

        public void Explode()
        {
            _exploded = true;
            IsDead = true;

            // Blast values grow with Amount and are capped: for Amount 3 they are 15 and 5, and
            // the caps of 24 and 12 are reached at Amount 12 and 10.
            _map.BetterExplosion(CurGlobalCenter, Math.Min(12 + Amount, 24), Math.Min(2 + Amount, 12), false, null);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/TNT_blast", CurGlobalCenter, ParticleDepth.OVER_LIGHTING);
            AudioHandler.PlayPositionalSoundFX("weapon_tnt_explode", CurGlobalCenter);
        }
    }
}
