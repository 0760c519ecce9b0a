/*
 * Runs a timed fuse for an explosive item. A LIGHT action starts the fuse, and each Update adds
 * elapsed milliseconds until the fuse time is reached. At that point the host issues an EXPLODE
 * action. While the fuse burns, one persistent particle slides between two sprite offsets in step
 * with fuse progress. Actions take effect here only on the host or when they come from the server,
 * but every call is still passed to the base item handler.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using ProjectMercury.Emitters;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.Items.Explosives
{
    class Bomb : InventoryItem
    {
        /// <summary>
        /// Milliseconds burned so far, checked against _fuseTime (3000 by default) in HandleTiming.
        /// </summary>
        protected double _curFuseTime = 0;
        protected double _fuseTime = 3000;

        private Vector2 _fuseStartOffset = new Vector2(21, 0);
        private Vector2 _fuseEndOffset = new Vector2(17, 7);

        private bool _exploded;
        /// <summary>
        /// Set by a LIGHT action and never cleared, so CanIgnite refuses a second light.
        /// </summary>
        public bool _fuseStarted;

        protected bool _displayFuse = true;

        /// <summary>
        /// One particle ID is reserved per bomb and reused every frame for the persistent fuse
        /// effect.
        /// </summary>
        int _pIDLitFuse;

        public Bomb(string imageName)
            : base(0, 0, ContentHandler.GetItemTextureBounds(imageName))
        {
            Stackable = true;

            _pIDLitFuse = ParticleHandler.GetNextParticleID();
        }

        public override bool CanIgnite()
        {
            if (_fuseStarted)
            {
                return false;
            }
            return true;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            HandleTiming(gameTime);
            HandleFuse(gameTime);
        }

        protected void HandleTiming(GameTime gameTime)
        {
            if (_fuseStarted && !_exploded)
            {
                // count up fuse time
                _curFuseTime += gameTime.ElapsedGameTime.TotalMilliseconds;

                // if fuse finished, explode
                if (_curFuseTime >= _fuseTime)
                {
                    if (NetworkUtils.IsHost) // only host should have authority to actually do it
                        DoItemAction(ItemAction.EXPLODE, false, Vector2.Zero, 0, SpaceGame._playerEntity);
                }
            }
        }

        protected virtual void HandleFuse(GameTime gameTime)
        {
            if (_displayFuse && _fuseStarted && !_exploded)
            {
                // Example: at 1500 of 3000 ms the burn point sits halfway, at (19, 3.5) from Pos.
                Vector2 fuseBurnPos = Vector2.Lerp(_fuseStartOffset, _fuseEndOffset, (float)(_curFuseTime / _fuseTime));

                if (IsInWorld)
                {
                    ParticleHandler.TriggerManagedPersistent(_pIDLitFuse, "ParticleEffects/lit_fuse", Pos + fuseBurnPos, ParticleDepth.OVER_LIGHTING);
                }    
            }
        }

        public override void DoItemAction(ItemAction itemAction, bool fromServer, Vector2 additionalVector, int additionalInt, PlayerEntity fromPlayer)
        {
            if (NetworkUtils.IsHost || fromServer)
            {
                switch (itemAction)
                {
                    case ItemAction.LIGHT:
                        _fuseStarted = true;
                        break;

                    case ItemAction.EXPLODE:
                        _exploded = true;
                        Explode();
                        break;
                }
            }
            // Forwarded on every call, even when the action wasn't applied locally. The vector and
            // player arguments are dropped.
            base.DoItemAction(itemAction, fromServer, Vector2.Zero, additionalInt, null);
        }

        public virtual void Explode()
        {
            CameraHandler.ShakeScreen(25, 1000);
            if (IsInWorld)
            {
                ParticleHandler.TriggerManagedOnce("ParticleEffects/barrel_bomb", CurGlobalCenter, ParticleDepth.OVER_LIGHTING);
                // Blast size grows with stack size. Amount 3 gives 9, and any stack of 9 or more
                // caps at 15.
                _map.BetterExplosion(CurGlobalCenter, 24, Math.Min(6 + Amount, 15));
                _map.RemoveItemFromWorld(this);
                IsDead = true;
            }            
        }
    }
}
