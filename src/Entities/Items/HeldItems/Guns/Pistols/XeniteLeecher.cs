/*
 * A held pistol-style item that drains glowing fuel stalks for alien energy. While the primary
 * attack is held, PrimaryAttackUpdate opens the device and scans nearby stalks inside a narrow
 * cone. After a second of steady aim at the same stalk, it depletes that stalk and starts an
 * energy mote at its tip. Update then moves the mote back to the gun. On arrival the mote either
 * refills one point of the player's alien energy or, when energy is full, plays the emitBale
 * animation. That animation's spawn_item keyframe drops an essence item. KeyframeTriggerEvent
 * chains the open, active, close and hold animations, and DrawEffect draws the beam cone once
 * opening has completed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Audio;
using SignsOfLife.Particles;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Spriter;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Guns.Pistols
{
    class XeniteLeecher : HeldItem
    {
        private static string _itemName = "Strange Energy Leecher";
        private static string _itemSpriteName = "xenite_leecher";
        private static string _effectTexturePath = "SpriteSheets/EffectsSpriteSheet";
        private static string _effectTextureMapPath = "SpriteSheets/EffectsSpriteSheetMap";
        
        /// <summary>
        /// Static, so every instance shares it, and each constructor call looks it up again.
        /// </summary>
        private static Rectangle _triangleFadeBounds;
        private Texture2D _effectsTexture;

        /// <summary>
        /// _openingTimeMS is set to this value when the open animation finishes, and reset to zero
        /// on attack start and stop; lights and the cone are drawn only while it is above zero.
        /// </summary>
        private double _maxOpenTimeMS = 500d;
        private double _openingTimeMS = 0;

        /// <summary>
        /// Aim must stay on one stalk for longer than this before the stalk is depleted.
        /// </summary>
        private double _maxSuckTimeMS = 1000d;
        private double _suckTimeMS = 0;
            
        private Vector2 _beamBegin = Vector2.Zero;
        private Vector2 _beamEnd = Vector2.Zero;
        
        private SP_XenostoneFuelStalk _suckingPrefab;
        /// <summary>
        /// True while a mote is flying from a depleted stalk toward the gun; cleared when it
        /// arrives.
        /// </summary>
        private bool _suckingEnergy;
        private Vector2 _energyPosition = Vector2.Zero;

        /// <summary>
        /// A fixed particle ID reserved once, so the persistent reload effect is updated in place
        /// each frame rather than spawned anew.
        /// </summary>
        private int _pIDReload;
        
        /// <summary>
        /// Passed back into UpdatePersistentCue each frame so the same looping sound keeps playing
        /// instead of starting over.
        /// </summary>
        private Cue _activeCue;
        private bool _laserOn;
        /// <summary>
        /// Set by PrimaryAttackStop and consumed in Update, which starts the close animation;
        /// PrimaryAttackUpdate clears it if firing resumes first.
        /// </summary>
        private bool _stopping;

        public XeniteLeecher() : base(_itemSpriteName)
        {
            Name = _itemName;
            NewInventoryItemType = InventoryItemType.XENITE_LEECHER;
            StartHoldAnimation();

            _hidesBackArm = true;

            // Hides these parts by name, so the item's animation draws without the arm, hand and
            // origin pieces.
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");

            _effectsTexture = ContentHandler.GetTexture(_effectTexturePath);
            _triangleFadeBounds = ContentHandler.GetCompiledRectangle(_effectTextureMapPath, "whiteTriangleFade2");
            _pIDReload = ParticleHandler.GetNextParticleID();
        }
        
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            // When open finishes, the item counts as fully open and moves to the active animation;
            // close and emitBale blend back to hold over 0.25.
            if (e.TriggerString == "animationComplete")
            {
                if(_holdAnimationPlayer.CurrentAnimation == "close" || _holdAnimationPlayer.CurrentAnimation == "emitBale")
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
                }
                else if(_holdAnimationPlayer.CurrentAnimation == "open")
                {
                    _openingTimeMS = _maxOpenTimeMS;
                    _holdAnimationPlayer.StartAnimation("active", false);
                }
            }
            else if(e.TriggerString == "spawn_item" && _curPlayerEntity == SpaceGame._playerEntity)
            {
                Vector2 pos = GetGlobalBonePosition(_curPlayerEntity, "xenite_leecher_coreFX", new Vector2(17, 0));
                
                ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_leecher_createBale", pos, ParticleDepth.OVER_LIGHTING);

                InventoryItem ii = InventoryItemHandler.GetNewInventoryItemByUniqueIDString("sol.xenite_essence");
                // Centres the item on the bone point; for a 16-wide item, X is pos.X minus 8.
                ii.X = pos.X - ii.Width / 2;
                ii.Y = pos.Y - ii.Height / 2;
                _curPlayerEntity.Map.ManagedAddItem(ii);
                
                AudioHandler.PlayPositionalSoundFX("xenite_leecher_createBale", pos, 0);
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            if(_holdAnimationPlayer.CurrentAnimation == "active")
            {
                // Distance from the local player lets the looping active sound fall off for other
                // players' leechers.
                float dist = GeomUtils.distance(playerEntity.CurGlobalCenter, SpaceGame._playerEntity.CurGlobalCenter);
                _activeCue = AudioHandler.UpdatePersistentCue(_activeCue, "xenite_leecher_active", dist, true);
            }

            if(_stopping)
            {
                // Waits until no blend is running and the device has not already returned to hold,
                // so the close animation does not cut into an open transition.
                if(_holdAnimationPlayer.CurrentAnimation != "hold" && !_holdAnimationPlayer.Transitioning)
                {
                    _stopping = false;
                    _holdAnimationPlayer.StartAnimation("close", false);
                }
            }

            if(_suckingEnergy && _curPlayerEntity != null)
            {
                Vector2 shootingPos = GetGlobalBonePosition(_curPlayerEntity, "xenite_leecher_core", new Vector2(17, 0));
                float dir = GeomUtils.getAimAngleRad(_energyPosition, shootingPos);
                Vector2 dirVector = GeomUtils.angleRadToVector(dir);
                // Moves at 250 units per second; a 16 ms frame gives a step of 4 units.
                float speed = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * 250;
                // Arrival counts once the remaining gap is within one step, so the mote never
                // overshoots the gun.
                if(GeomUtils.distance(_energyPosition, shootingPos) <= speed)
                {
                    // With energy already at maximum, the drained energy is turned into a bale
                    // through the emitBale animation instead.
                    if(_curPlayerEntity.AlienEnergy < _curPlayerEntity.MaxAlienEnergy)
                    {
                        _curPlayerEntity.AlienEnergy += 1;
                        _curPlayerEntity.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.XENOLITH, _curPlayerEntity, 2000, 1, false, false));
                    
                        AudioHandler.PlayPositionalSoundFX("xenite_leecher_replenish", shootingPos, 0);
                    }
                    else
                    {
                        _holdAnimationPlayer.StartAnimation("emitBale", false);
                    }
                    _suckingEnergy = false;
                    _suckTimeMS = 0;
                }
                else
                {
                    _energyPosition += dirVector * speed;
                }
            }

            // Also runs while the charge timer is above zero, so the reload effect sits on the
            // stalk tip during charging before the mote moves.
            if(_suckingEnergy || _suckTimeMS > 0)
            {
                ParticleHandler.TriggerManagedPersistent(_pIDReload, "ParticleEffects/fuel_stalk_reload", _energyPosition, ParticleDepth.OVER_LIGHTING);
            }
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStart(playerEntity);
            // Each new press starts with the device closed and no target, so charge time never
            // carries over between presses.
            _openingTimeMS = 0;
            _suckTimeMS = 0;
            _suckingPrefab = null;

            AudioHandler.PlayPositionalSoundFX("laser_toggle_on", playerEntity.CurGlobalCenter, 0);
            _laserOn = true;
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);
            _stopping = false;

            if(_holdAnimationPlayer.CurrentAnimation == "hold" && !_holdAnimationPlayer.Transitioning)
            {
                _holdAnimationPlayer.TransitionToAnimation("open", 0.25f);
            }

            // Gives the aim angle of the mouth. At a HoldRotation of 0, an unflipped holder gets
            // -5π/4 (the same direction as 3π/4), and a flipped holder gets -3π/4.
            float angle = _curPlayerEntity.HoldRotation - (float)Math.PI / 2;
            if (!_curPlayerEntity.IsFlipped)
            {
                angle -= (float)Math.PI;
                angle += (float)Math.PI / 4;
            }
            else
            {
                angle -= (float)Math.PI / 4;
            }
            
            Vector2 shootingPos = GetGlobalBonePosition(playerEntity, "xenite_leecher_core", new Vector2(17, -2));
            
            // The cone light and glow appear only after the open animation has completed.
            if(_openingTimeMS > 0)
            {
                _curPlayerEntity.Map.pointLightDynamic((int)shootingPos.X, (int)shootingPos.Y, (float)GeomUtils.RadianToDegree(angle + (float)Math.PI / 2), 40, 10);
                _curPlayerEntity.Map.NaiveLightRadiusDynamic(shootingPos, 3);
            }
            // Tells DrawEffect to draw the beam cone this frame.
            DrawEffectThisFrame = true;

            // Full cone width: a stalk tip must lie within π/8 (22.5°) of the aim angle.
            float searchAngle = (float)Math.PI / 4;
            // The previous target is kept so that the charge timer only grows while the same stalk
            // stays targeted on consecutive updates.
            StaticPrefab prev = _suckingPrefab;
            _suckingPrefab = null;
            Vector2 spot = Vector2.Zero;
            if(playerEntity.CurChunk != null)
            {
                foreach(StaticPrefab sp in playerEntity.CurChunk.NearbyStaticPrefabs)
                {
                    // Only live fuel stalks qualify; depleted or destroyed ones are skipped.
                    if(sp.StaticPrefabType == StaticPrefabType.XENOSTONE_FUEL_STALK_0 && sp.State != "depleted" && sp.State != "destroyed")
                    {
                        SP_XenostoneFuelStalk spsa = sp as SP_XenostoneFuelStalk;
                        spot = SpriterUtils.GetSpriterGlobalPointPosition(spsa.SpriterAnimator, "PNT|PFX|CNTS|OVR_LGT|xenostone_fuelstalk_tipGlow");
                        float theirAngle = GeomUtils.getAimAngleRad(shootingPos, spot);
                        if (Math.Abs(GeomUtils.diffAngleRadSlow(angle, theirAngle)) < searchAngle / 2)
                        {
                            // The tip must also be within 240 units and visible from the mouth.
                            if (!GeomUtils.isWithin(shootingPos, spot, 240f))
                                continue;
                            
                            if (!playerEntity._map.IsLineOfSight(shootingPos, spot, null, false))
                                continue;
        
                            // A mote already in flight keeps its position; otherwise the reload
                            // effect is anchored at this tip.
                            if (!_suckingEnergy)
                                _energyPosition = spot; 
                            _suckingPrefab = spsa;   
                            // The first qualifying stalk in NearbyStaticPrefabs order wins.
                            break;
                        }
                    }
                }
            }

            // Charging and depletion run only for the local player.
            if(playerEntity == SpaceGame._playerEntity)
            {
                if(_suckingPrefab != null)
                {
                    // A new or different target restarts the charge. At 16 ms per update,
                    // depletion comes on the 63rd update after the first one on that stalk, once
                    // the total exceeds 1000.
                    if(prev == null || prev != _suckingPrefab)
                    {
                        _suckTimeMS = 0;
                    }
                    else
                    {
                        _suckTimeMS += gameTime.ElapsedGameTime.TotalMilliseconds;
                        if(_suckTimeMS > _maxSuckTimeMS)
                        {
                            _suckingPrefab.Deplete();
                            _suckingEnergy = true;
                            // The mote starts at the depleted stalk's tip, even if an earlier mote
                            // was still in flight.
                            _energyPosition = spot;
                        }
                    }
                }
            }
        }

        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStop(playerEntity);
            
            // The close animation is started later by Update, once any running blend has ended.
            _stopping = true;
            
            _openingTimeMS = 0;
            _suckingPrefab = null;
            _suckTimeMS = 0;
        }

        protected override void LoadAnimations()
        {
            // These names are the states that KeyframeTriggerEvent, Update and PrimaryAttackUpdate
            // switch between.
            AddAnimation("hold", ContentHandler.GetAnimation("SweetItems/Xenoid/XeniteLeecher/xenite_leecher_idle"));
            
            AddAnimation("open", ContentHandler.GetAnimation("SweetItems/Xenoid/XeniteLeecher/xenite_leecher_open"));
            AddAnimation("close", ContentHandler.GetAnimation("SweetItems/Xenoid/XeniteLeecher/xenite_leecher_close"));
            AddAnimation("active", ContentHandler.GetAnimation("SweetItems/Xenoid/XeniteLeecher/xenite_leecher_active"));

            AddAnimation("emitBale", ContentHandler.GetAnimation("SweetItems/Xenoid/XeniteLeecher/xenite_leecher_createBale"));
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawEffect(spriteBatch, playerEntity);

            if(DrawEffectThisFrame)
            {
                // Gives the sprite angle for the cone texture. At a HoldRotation of 0, an
                // unflipped holder gets -π/4 and a flipped holder gets π/4.
                float angle = _curPlayerEntity.HoldRotation;
                if (!_curPlayerEntity.IsFlipped)
                {
                    angle -= (float)Math.PI;
                    angle += (float)Math.PI / 2;
                    angle += (float)Math.PI / 4;
                }
                else
                {
                    angle += (float)Math.PI / 2;
                    angle -= (float)Math.PI / 4;
                }
                
                Vector2 firstSpot = GetGlobalBonePosition(_curPlayerEntity, "xenite_leecher_core", new Vector2(10, 10));
                Vector2 secondSpot = GetGlobalBonePosition(_curPlayerEntity, "xenite_leecher_core", new Vector2(17, 0));

                // The value is clamped to at most 1. With the values assigned in this class, it is
                // either 0 or 1, so the cone is either hidden or fully shown.
                double openPercent = _openingTimeMS / _maxOpenTimeMS;
                if(openPercent > 1)
                    openPercent = 1;
                
                if(openPercent > 0)
                {
                    // Uses its own additive batch with the camera transform, so the purple cone
                    // brightens whatever lies under it.
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, SpaceGame.GetCamera().get_transformation());
                    // The origin sits at the top centre of the triangle region, so the fade fans
                    // out from firstSpot. The cone is drawn in purple at 80% strength, scaled by
                    // openPercent.
                    spriteBatch.Draw(_effectsTexture, 
                        firstSpot, _triangleFadeBounds,
                        Color.Purple * 0.8f * ((float)openPercent), angle,
                        new Vector2(_triangleFadeBounds.Width / 2, 0), new Vector2(1, 1), SpriteEffects.None, 0f);
                    spriteBatch.End();
                }
            }
        }
    }
}
