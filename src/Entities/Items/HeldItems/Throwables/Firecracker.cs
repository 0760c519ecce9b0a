/*
 * Firecracker is an abstract stackable firework whose subclasses supply a sprite and a pop count.
 * Explode starts a sequence of pops. Both Update overloads, one for an item lying in the world and
 * one for an item in a player's hand, call HandlePops. HandlePops fires a pop every
 * POP_INTERVAL_MS and catches up on several pops within one long frame. After the last pop,
 * FinishPack removes the item from the world, or takes one from the held stack and resets the
 * rest.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables
{
    /// <summary>
    /// A pack of firecrackers: once the fuse burns down it pops numPops times, one small blast
    /// every POP_INTERVAL_MS, wherever it is (in the world or in the hand).
    /// </summary>
    abstract class Firecracker : ThrowableFirework
    {
        const double POP_INTERVAL_MS = 40;

        int _numPops;
        int _popsRemaining;
        double _timeUntilPop;

        public Firecracker(string itemSpriteName, int numPops) : base(itemSpriteName)
        {
            _numPops = numPops;
            Stackable = true;
            Description = "A pack of " + numPops + " firecrackers on one fuse. Light it and get away.";
        }

        public override void Explode()
        {
            // Explode is ignored while a sequence is running, so a repeated call does not restart
            // the count.
            if (_popsRemaining > 0)
            {
                return;
            }
            _exploded = true;
            _popsRemaining = _numPops;
            // Zero means the first pop happens on the next HandlePops.
            _timeUntilPop = 0;
        }

        public override void Update(GameTime gameTime, Maps.Map map)
        {
            base.Update(gameTime, map);
            HandlePops(gameTime);
        }

        public override void Update(GameTime gameTime, Maps.Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);
            HandlePops(gameTime);
        }

        void HandlePops(GameTime gameTime)
        {
            if (_popsRemaining <= 0)
            {
                return;
            }
            _timeUntilPop -= gameTime.ElapsedGameTime.TotalMilliseconds;
            // The loop catches up on missed pops. A 100 ms frame right after Explode takes the
            // timer to −100, then −60, −20 and 20, which fires three pops.
            while (_timeUntilPop <= 0 && _popsRemaining > 0)
            {
                _timeUntilPop += POP_INTERVAL_MS;
                _popsRemaining--;
                FirecrackerExplode(gameTime);
            }
            // Reaching zero here means the last pop happened in this call, so FinishPack runs once
            // per sequence.
            if (_popsRemaining == 0)
            {
                FinishPack();
            }
        }

        /// <summary>
        /// One pop, somewhere just around the pack.
        /// </summary>
        protected virtual void FirecrackerExplode(GameTime gameTime)
        {
            // Next(21) returns 0 to 20, so each axis is offset by −10 to +10 units.
            Vector2 offset = new Vector2(MathUtils.random.Next(21) - 10, MathUtils.random.Next(21) - 10);
            Vector2 center;
            Maps.Map map;
            if (IsInWorld)
            {
                center = CurGlobalCenter;
                map = _map;
            }
            else if (_curPlayerEntity != null)
            {
                // In the hand, pops happen at the front hand bone, shifted by the held fuse
                // offset.
                center = GetGlobalBonePosition(_curPlayerEntity, "man_hand_front", _heldFuseOffset);
                map = _curPlayerEntity.Map;
            }
            else
            {
                // A pack that is neither in the world nor held still uses up a pop, but nothing
                // happens.
                return;
            }
            if (map == null)
            {
                return;
            }
            map.BetterExplosion(center + offset, 1.0f, 2, true, false, Owner);
            map.LightRadiusSimple(center + offset, 3.0f);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/firework_fireCracker", center + offset, ParticleDepth.OVER_LIGHTING);
            AudioHandler.PlayPositionalSoundFX("firecracker", center + offset);
        }

        /// <summary>
        /// A spent pack is gone: from the world, or one piece from the hand's stack.
        /// </summary>
        void FinishPack()
        {
            if (IsInWorld)
            {
                IsDead = true;
                if (_map != null)
                {
                    _map.RemoveItemFromWorld(this);
                }
                return;
            }
            // When held, a finished sequence uses up one firecracker from the stack.
            Amount -= 1;
            if (Amount <= 0)
            {
                if (getContainer() != null)
                {
                    // The last one in the stack is removed from its container.
                    getContainer().RemoveItem(this, true, -1, false);
                }
            }
            else
            {
                // When firecrackers remain, the stack is reset with ResetThrowableFirework.
                ResetThrowableFirework();
            }
        }
    }
}
