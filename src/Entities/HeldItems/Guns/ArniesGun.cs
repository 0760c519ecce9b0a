/*
 * Defines a shotgun variant that keeps Shotgun's firing logic and supplies its own art, animation
 * clips, ammo and firing sound. The constructor loads the texture dictionary, sets placement
 * values and ammo, and starts the hold animation before hiding rig parts. LoadAnimations registers
 * the fire, hold and reload clips that the hold animation player switches between. AllowAttack
 * reads which of those clips is current to gate shots.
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
    class ArniesGun : Shotgun
    {
        static string _name = "Arnie's Gun";
        static string _gunItemTextureName = "shotgun_1887";

        static string _gunAnimationTextureName = "arniesgun_base";
        static string _gunBoneName = "arniesgun_base";

        public ArniesGun() : base(_name, _gunItemTextureName, _gunAnimationTextureName, _gunBoneName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Shotguns/ArniesGun/arniesgunDict");
            _gunTexture = _gunDictionary.Texture;
            // The bounds are looked up by the animation texture name, so that key must be present
            // in the dictionary's texture collection.
            _gunTextureBounds = _gunDictionary.TextureCollection[_gunAnimationTextureName];
            _inFrontOfPlayer = false;
            _hidesBackArm = false;

            // Muzzle position relative to the gun, used when the shot and flash are placed.
            BulletSpawnOffset = new Vector2(90, 4);

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_SHOTGUNSHELL);

            SetAmmo(InventoryItemType.AMMO_SHOTGUNSHELL);

            NewInventoryItemType = InventoryItemType.ARNIES_GUN;
            StartHoldAnimation();

            // Hides the origin marker and the figure's arm and hand parts of the gun's animation
            // so they are not drawn with the weapon.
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
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/ArniesGun/arniesgun_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/ArniesGun/arniesgun_default"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/ArniesGun/arniesgun_reload_mod"));
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            // Looks up the gun bone by name on every call and caches its current transform from
            // the hold animation player.
            int gunTransformIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[gunTransformIndex];

        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch);
        }

        protected override void MuzzleFlash(Map map, Vector2 bulletSpawnLocation, float firedPointAngle)
        {
            base.MuzzleFlash(map, bulletSpawnLocation, firedPointAngle);
            // Adds the shotgun sound at the muzzle on top of the base flash.
            AudioHandler.PlayPositionalSoundFX("gun_shotgun_fire", bulletSpawnLocation);
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // No new shot while the fire or reload clip is current; otherwise Shotgun's own rule
            // decides.
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
                return false;

            return base.AllowAttack(playerEntity);
        }

    }
}
