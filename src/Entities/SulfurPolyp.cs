/*
 * Runs a rooted mob that, on the host only, checks each update whether its cooldown has expired
 * and a valid player is within 300 units. If so, it releases four sulfur clouds with random drift
 * and restarts a random 3 to 5 second cooldown. Clients run only the base update, so every puff is
 * created by the host.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// A rooted polyp that puffs clouds of sulfur gas while anything lingers near it.
    /// </summary>
    class SulfurPolyp : SimpleRiggedMob
    {
        /// <summary>
        /// Starts at zero, so the first player to come near triggers a puff immediately; while
        /// nobody is near it keeps counting down below zero.
        /// </summary>
        private int _puffCooldownMS;

        public SulfurPolyp()
            : base("Sulfur Polyp", 32, 32, 0f)
        {
            _livingEntityType = LivingEntityType.SULFUR_POLYP;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/SulfurPolyp/sulfur_polyp_idle"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/SulfurPolyp/sulfur_polyp_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/SulfurPolyp/sulfur_polyp_die"));
            StartIdle();
            _wanderAttackRange = -1f;
            fp = 0f;
            _canShoveAround = false;
            CanBeTeleported = false;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            if (Dying || !NetworkUtils.IsHost)
                return;

            _puffCooldownMS -= gameTime.ElapsedGameTime.Milliseconds;
            // While cooling down the player scan is skipped entirely.
            if (_puffCooldownMS > 0)
                return;
            foreach (PlayerEntity player in map.Players)
            {
                if (player.IsValidTarget() && GeomUtils.isWithin(player.CurGlobalCenter, CurGlobalCenter, 300f))
                {
                    // Next excludes its upper bound, so the cooldown is 3000 to 4999 ms.
                    _puffCooldownMS = MathUtils.random.Next(3000, 5000);
                    PlayAnimationOnce("attack");
                    for (int i = 0; i < 4; i++)
                    {
                        // X falls in [-1, 1) and Y in (-1, 0], so the clouds spread sideways and
                        // drift upward or level; for example, NextDouble 0.75 gives x = 0.5.
                        Vector2 velocity = new Vector2((float)(MathUtils.random.NextDouble() - 0.5) * 2f, -(float)MathUtils.random.NextDouble());
                        EntityHandler.AddTopProjectile(map, new SulfurCloud(CurGlobalCenter.X, Y, velocity, this));
                    }
                    // One puff per cooldown, however many players are in range.
                    break;
                }
            }
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.PROPELLANT, 0, 2, 0.5f);
        }
    }
}
