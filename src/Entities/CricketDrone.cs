/*
 * Defines a harmless drone that adds random hops to the inherited wandering AI. The constructor
 * loads no attack animation and sets a zero attack range, and UpdateWithAI runs the base AI first
 * and then may start a jump.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// A small hopping maintenance drone; harmless, it hops about at random.
    /// </summary>
    class CricketDrone : SimpleRiggedMob
    {
        public CricketDrone()
            : base("Cricket Drone", 24, 16, 9f)
        {
            _livingEntityType = LivingEntityType.CRICKET_DRONE;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/CricketDrone/cricket_drone_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/CricketDrone/cricket_drone_walk"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/CricketDrone/cricket_drone_die"));
            StartIdle();
            // No attack animation is loaded, so the attack range is zero and the drone is not
            // hostile.
            _wanderAttackRange = 0f;
            fp = 0.5f;
            HostileToPlayer = false;
            _bloodSpray = false;
            CanBleed = false;
        }

        /// <summary>Hops now and then while it wanders.</summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            // A hop is tried only when fn has reached fm and the drone is on the ground, and then
            // only 30% of the time, so about three in ten passing checks start a jump; min and max
            // durations are both 500, so each hop lasts exactly 500 ms.
            if (fn >= fm && IsOnGround() && MathUtils.random.NextDouble() < 0.3)
                PerformAction(LivingEntityAction.JUMP, 500, 500);
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.MICROCHIP, 0, 1, 0.5f);
        }
    }
}
