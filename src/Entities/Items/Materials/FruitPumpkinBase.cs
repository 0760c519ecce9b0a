/*
 * Base for pumpkin fruits that can be stomped into a smashed, fading husk. A STOMP action swaps in
 * the smashed sprite, turns off further stomping, suction and manual pickup, and emits gibs plus a
 * particle effect sized by _large. On the host it also pops a seed stack and one or two rinds.
 * Update then advances a timer from the stomp: fading starts at 3000 ms, FadeOutFactor reaches 0
 * at 5000 ms, and at that point the host marks the item dead. Subclasses supply the sprite names,
 * fullness, seed count and size through the constructor.
 */
using SignsOfLife.Maps;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using SignsOfLife.Entities.Items.HeldItems.Consumables;
using SignsOfLife.Entities.Items.HeldItems.Misc.Seeds;

namespace SignsOfLife.Entities.Items.Materials
{
    class FruitPumpkinBase : Fruit
    {
        /// <summary>
        /// Set once by a STOMP action; only while it is true does Update advance the fade timer.
        /// </summary>
        bool _stomped;
        /// <summary>
        /// Milliseconds elapsed since the stomp, on every peer that applied it.
        /// </summary>
        float _curTimeMS;
        Rectangle _smashedSpriteBounds;
        /// <summary>
        /// Set from the numSeeds constructor argument; a subclass may also set it.
        /// </summary>
        protected int _numSeeds = 1;
        bool _large;

        /// <summary>
        /// Delay after the stomp before fading begins.
        /// </summary>
        static float TIME_TILL_FADE_OUT = 3000;
        /// <summary>
        /// Length of the fade; the item is dead on the host after 3000 + 2000 = 5000 ms.
        /// </summary>
        static float FADE_OUT_TIME = 2000;

        /// <summary>
        /// Spread and speed range handed to EmitGibs: a range of π/4 radians, with speeds between 4
        /// and 8.
        /// </summary>
        float _gibAngleRange = (float)Math.PI / 4;
        float _minGibVelocity = 4;
        float _maxGibVelocity = 8;
        /// <summary>
        /// Every name in this list is passed to EmitGibs, for large and normal pumpkins alike.
        /// </summary>
        List<String> _gibNames = new List<String> { "pumpkin_gib_0", "pumpkin_gib_1", "pumpkin_gib_2", "pumpkin_gib_3", "pumpkin_gib_4", "pumpkin_gib_5", "pumpkin_gib_6",
                                                  "pumpkinStem_gib_0", "pumpkinStem_gib_1", "pumpkinStem_gib_2",
                                                  "pumpkinGuts_gib_0", "pumpkinGuts_gib_1",
                                                  "pumpkinGuts_impactGib_0",
                                                  "pumpkinGuts_impactGib_1",
                                                  "pumpkinGuts_impactGib_2"};
        
        /// <summary>
        /// Enables stomping and caches the smashed sprite bounds now, so the stomp only has to swap
        /// them in.
        /// </summary>
        public FruitPumpkinBase(string defaultSpriteName, string smashedSpriteName, float fullnessRequired, int numSeeds, bool large) : base(defaultSpriteName, fullnessRequired)
        {
            Stackable = true;
            CanStomp = true;
            _smashedSpriteBounds = ContentHandler.GetItemTextureBounds(smashedSpriteName);            
            _numSeeds = numSeeds;
            _large = large;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            if(_stomped)
            {
                _curTimeMS += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                if (NetworkUtils.IsHost)
                {
                    // Only the host sets IsDead; other peers advance the timer and fade without
                    // removing the item themselves.
                    if (_curTimeMS >= TIME_TILL_FADE_OUT + FADE_OUT_TIME)
                    {
                        IsDead = true;
                    }
                }

                if (_curTimeMS >= TIME_TILL_FADE_OUT)
                {
                    // Linear fade, for example at 4000 ms: 1 - (4000 - 3000) / 2000 = 0.5, and at
                    // 5000 ms it reaches 0.
                    FadeOutFactor = 1 - (_curTimeMS - TIME_TILL_FADE_OUT) / FADE_OUT_TIME;
                }
            }
        }

        public override void DoItemAction(ItemAction itemAction, bool fromServer, Vector2 additionalVector, int additionalInt, PlayerEntity fromPlayer = null)
        {
            // Offline games and hosts apply actions directly; a client of a remote server applies
            // them only when fromServer is true.
            if (NetworkUtils.IsConnectedToRemoteServer == false || fromServer == true)
            {
                if (itemAction == ItemAction.STOMP)
                {                    
                    _stomped = true;
                    CanStomp = false;                    

                    SpriteBounds = _smashedSpriteBounds;
                    SuckableType = SuckableType.NONE;                    
                    AllowManualPickup = false;

                    // Both sizes emit the same gibs; only the particle effect name differs.
                    if (_large)
                    {
                        EmitGibs(_gibNames, _gibAngleRange, _minGibVelocity, _maxGibVelocity);
                        ParticleHandler.TriggerManagedOnce("ParticleEffects/pumpkinSmash_large", CurGlobalCenter, ParticleDepth.UNDER_LIGHTING);
                    }
                    else
                    {
                        EmitGibs(_gibNames, _gibAngleRange, _minGibVelocity, _maxGibVelocity);
                        ParticleHandler.TriggerManagedOnce("ParticleEffects/pumpkinSmash_normal", CurGlobalCenter, ParticleDepth.UNDER_LIGHTING);
                    }
                    

                    // Drops spawn only on the host: one SeedPumpkin stack of _numSeeds, plus one
                    // rind, or two rinds when _large.
                    if (NetworkUtils.IsHost)
                    {
                        SeedPumpkin seed = new SeedPumpkin();                        
                        seed.Amount = _numSeeds;
                        _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, seed, 5, 7);
                        _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, new ConsumablePumpkinRind(), 6, 7);
                        if(_large)
                        {
                            _map.PopItemAt(CurGlobalCenter.X, CurGlobalCenter.Y, new ConsumablePumpkinRind(), 6, 7);
                        }
                    }                                    
                }
            }

            // The base handler runs for every action, whether or not the stomp branch above ran.
            base.DoItemAction(itemAction, fromServer, additionalVector, additionalInt);
        }
    }
}
