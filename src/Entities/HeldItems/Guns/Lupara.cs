/*
 * Defines a shotgun with only fire, hold and reload animations and no secondary attack of its own,
 * leaving firing and reloading to the Shotgun base. It refuses attacks while its fire or reload
 * animation plays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Utils;
using SignsOfLife.Entities;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Audio;
using Demina;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class Lupara : Shotgun
    {
        private static string _name = "Lupara Shotgun";
        private static string _gunItemTextureName = "shotgun_lupara";

        private static string _gunAnimationTextureName = "lupara_barrel";
        private static string _gunBoneName = "lupara_barrel";

        public Lupara()
            : base(_name, _gunItemTextureName, _gunAnimationTextureName, _gunBoneName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Shotguns/Lupara/luparaDict");
            _gunTexture = _gunDictionary.Texture;
            _gunTextureBounds = _gunDictionary.TextureCollection[_gunAnimationTextureName];

            _inFrontOfPlayer = false;
            // The back arm stays visible with this gun.
            _hidesBackArm = false;
            BulletSpawnOffset = new Vector2(65, -3); // Offset for spawning bullets
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_SHOTGUNSHELL);
            SetAmmo(InventoryItemType.AMMO_SHOTGUNSHELL);
            NewInventoryItemType = InventoryItemType.LUPARA_SHOTGUN;

            StartHoldAnimation();

            // The origin, arm and hand bones are hidden in the gun's own animation.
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
            // The animation files are named breakbarrel_*, but they are stored under the keys
            // fire, hold and reload that AllowAttack checks.
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/Lupara/breakbarrel_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/Lupara/breakbarrel_default"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/Lupara/breakbarrel_reload"));
        }

        /// <summary>
        /// Stores the gun bone's current transform from the hold animation in _gunTranformation.
        /// </summary>
        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            int bone1Index = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[bone1Index];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        /// <summary>
        /// Blocks attacks during fire or reload and defers every other case to the base check.
        /// </summary>
        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
                return false;

            return base.AllowAttack(playerEntity);
        }
    }
}
