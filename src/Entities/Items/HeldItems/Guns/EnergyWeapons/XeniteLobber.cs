/*
 * A held energy gun that refills its own clip over time rather than drawing ammo from the
 * inventory, and fires projectiles from the barrel bone of its hold animation. Update counts a
 * timer down and adds one round each time it runs out, while the clip is below capacity. A full
 * clip keeps the timer pinned at its maximum, so the first refill after a shot takes roughly a
 * full interval. AllowAttack lets a shot through only with a loaded clip and a settled "hold"
 * animation, and KeyframeTriggerEvent returns to "hold" when "fire" finishes. Fire recomputes the
 * spawn point and rotation from the barrel bone, replacing the values passed in.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using ProjectMercury;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities.Items.HeldItems.Guns.EnergyWeapons
{
    class XeniteLobber : Entities.HeldItems.Guns.Gun
    {
        private ParticleEffect _energyParticleEffect;
        public string _gunBoneName = "xenite_lobber_base";

        private static string _gunPath = "Animations/Xenoid/XeniteLobber/";
        private static string _name = "Hybrid Lobber";
        /// <summary>
        /// Countdown in milliseconds until the next round is added; it restarts from the maximum
        /// below.
        /// </summary>
        private float _timeTillAddAmmo = 0f;
        private float _maxTimeTillAddAmmo = 4000f;

        /// <summary>
        /// Hides the origin marker and the arm bones in the gun's animation rig, so only the weapon
        /// itself is drawn.
        /// </summary>
        public XeniteLobber() : base(_name, "xenite_lobber")
        {
            Name = _name;
            NewInventoryItemType = InventoryItemType.XENITE_LOBBER;
            BulletSpawnOffset = new Vector2(0, 0);
            _hidesBackArm = true;
            _inFrontOfPlayer = false;
            StartHoldAnimation();
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
            DisplayHUDAmmo = true;
        }

        public override string GetAmmoDisplayString()
        {
            if(HUDAmmoDisplayOverrideString != null)
            {
                return HUDAmmoDisplayOverrideString;
            }
            // A clip holding 3 of 5 rounds shows as "3 : 5".
            return AmmoInClip.ToString() + " : " + ClipSize.ToString();
        }
        public override int GetAmmoRemaining(InventoryItemType ammoType)
        {
            // Remaining ammo is just the clip, so an empty clip reports zero here even if the
            // inventory holds ammo.
            return AmmoInClip;
        }
        protected override void LoadAnimations()
        {
            AddAnimation("fire", ContentHandler.GetAnimation(_gunPath + "xenite_lobber_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation(_gunPath + "xenite_lobber_idle"));
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            if (e.TriggerString == "animationComplete")
            {
                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    StartHoldAnimation();
                }
            }
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void Update(GameTime gameTime, SignsOfLife.Maps.Map map, Entities.PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);


            // With ClipSize 5 and 5 rounds, the timer resets every frame and never reaches zero
            // until a shot is fired.
            if(AmmoInClip >= ClipSize)
            {
                _timeTillAddAmmo = _maxTimeTillAddAmmo;
            }
            

            // Milliseconds is the whole-millisecond part of the frame time, so at about 16 ms per
            // frame a round arrives after roughly 250 frames.
            _timeTillAddAmmo -= gameTime.ElapsedGameTime.Milliseconds;
            if (_timeTillAddAmmo <= 0)
            {
                _timeTillAddAmmo = _maxTimeTillAddAmmo;
                if (AmmoInClip < ClipSize)
                {
                    AmmoInClip++;
                }
            }

        }
        public override void Fire(PlayerEntity playerEntity, SignsOfLife.Maps.Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            Audio.AudioHandler.PlayPositionalSoundFX("xenoid_lobber_fire", playerEntity.CurGlobalCenter, 0);
            GetGlobalBonePosition(playerEntity, "xenite_lobber_barrel", new Vector2(5, 3));
            bulletSpawnLocation = GetGlobalBonePosition(playerEntity, "xenite_lobber_barrel", new Vector2(0, 0));

            int index = _holdAnimationPlayer.GetBoneTransformIndex("xenite_lobber_barrel");
            BoneTransformation bt = _holdAnimationPlayer.BoneTransformations[index];
            // Adding the barrel bone's own rotation makes the shot follow the barrel as drawn;
            // unflipped, the angle is turned half a circle.
            bulletRotation = playerEntity.HoldRotation + bt.Rotation;
            if (!playerEntity.IsFlipped)
            {
                bulletRotation += (float)Math.PI;
            }
            // Converts the rotation to a direction a quarter turn off; the projectile starts 35
            // times that vector ahead of the barrel bone and moves at 14 times it.
            Vector2 increaseOffset = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(bulletRotation) - 90);
            bulletSpawnLocation += increaseOffset * 35f;

            Vector2 vel = increaseOffset * 14f;

            XeniteLobberProjectile projectile = new XeniteLobberProjectile(bulletSpawnLocation.X, bulletSpawnLocation.Y, vel, playerEntity);
            EntityHandler.AddTopProjectile(map, projectile);

            float degr = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            if (playerEntity.IsFlipped)
            {
                degr += 270f;
            }
            else
            {
                degr += 90;
            }

            float rad = (float)GeomUtils.DegreeToRadian(degr);
        }
        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // Firing needs a round in the clip and the idle animation fully settled, so a shot
            // cannot start during "fire" or a blend.
            if (AmmoInClip > 0)
            {
                if (_holdAnimationPlayer.CurrentAnimation == "hold")
                {
                    if (!_holdAnimationPlayer.Transitioning)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                // GetAmmoRemaining returns the clip count, which is at most zero in this branch,
                // so OutOfAmmo runs on every blocked attempt with an empty clip.
                if (GetAmmoRemaining(CurAmmoType) <= 0)
                {
                    OutOfAmmo();
                }
            }
            return false;
        }
    }
}
