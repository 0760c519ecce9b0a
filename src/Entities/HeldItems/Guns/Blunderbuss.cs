/*
 * Defines a shotgun variant with its own art, ammo, muzzle flash and sound, built on Shotgun's
 * firing logic. The constructor sets up textures, ammo and the hold animation, and LoadAnimations
 * registers its three clips. AllowAttack checks the hold animation player's current clip to block
 * shots during firing or reloading. MuzzleFlash does not call the base version and draws its own
 * wider spray of full-size orange particles instead.
 */
using Newtonsoft.Json;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.Network;
using SignsOfLife.Audio;
using SignsOfLife.Particles;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class Blunderbuss : Shotgun
    {
        static string _name = "Blunderbuss";
        static string _gunItemTextureName = "blunderbuss";

        static string _gunAnimationTextureName = "blunderbuss_barrel";
        static string _gunBoneName = "blunderbuss_barrel";

        public Blunderbuss() : base(_name, _gunItemTextureName, _gunAnimationTextureName, _gunBoneName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Shotguns/Blunderbuss/blunderbussDict");
            _gunTexture = _gunDictionary.Texture;
            _gunTextureBounds = _gunDictionary.TextureCollection[_gunAnimationTextureName];
            // The gun is drawn behind the player.
            _inFrontOfPlayer = false;

            BulletSpawnOffset = new Vector2(55, -5);

            // Only blunderbuss shells are listed as loadable ammo, and they are selected at once.
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_BLUNDERBUSS_SHELL);

            SetAmmo(InventoryItemType.AMMO_BLUNDERBUSS_SHELL);

            NewInventoryItemType = InventoryItemType.BLUNDERBUSS;
            StartHoldAnimation();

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
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/Blunderbuss/blunderbuss_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/Blunderbuss/blunderbuss_default"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/Blunderbuss/blunderbuss_reload"));
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            int gunTransformIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[gunTransformIndex];

        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Each draw overwrites the muzzle offset with (60, 0), so after the first frame this
            // value, not the constructor's (55, -5), is the one in effect.
            BulletSpawnOffset = new Vector2(60, 0);
            _holdAnimationPlayer.Draw(ref spriteBatch);
        }

        protected override void MuzzleFlash(Map map, Vector2 bulletSpawnLocation, float firedPointAngle)
        {
            // Next(3, 5) excludes its upper bound, so each shot spawns 3 or 4 particles.
            int particleCount = MathUtils.random.Next(3, 5);
            for (int i = 0; i < particleCount; ++i)
            {
                // Each particle is turned by a random angle in [-27.5, 27.5) degrees around the
                // firing angle: NextDouble() * 55 - 27.5, so a draw of 0.2 gives -16.5 degrees.
                float totalOffset = 55;
                float instanceRot = (float)GeomUtils.DegreeToRadian(
                    (float)(MathUtils.random.NextDouble() * totalOffset) - totalOffset / 2
                    );

                MuzzleFlashParticle mp = new MuzzleFlashParticle(bulletSpawnLocation, firedPointAngle + instanceRot, new Vector2(1, 1), 75);
                // A dynamic light at the muzzle is requested once per particle.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                mp.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(mp);
            }

            AudioHandler.PlayPositionalSoundFX("gun_blunderbuss_fire", bulletSpawnLocation);
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // Blocks a new shot while the fire or reload clip is current; otherwise Shotgun's rule
            // applies.
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
                return false;

            return base.AllowAttack(playerEntity);
        }

    }
}
