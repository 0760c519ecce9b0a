/*
 * Lobs a slow-falling bolt with a zero damage range that turns into an MS_MendArea structure where
 * it lands. Gravity is scaled to 0.2, and the bolt lights a radius of 5 around itself while
 * flying. On hitting ground or an entity it marks itself dead and, on the host only, creates the
 * area and sends it out over the network.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.MagicStructures;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class MendAreaBolt : MagicProjectile
    {
        public MendAreaBolt(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner, LivingEntity target, int alienEnergyValue, float damageMod) 
            : base(spell, map, x, y, velocity, owner, target, alienEnergyValue, damageMod)
        {
            HarmsPlayers = true;
            HarmsMobs = true;
            HarmsOwner = true;

            NoticesGravity = true;
            Seeking = false;
            CollidesWithGround = true;
            _gravityScale = 0.2f;

            MinDamage = 0f;
            MaxDamage = 0f;

            // A fresh particle ID gives this bolt's persistent trail its own slot in
            // ParticleHandler.
            _pID = ParticleHandler.GetNextParticleID();

            LifeTime = 10000;
        }

        protected override void HandleDurationFX()
        {
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spell_mendArea", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING);
            _map.LightRadiusSimple(this.Pos, 5);
        }

        /// <summary>
        /// Left empty, so no impact particles play when the bolt ends.
        /// </summary>
        protected override void ExplodeFX()
        {
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            IsDead = true;
            BecomeAOE();
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);
            IsDead = true;
            BecomeAOE();
        }

        private void BecomeAOE()
        {
            // Only the host creates the area; on other machines this method adds nothing. The
            // value 60000 is passed to MS_MendArea unchanged.
            if(NetworkUtils.IsHost)
            {
                var a = new MS_MendArea(_map, Pos, 60000);
                _map.AddMagicStructure(a);
                SteamNetworkClient.SendPlayerCreateMagicStructure(SpaceGame._playerEntity, a);
            }
        }
    }
}
