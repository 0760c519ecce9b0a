/*
 * Drives a two-mode stream weapon that carries its own cryo and heat ammo pools instead of drawing
 * ammo from the inventory. Each pool starts at 250. Fire takes one unit from the active pool and
 * spawns a ThermoProjectile. Shots alternate between two lists, and DrawEffect joins each list's
 * projectiles, and the newest one to the muzzle, with additive beam sprites. Update drops dead
 * projectiles, keeps a looping sound alive while firing, switches the heat/cryo visuals when the
 * ammo type changes, and keeps AmmoInClip tied to the pool. Save and network code write the cryo
 * count and then the heat count, and the readers rely on that same order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.UI;
using SignsOfLife.Entities.Items;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Utils;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class Thermothrower : Gun
    {
        private static string _name = "Thermothrower";
        private static string _gunItemTextureName = "thermothrower";

        /// <summary>
        /// Bone looked up by CalculateHeldItemPositions to fill _gunTransformation.
        /// </summary>
        protected string _gunBoneName = "thermothrower_base";

        protected BoneTransformation _gunTransformation;

        /// <summary>
        /// AllowAttack refuses to fire while _curDelayAfterReload is above zero.
        /// </summary>
        private int _delayAfterReload = 200;
        private int _curDelayAfterReload;

        /// <summary>
        /// Source rectangles in the item texture for the beam segments. DrawEffect draws the first
        /// of each pair for stream A and the second for stream B, and picks the cryo or heat pair
        /// from _ammoState.
        /// </summary>
        private Rectangle _cryoBeamSpriteBounds;
        private Rectangle _cryoBeamSpriteBounds2;

        private Rectangle _heatBeamSpriteBounds;
        private Rectangle _heatBeamSpriteBounds2;
        private Rectangle _cryoBeamSpriteBoundsAlt;
        /// <summary>
        /// Projectiles in firing order, so consecutive entries form one beam chain. Update removes
        /// entries once they are dead.
        /// </summary>
        private List<Projectile> _streamAProjectiles = new List<Projectile>();
        private List<Projectile> _streamBProjectiles = new List<Projectile>();
        /// <summary>
        /// Starting and refill amount for each pool, used by the constructor and FillAmmo.
        /// </summary>
        private int _ammoAmount = 250;

        /// <summary>
        /// Index 0 is the cryo pool and index 1 the heat pool. The constructor, FillAmmo and the
        /// Get/Set accessors all depend on this order.
        /// </summary>
        private List<CombinedAmmo> _thermothrowerCombinedAmmoList = new List<CombinedAmmo>() { new CombinedAmmo(InventoryItemType.AMMO_CRYOCELL), new CombinedAmmo(InventoryItemType.AMMO_HEATCELL)  };

        /// <summary>
        /// Time of the last Fire. Update reads it to keep the loop sound playing, and Fire reads it
        /// to decide whether to play the activation sound.
        /// </summary>
        private DateTime _lastFireTime;
        protected Microsoft.Xna.Framework.Audio.Cue _cue;

        /// <summary>
        /// Visual mode, which can lag _curAmmoType: Update changes it only while an idle animation
        /// is playing, and drawing and animation choices follow it.
        /// </summary>
        int _ammoState; //0 heat, 1 cryo

        public Thermothrower()
            : base(_name, _gunItemTextureName)
        {
            this.FireDelay = 50;
            this.ReloadSpeed = 0f;
            _cryoBeamSpriteBounds = ContentHandler.GetItemTextureBounds("thermothrower_cryo_connector0_alt");
            _cryoBeamSpriteBounds2 = ContentHandler.GetItemTextureBounds("thermothrower_cryo_connector1_alt");

            _heatBeamSpriteBounds = ContentHandler.GetItemTextureBounds("thermothrower_heat_connector0_alt");
            _heatBeamSpriteBounds2 = ContentHandler.GetItemTextureBounds("thermothrower_heat_connector1_alt");

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_HEATCELL);
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_CRYOCELL);

            // The gun starts with cryo ammo but shows idleHeat with _ammoState 0. The first idle
            // Update therefore plays burnToFreeze and sets _ammoState to 1.
            this.SetAmmo(InventoryItemType.AMMO_CRYOCELL);

            this.NewInventoryItemType = InventoryItemType.THERMOTHROWER;

            this._hidesBackArm = true;

            this.AddAnimation("fireHeat", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/Thermothrower/thermothrower_fire_burn"));
            this.AddAnimation("fireCryo", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/Thermothrower/thermothrower_fire_freeze"));

            this.AddAnimation("idleCryo", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/Thermothrower/thermothrower_idle_freeze"));
            this.AddAnimation("idleHeat", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/Thermothrower/thermothrower_idle_burn"));

            this.AddAnimation("reloadHeat", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/Thermothrower/thermothrower_reload_burn"));
            this.AddAnimation("reloadCryo", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/Thermothrower/thermothrower_reload_freeze"));

            this.AddAnimation("burnToFreeze", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/Thermothrower/thermothrower_switchModeFreeze"));
            this.AddAnimation("freezeToBurn", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/Thermothrower/thermothrower_switchModeBurn"));

            this._holdAnimationPlayer.StartAnimation("idleHeat", false);

            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");

            // Starting at now makes both Update and Fire treat construction as if a shot had just
            // been fired.
            _lastFireTime = System.DateTime.Now;
            // Each pool gets one ammo item. RemoveAmmo and the setters edit AmmoItems[0] directly,
            // so they need that item to exist.
            Ammo_CryoCell ammo = new Ammo_CryoCell();
            ammo.Amount = _ammoAmount;
            _thermothrowerCombinedAmmoList[0].AddAmmo(ammo);

            Ammo_HeatCell ammoHeat = new Ammo_HeatCell();
            ammoHeat.Amount = _ammoAmount;
            _thermothrowerCombinedAmmoList[1].AddAmmo(ammoHeat);

            CanDelete = false;

        }

        /// <summary>
        /// Sets both the item amount and TotalQuantity, so the two stay equal after a refill.
        /// </summary>
        public void FillAmmo()
        {
            _thermothrowerCombinedAmmoList[0].GetItem().Amount = _ammoAmount;
            _thermothrowerCombinedAmmoList[0].TotalQuantity = _ammoAmount;

            _thermothrowerCombinedAmmoList[1].GetItem().Amount = _ammoAmount;
            _thermothrowerCombinedAmmoList[1].TotalQuantity = _ammoAmount;
        }

        /// <summary>
        /// Returns the internal pools, so any caller that lists matching ammo sees these counts
        /// rather than the inventory.
        /// </summary>
        public override List<CombinedAmmo> GetMatchingCombinedAmmo()
        {
            return _thermothrowerCombinedAmmoList;
        }

        /// <summary>
        /// Linear search of the two pools. It returns null when neither pool matches ammoType.
        /// </summary>
        public override CombinedAmmo GetCombinedAmmo(PlayerEntity playerEntity, InventoryItemType ammoType)
        {
            CombinedAmmo ammoFound = null;

            foreach (CombinedAmmo combinedAmmo in _thermothrowerCombinedAmmoList)
            {
                if (combinedAmmo.InventoryItemType == ammoType)
                {
                    return combinedAmmo;
                }
            }
            return ammoFound;
        }

        /// <summary>
        /// Fire calls this only when at least one unit remains. On that path, totals therefore stop
        /// at zero.
        /// </summary>
        public override void RemoveAmmo(InventoryItemType ammoType, int ammoAmount)
        {
            CombinedAmmo combinedAmmo = this.GetCombinedAmmo(this.CurPlayerEntity, ammoType);
            if (combinedAmmo != null)
            {
                combinedAmmo.AmmoItems[0].Amount -= ammoAmount;
                combinedAmmo.TotalQuantity -= ammoAmount;
            }
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStart(playerEntity);
            this.AllowAttack(playerEntity);
        }

        /// <summary>
        /// When a switch animation finishes, the gun returns to the idle animation for the new
        /// _ammoState.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (this._holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    this.StartHoldAnimation();
                }
                else if (_holdAnimationPlayer.CurrentAnimation == "freezeToBurn" || _holdAnimationPlayer.CurrentAnimation == "burnToFreeze")
                {
                    StartHoldAnimation();
                }
            }
            else if (e.TriggerString == "recoilStart")
            {
                this.RecoilPosture = true;
            }
        }

        /// <summary>
        /// Left empty, so reloading does nothing for this gun. Update instead refills AmmoInClip
        /// straight from the pool.
        /// </summary>
        public override void Reload()
        {
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            TimeSpan ts = System.DateTime.Now - _lastFireTime;

            // 3.0/12.0 is 0.25 s. While shots are closer together than that, the loop cue is kept
            // running, using the distance from the local player to the holder. Otherwise an
            // existing cue is paused at once.
            if(ts.TotalSeconds < 3.0 / 12.0)
            {
                float distFromPlayer = GeomUtils.distance((SpaceGame._playerEntity).CurGlobalCenter, playerEntity.CurGlobalCenter);
                _cue = AudioHandler.UpdatePersistentCue(_cue, "thermothrower_loop", distFromPlayer, true);
            }
            else if (_cue != null)
            {
                if (_cue.IsPlaying)
                {
                    AudioHandler.PauseCue(_cue, Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                }
            }

            // Reset every update. DrawEffect transforms this same offset to find the muzzle.
            this.BulletSpawnOffset = new Vector2(75, -10);

            // Walks backwards so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i= _streamAProjectiles.Count-1; i >= 0; i--)
            {
                if(_streamAProjectiles[i].IsDead)
                {
                    _streamAProjectiles.RemoveAt(i);
                }
            }

            for (int i = _streamBProjectiles.Count - 1; i >= 0; i--)
            {
                if (_streamBProjectiles[i].IsDead)
                {
                    _streamBProjectiles.RemoveAt(i);
                }
            }

            // Mode switches start only from an idle animation, so a fire or switch animation is
            // never cut off. For example, heat ammo with _ammoState 1 plays freezeToBurn and sets
            // the state to 0.
            if(_holdAnimationPlayer.CurrentAnimation == "idleHeat" || _holdAnimationPlayer.CurrentAnimation == "idleCryo")
            {
                if(_curAmmoType == InventoryItemType.AMMO_CRYOCELL && _ammoState == 0)
                {
                    _holdAnimationPlayer.TransitionToAnimation("burnToFreeze", 0.25f);
                    _ammoState = 1;
                }
                else if (_curAmmoType == InventoryItemType.AMMO_HEATCELL && _ammoState == 1)
                {
                    _holdAnimationPlayer.TransitionToAnimation("freezeToBurn", 0.25f);
                    _ammoState = 0;
                }
            }

            // Keeps AmmoInClip between 1 and the pool total while ammo remains. With remaining 40
            // and clip 0, the clip becomes 1. With remaining 0, it is clamped to 0, and
            // AllowAttack then refuses to fire.
            int ammoRemaining = this.GetAmmoRemaining(this.CurAmmoType);
            if (this.AmmoInClip <= 0 && ammoRemaining > 0)
            {
                this.AmmoInClip = 1;
            }

            if (this.AmmoInClip > ammoRemaining)
            {
                this.AmmoInClip = ammoRemaining;
            }

            

            // Applies only to the local player's gun with an empty pool, on starting-asteroid or
            // prefab maps. The flag is set before the dialogue, so the line is said once, and only
            // when the AI can interrupt.
            if (this.CurPlayerEntity == SpaceGame._playerEntity && this.GetAmmoRemaining(this.CurAmmoType) <= 0)
            {
                if (this.CurPlayerEntity._map.MapGenType == MapGenType.STARTING_ASTEROID || this.CurPlayerEntity._map.MapGenType == MapGenType.PREFAB_BUILD)
                {
                    if (!SpaceGame._playerEntity.GetFlagValue("INFORMED_ABOUT_THERMOTHROWER_AMMO"))
                    {
                        if (SpaceGame._playerEntity.AIEntity.CanInterrupt())
                        {
                            SpaceGame._playerEntity.SetFlagValue("INFORMED_ABOUT_THERMOTHROWER_AMMO", true);
                            SpaceGame._playerEntity.AIEntity.SayDialogue(433);
                        }
                    }
                }
            }
        }

        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.HandleAnimations(gameTime, playerEntity);

            // Any fire animation is replaced by the idle animation for the current mode as soon as
            // the base handling is done.
            if (this._holdAnimationPlayer.CurrentAnimation == "fireHeat" || _holdAnimationPlayer.CurrentAnimation == "fireCryo")
            {
                StartHoldAnimation();
            }
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            int boneTransformIndex = holdAnimationPlayer.GetBoneTransformIndex(this._gunBoneName);
            // Caches the gun bone's transformation from the hold animation for later positioning.
            this._gunTransformation = holdAnimationPlayer.BoneTransformations[boneTransformIndex];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            this._holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero, 0, 0, 1, true);
        }

        public override void StartHoldAnimation()
        {
            if (this._ammoState == 0)
            {
                this._holdAnimationPlayer.StartAnimation("idleHeat", false);
            }
            else
            {
                this._holdAnimationPlayer.StartAnimation("idleCryo", false);
            }
        }

        /// <summary>
        /// Reports the matching pool's TotalQuantity, or 0 when the type has no pool.
        /// </summary>
        public override int GetAmmoRemaining(InventoryItemType ammoType)
        {
            CombinedAmmo combinedAmmo = this.GetCombinedAmmo(this._curPlayerEntity, ammoType);
            if (combinedAmmo != null)
            {
                return combinedAmmo.TotalQuantity;
            }

            return 0;
        }

        public override void PlayFireAnimation(PlayerEntity playerEntity)
        {
            // A _ammoState other than 0 or 1 plays no fire animation.
            if(this._ammoState == 0)
            {
                this._holdAnimationPlayer.TransitionToAnimation("fireHeat", 0.1f);
            }
            else if(this._ammoState == 1)
            {
                this._holdAnimationPlayer.TransitionToAnimation("fireCryo", 0.1f);
            }
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // Moves one unit from the pool into AmmoInClip. Update later clamps the clip so it
            // never exceeds what is left in the pool.
            if (this.GetAmmoRemaining(this.CurAmmoType) > 0)
            {
                this.RemoveAmmo(this.CurAmmoType, 1);
                this.AmmoInClip += 1;
            }

            TimeSpan ts = System.DateTime.Now - _lastFireTime;

            // The activation sound plays only when more than 0.25 s have passed since the previous
            // shot, that is, at the start of a burst.
            if (ts.TotalSeconds > 0.25)
            {
                if (_ammoState == 0)
                {
                    SignsOfLife.Audio.AudioHandler.PlayPositionalSoundFX("thermothrower_activate_heat",
                    playerEntity.CurGlobalCenter, 0);
                }
                else
                {
                    SignsOfLife.Audio.AudioHandler.PlayPositionalSoundFX("thermothrower_activate_cold",
                    playerEntity.CurGlobalCenter, 0);
                }
            }

            _lastFireTime = System.DateTime.Now;
            // Adds a jitter in [-Spread, Spread) and turns the angle by -π/2 before it becomes a
            // direction vector. With Spread 0, a rotation r becomes r - π/2.
            bulletRotation += (float)(Utils.MathUtils.random.NextDouble() * ((double)this.Spread * 2.0) - (double)this.Spread) - (float)(Math.PI/2f);


           

            Vector2 baseBonePos = this.GetGlobalBonePosition(playerEntity, "thermothrower_base", Vector2.Zero);
            
            // Projectile type follows CurAmmoType directly, even while the visual mode switch is
            // still pending.
            bool isCryo = true;
            if(CurAmmoType == InventoryItemType.AMMO_HEATCELL)
            {
                isCryo = false;
            }

            // Spawns 13 units up and left of the spawn point. Velocity is the unit direction times
            // 10.
            ThermoProjectile thermoProjectile = new ThermoProjectile(
                bulletSpawnLocation.X - 13, bulletSpawnLocation.Y - 13, GeomUtils.angleRadToVector(bulletRotation) * 10f, playerEntity, isCryo);

            // Alternates the streams. The first shot makes _count 1 and goes to B, and the second
            // makes it 2 and goes to A.
            _count++;
            if (_count % 2 == 0)
            {
                _streamAProjectiles.Add(thermoProjectile);
            }
            else
            {
                _streamBProjectiles.Add(thermoProjectile);
            }

            EntityHandler.AddTopProjectile(map, thermoProjectile);
        }

        private int _count = 0;



        /// <summary>
        /// Runs its own Begin/End with additive blending and the camera transform, so spriteBatch
        /// must not already be between Begin and End. Nothing is drawn while both streams are
        /// empty.
        /// </summary>
        public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawEffect(spriteBatch, playerEntity);

            if (_streamAProjectiles.Count > 0 || _streamBProjectiles.Count > 0)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, SpaceGame.GetCamera().get_transformation());

                Rectangle beamSpriteBounds = _heatBeamSpriteBounds;
                Rectangle beamSpriteBounds2 = _heatBeamSpriteBounds2;
                if (_ammoState == 1)
                {
                    beamSpriteBounds = _cryoBeamSpriteBounds;
                    beamSpriteBounds2 = _cryoBeamSpriteBounds2;
                }


                // The muzzle is anchored to the front upper arm bone, with its X offset mirrored
                // when the player is flipped.
                int armBoneIndex = playerEntity._animationPlayer.GetBoneTransformIndex(playerEntity._frontUpperArmBoneName);
                Vector2 armBonePos = playerEntity._animationPlayer.BoneTransformations[armBoneIndex].Position;
                float armX;
                float armY = playerEntity.Y + playerEntity._animationOffsetY + armBonePos.Y;
                float holdRotation = playerEntity.HoldRotation;
                if (!playerEntity.IsFlipped)
                    armX = playerEntity.X + playerEntity._animationOffsetX - armBonePos.X;
                else
                    armX = playerEntity.X + playerEntity._animationOffsetX + armBonePos.X;

                // Mirrors X when flipped, always negates Y, then rotates by HoldRotation.
                // Unflipped with rotation 0, the offset (75,-10) becomes (75,10), then the arm
                // position is added and 15 is subtracted on each axis.
                Matrix matrix = Matrix.CreateScale(1f * (playerEntity.IsFlipped ? -1f : 1f), -1f, 1f) * Matrix.CreateRotationZ(holdRotation);
                Vector2 muzzlePos = Vector2.Transform(this.BulletSpawnOffset, matrix);
                muzzlePos.X += armX;
                muzzlePos.Y += armY;
                muzzlePos.X -= 15;
                muzzlePos.Y -= 15;

                // Each segment starts at projectile i's center and points at projectile i+1. Its
                // origin is at the sprite's left middle and it is stretched horizontally by
                // distance/width. A 60-unit gap with a 30-wide sprite gives scale 2. Gaps of 125
                // or more are not drawn.
                int streamCount = _streamAProjectiles.Count;
                if (streamCount > 1)
                {
                    for (int i = 0; i < streamCount - 1; i++)
                    {
                        float beamAngle = GeomUtils.getAimAngleRad(_streamAProjectiles[i].Pos, _streamAProjectiles[i + 1].Pos) - (float)(Math.PI / 2);
                        float beamDist = GeomUtils.distance(_streamAProjectiles[i].Pos, _streamAProjectiles[i + 1].Pos);

                        if (beamDist < 125)
                        {
                            float scale = beamDist / (float)beamSpriteBounds.Width;
                            // Opacity is the ratio LifeTime/MaxLifeTime of the segment's starting
                            // projectile.
                            float beamOpacity = (float)_streamAProjectiles[i].LifeTime / (float)_streamAProjectiles[i].MaxLifeTime;
                            spriteBatch.Draw(this.Texture,
                                _streamAProjectiles[i].Pos + new Vector2(_streamAProjectiles[i].Width / 2, _streamAProjectiles[i].Height / 2),
                                new Rectangle?(beamSpriteBounds),
                                Color.White * beamOpacity,
                                beamAngle,
                                new Vector2(0, beamSpriteBounds.Height / 2),
                                new Vector2(scale, 1),
                                SpriteEffects.None, 0);
                        }
                    }
                }

                
                // Joins the newest projectile in stream A to the muzzle under the same 125-unit
                // limit.
                if (streamCount > 0)
                {
                    float beamAngle = GeomUtils.getAimAngleRad(_streamAProjectiles[streamCount - 1].Pos, muzzlePos) - (float)(Math.PI / 2);
                    float beamDist = GeomUtils.distance(_streamAProjectiles[streamCount - 1].Pos, muzzlePos);
                    if (beamDist < 125)
                    {
                        float scale = beamDist / (float)beamSpriteBounds.Width;
                        float beamOpacity = (float)_streamAProjectiles[streamCount - 1].LifeTime / (float)_streamAProjectiles[streamCount - 1].MaxLifeTime;
                        spriteBatch.Draw(this.Texture,
                            _streamAProjectiles[streamCount - 1].Pos + new Vector2(_streamAProjectiles[streamCount - 1].Width / 2, _streamAProjectiles[streamCount - 1].Height / 2),
                            new Rectangle?(beamSpriteBounds),
                            Color.White * beamOpacity,
                            beamAngle,
                            new Vector2(0, beamSpriteBounds.Height / 2),
                            new Vector2(scale, 1),
                            SpriteEffects.None, 0);
                    }
                }



                // Stream B repeats the same chain and muzzle link, drawn with the second sprite
                // rectangle.
                streamCount = _streamBProjectiles.Count;
                if (streamCount > 1)
                {
                    for (int i = 0; i < streamCount - 1; i++)
                    {
                        float beamAngle = GeomUtils.getAimAngleRad(_streamBProjectiles[i].Pos, _streamBProjectiles[i + 1].Pos) - (float)(Math.PI / 2);
                        float beamDist = GeomUtils.distance(_streamBProjectiles[i].Pos, _streamBProjectiles[i + 1].Pos);

                        if (beamDist < 125)
                        {
                            float scale = beamDist / (float)beamSpriteBounds2.Width;
                            float beamOpacity = (float)_streamBProjectiles[i].LifeTime / (float)_streamBProjectiles[i].MaxLifeTime;
                            spriteBatch.Draw(this.Texture,
                                _streamBProjectiles[i].Pos + new Vector2(_streamBProjectiles[i].Width / 2, _streamBProjectiles[i].Height / 2),
                                new Rectangle?(beamSpriteBounds2),
                                Color.White * beamOpacity,
                                beamAngle,
                                new Vector2(0, beamSpriteBounds2.Height / 2),
                                new Vector2(scale, 1),
                                SpriteEffects.None, 0);
                        }
                    }
                }


                if (streamCount > 0)
                {
                    float beamAngle = GeomUtils.getAimAngleRad(_streamBProjectiles[streamCount - 1].Pos, muzzlePos) - (float)(Math.PI / 2);
                    float beamDist = GeomUtils.distance(_streamBProjectiles[streamCount - 1].Pos, muzzlePos);
                    if (beamDist < 125)
                    {
                        float scale = beamDist / (float)beamSpriteBounds2.Width;
                        float beamOpacity = (float)_streamBProjectiles[streamCount - 1].LifeTime / (float)_streamBProjectiles[streamCount - 1].MaxLifeTime;
                        spriteBatch.Draw(this.Texture,
                            _streamBProjectiles[streamCount - 1].Pos + new Vector2(_streamBProjectiles[streamCount - 1].Width / 2, _streamBProjectiles[streamCount - 1].Height / 2),
                            new Rectangle?(beamSpriteBounds2),
                            Color.White * beamOpacity,
                            beamAngle,
                            new Vector2(0, beamSpriteBounds2.Height / 2),
                            new Vector2(scale, 1),
                            SpriteEffects.None, 0);
                    }
                }
                
                spriteBatch.End();
            }
        }

        public int GetCryoAmmo()
        {
            return _thermothrowerCombinedAmmoList[0].TotalQuantity;
        }

        public int GetHeatAmmo()
        {
            return _thermothrowerCombinedAmmoList[1].TotalQuantity;
        }

        /// <summary>
        /// Sets the total and the first item together so they stay equal, the same as FillAmmo
        /// does.
        /// </summary>
        public void SetCryoAmmo(int amount)
        {
            _thermothrowerCombinedAmmoList[0].TotalQuantity = amount;
            _thermothrowerCombinedAmmoList[0].AmmoItems[0].Amount = amount;
        }

        public void SetHeatAmmo(int amount)
        {
            _thermothrowerCombinedAmmoList[1].TotalQuantity = amount;
            _thermothrowerCombinedAmmoList[1].AmmoItems[0].Amount = amount;
        }

        /// <summary>
        /// Writes cryo first and then heat after the base data. NetworkDeserialize reads them back
        /// in the same order.
        /// </summary>
        public override void NetworkSerialize(System.IO.BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            outmsg.Write(this.GetCryoAmmo());
            outmsg.Write(this.GetHeatAmmo());
        }

        public override void NetworkDeserialize(System.IO.BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            int cryoAmmo = inmsg.ReadInt32();
            int heatAmmo = inmsg.ReadInt32();
            this.SetCryoAmmo(cryoAmmo);
            this.SetHeatAmmo(heatAmmo);
        }

        public override void WriteXMLAttributes(System.Xml.XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteStartAttribute("CryoAmmo");
            xmlWriter.WriteString(this.GetCryoAmmo().ToString());
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("HeatAmmo");
            xmlWriter.WriteString(this.GetHeatAmmo().ToString());
            xmlWriter.WriteEndAttribute();
        }

        /// <summary>
        /// Missing attributes leave the current counts unchanged. A value that is not an integer
        /// makes Int32.Parse throw.
        /// </summary>
        public override void ReadXMLAttributes(System.Xml.Linq.XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("CryoAmmo") != null)
            {
                int cryoAmmo = Int32.Parse(itemXMLData.Attribute("CryoAmmo").Value, System.Globalization.CultureInfo.InvariantCulture);
                this.SetCryoAmmo(cryoAmmo);
            }

            if (itemXMLData.Attribute("HeatAmmo") != null)
            {
                int heatAmmo = Int32.Parse(itemXMLData.Attribute("HeatAmmo").Value, System.Globalization.CultureInfo.InvariantCulture);
                this.SetHeatAmmo(heatAmmo);
            }
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // Refuses to fire during either reload animation, during a transition into one, or
            // while the post-reload delay is above zero.
            if ((this._curDelayAfterReload > 0
                || this._holdAnimationPlayer.CurrentAnimation == "reloadHeat"
                || this._holdAnimationPlayer.CurrentAnimation == "reloadCryo")
                || (this._holdAnimationPlayer.Transitioning
                && (this._holdAnimationPlayer.TransitionAnimation == "reloadHeat"
                || this._holdAnimationPlayer.TransitionAnimation == "reloadCryo")))
            {
                return false;
            }

            // Update keeps the clip at 1 or more while the pool has ammo, so this branch is taken
            // when the pool is empty.
            if (this.AmmoInClip <= 0)
            {
                this.Reload();
                return false;
            }

            return true;
        }

    }
}
