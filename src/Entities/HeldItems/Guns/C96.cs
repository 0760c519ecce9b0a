/*
 * Defines a pistol that, at construction, picks its gun bone, bullet spawn offset, four accepted
 * ammo types and a starting 9mm load, and hides seven named bones. Fire plays a positional sound,
 * jitters the aim, spawns one projectile of the current ammo type, and emits a short burst of
 * orange muzzle flash particles. AllowAttack refuses to fire while the fire or reload animation
 * plays, and otherwise defers to the Pistol base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Audio;
using SignsOfLife.Utils;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class C96 : Pistol
    {
        private static string _name = "C96";
        private static string _gunItemTextureName = "gun_c96";

        public C96()
            : base(C96._name, C96._gunItemTextureName, null)
        {
            this._gunBoneName = "c96_base";
            this.BulletSpawnOffset = new Vector2(63, 4);
            this.ReloadSpeed = 1f;

            // Only these four ammo types are accepted. SetAmmo below picks the plain 9mm as the
            // initial load.
            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM);
            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_HIGHVELOCITY);
            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_RICOCHET);
            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_CRAWLER_DART);
            
            this.SetAmmo(InventoryItemType.AMMO_9MM);

            this.NewInventoryItemType = InventoryItemType.C96;

            this._hidesBackArm = true;

            // The same seven bone names are hidden in Thermothrower's constructor.
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        protected override void LoadAnimations()
        {
            // These keys are what AllowAttack compares against the hold player's CurrentAnimation.
            this.AddAnimation("fire", ContentHandler.GetAnimation("Animations/Pistols/c96/c96_fire"));

            this.AddAnimation("hold", ContentHandler.GetAnimation("Animations/Pistols/c96/c96_idle"));
            this.AddAnimation("reload", ContentHandler.GetAnimation("Animations/Pistols/c96/c96_reload"));
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            this._holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero, 0, 0, 1, true);
        }



        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            SignsOfLife.Audio.AudioHandler.PlayPositionalSoundFX("c96_fire",
                playerEntity.CurGlobalCenter, 0);


            // Adds a uniform offset in [-Spread, Spread) radians. With Spread 0.1, NextDouble 0.75
            // gives 0.75*0.2-0.1 = +0.05.
            bulletRotation += (float)(Utils.MathUtils.random.NextDouble() * ((double)this.Spread * 2.0) - (double)this.Spread);
            AddProjectileToWorld(this._curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            // MUZZLE FLASH PARTICLE
            float baseRotation = (float)Utils.GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            // HoldRotation 0 gives a base of 90 degrees, or 270 degrees when flipped. The extra
            // 180 turns the flash to match the mirrored aim.
            if (playerEntity.IsFlipped)
            {
                baseRotation += 180f + 90f;
            }
            else
            {
                baseRotation += 90f;
            }

            baseRotation = (float)Utils.GeomUtils.DegreeToRadian(baseRotation);

            // The upper bound of Random.Next is exclusive, so this yields 3 or 4 particles.
            int amount = Utils.MathUtils.random.Next(3, 5);
            for (int i = 0; i < amount; ++i)
            {
                float spreadMax = 35f;
                // Each particle deviates from the base by a value in [-17.5, 17.5) degrees,
                // because a 0–35 range is shifted down by half.
                float particleRotation = (float)Utils.GeomUtils.DegreeToRadian((float)(Utils.MathUtils.random.NextDouble() * spreadMax) - spreadMax / 2f);

                MuzzleFlashParticle muzzleFlashParticle = new MuzzleFlashParticle(bulletSpawnLocation, baseRotation + particleRotation,
                    new Vector2(0.5f, 0.5f), 75);
                // Runs once per particle, so one shot adds the dynamic light 3 or 4 times.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                muzzleFlashParticle.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(muzzleFlashParticle);
            }
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // This blocks refiring until the fire or reload animation has given way to another
            // one.
            if (this._holdAnimationPlayer.CurrentAnimation == "fire" || this._holdAnimationPlayer.CurrentAnimation == "reload")
            {
                return false;
            }
            return base.AllowAttack(playerEntity);
        }

    }
}
