/*
 * Launches eggs as items from a held weapon whose firing, reloading and idling are driven by a
 * skeletal animation player with "fire", "hold" and "reload" clips. The current clip doubles as
 * the weapon's state. AllowAttack refuses shots during "fire", "reload" or any crossfade. Keyframe
 * triggers move fire on to hold or reload, and reload back to hold, and Update turns the reload
 * key into a reload and counts down a post-reload delay. Fire spawns a thrown brown egg or a
 * broodpack egg, depending on the selected ammo, but adds it to the map only when the wielder is
 * the local player.
 */
using Demina;
using log4net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;
using SignsOfLife.Audio;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Entities.Items.Explosives;
using SignsOfLife.Entities.HeldItems.Guns;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class EggGun : Gun
    {
        /// <summary>
        /// Bone name looked up on each call to CalculateHeldItemPositions to cache that bone's
        /// transform in _gunTransformation.
        /// </summary>
        protected string _gunBoneName = "egggun_base";
        protected string _gunTextureName = "rocket_launcher_base";
        protected BoneTransformation _gunTransformation;
        /// <summary>
        /// Milliseconds left before AllowAttack lets the gun fire after a reload. It is set from
        /// _delayAfterReload when the reload clip completes and lowered by elapsed time in Update.
        /// </summary>
        private int _curDelayAfterReload;
        private int _delayAfterReload = 200;
        private static string _name = "Egg Launcher";
        private static string _gunItemTextureName = "egg_gun";

        public EggGun()
            : base(_name, _gunItemTextureName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/HeavyWeapons/EggGun/eggGunDict");
            _gunTexture = _gunDictionary.Texture;

            FireDelay = 100;
            ReloadSpeed = 00;

            // Both egg kinds are accepted as ammo, and Fire switches on whichever is current,
            // starting with brown eggs.
            PossibleActualAmmoType.Add(InventoryItemType.BROWN_EGG);
            PossibleActualAmmoType.Add(InventoryItemType.BROODPACK_EGG);

            SetAmmo(InventoryItemType.BROWN_EGG);

            BulletSpawnOffset = new Vector2(33, 12);
            NewInventoryItemType = InventoryItemType.EGG_GUN;
            _hidesBackArm = true;

            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/EggGun/egg_gun_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/EggGun/egg_gun_default"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/EggGun/egg_gun_reload"));
            // The hold clip is started directly, so the first state that AllowAttack and
            // HandleAnimations see is "hold".
            _holdAnimationPlayer.StartAnimation("hold", false);

            // Hides the origin and the arm and hand parts by name, leaving them out of the rig
            // that DrawHeldItem draws.
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        /// <summary>
        /// Handles named keyframe triggers from the clips. "animationComplete" advances the state
        /// from fire or reload, "recoilStart" raises the recoil posture, and any other trigger
        /// string is ignored.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {

                // An empty clip after a shot goes into reload, or back to hold if the local
                // player has no spare ammo.
                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    if (AmmoInClip <= 0)
                    {
                        Reload();
                        // Reload plays the reload clip for the local player only when spare ammo
                        // exists. Without that clip the fire clip would stay current, so this
                        // branch sends the gun to hold itself.
                        if (_curPlayerEntity == SpaceGame._playerEntity && GetAmmoRemaining(CurAmmoType) <= 0)
                        {
                            _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                        }
                    }
                    else
                    {
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    }
                }
                else if(_holdAnimationPlayer.CurrentAnimation == "reload")
                {
                    // ReloadEnd runs only when the reload clip finishes. The delay set afterwards
                    // keeps AllowAttack refusing shots for 200 ms, which with 16 ms frames ends on
                    // the 13th update (200 - 13 * 16 = -8).
                    ReloadEnd();
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    _curDelayAfterReload = _delayAfterReload;
                }


            }
            else if(e.TriggerString == "recoilStart") {
                // Raised at a keyframe inside the fire clip rather than when Fire runs, so the
                // recoil pose follows the clip's timing.
                RecoilPosture = true;
            }
        }

        /// <summary>
        /// Starts a reload through the base class, then crossfades into the reload clip over 0.1.
        /// For the local player the clip plays only if the inventory still holds ammo of the
        /// current type. For any other player it always plays, because no inventory check is made
        /// for them.
        /// </summary>
        public override void Reload()
        {
            base.Reload();

            if (_curPlayerEntity == SpaceGame._playerEntity)
            {
                if (GetAmmoRemaining(CurAmmoType) > 0) {
                    _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
                }
            }
            else
            {
                _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
            }
        }

        /// <summary>
        /// Besides the reload key, this counts _curDelayAfterReload down by the frame's
        /// milliseconds without clamping, so the value keeps falling below zero between reloads.
        /// AllowAttack only tests for a value above zero, so any negative value means no delay.
        /// </summary>
        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // The reload key only acts on a clip that is not full. Checking both the current clip
            // and the crossfade target keeps the reload from restarting on each frame while the
            // key stays held.
            if (playerEntity.HoldingReload && AmmoInClip < ClipSize)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload")
                {
                    Reload();
                }
            }

            // bullet cool down stuffads
            _curDelayAfterReload -= gameTime.ElapsedGameTime.Milliseconds;
        }

        /// <summary>
        /// Runs each frame after the base handling. Once "fire" is current and no crossfade runs,
        /// it leaves the fire clip without waiting for the clip's animationComplete trigger.
        /// </summary>
        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.HandleAnimations(gameTime, playerEntity);

            // switch from fire animation to hold animation automatically
            if (_holdAnimationPlayer.CurrentAnimation == "fire" && !_holdAnimationPlayer.Transitioning)
            {
                // An empty clip goes to Reload instead of hold. Reload decides whether the reload
                // clip actually plays.
                if (AmmoInClip <= 0)
                {
                    Reload();
                }
                else
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                }
            }
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            // The index is looked up by bone name each call, then the transform of the current
            // pose at that index is cached.
            int boneIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTransformation = holdAnimationPlayer.BoneTransformations[boneIndex];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // The animation player draws the whole rig, gun included; a white tint leaves its
            // colours unchanged and the offset is zero.
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void StartHoldAnimation()
        {
            _holdAnimationPlayer.StartAnimation("hold", false);
        }

        public override void PlayFireAnimation(PlayerEntity playerEntity)
        {
            // Blends into the fire clip over 0.1 rather than cutting to it, and AllowAttack
            // refuses further shots while the blend runs.
            _holdAnimationPlayer.TransitionToAnimation("fire", 0.1f);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("rocket_fire", playerEntity.CurGlobalCenter, 0);
            AudioHandler.PlayPositionalSoundFX("brood_egg_lay", playerEntity.CurGlobalCenter, 0);
            // NextDouble lies in [0, 1), so the spread offset lies in [-Spread, Spread). With
            // Spread 0.2 and a draw of 0.75, the offset is 0.75 * 0.4 - 0.2 = 0.1 radians.
            bulletRotation = bulletRotation + (float)((MathUtils.random.NextDouble() * (Spread * 2)) - Spread);
            // Turns the aim a quarter turn (π/2 radians) before it becomes a direction vector, the
            // same 90-degree shift that the other launchers apply in degrees.
            bulletRotation = bulletRotation - 1.57079633f;

                switch (CurAmmoType)
                {
                    case InventoryItemType.BROWN_EGG:
                        SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades.ThrowableEgg egg = new SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades.ThrowableEgg();
                        egg.X = bulletSpawnLocation.X;
                        egg.Y = bulletSpawnLocation.Y;
                        // Launch speed is 15 along the aimed direction. Brown eggs are also
                        // flagged as thrown and given 4 damage, which the broodpack branch does
                        // not set.
                        egg.Velocity = GeomUtils.angleRadToVector(bulletRotation) * 15f;
                        egg._thrown = true;
                        egg.Damage = 4;
                        egg.Rotation = bulletRotation;
                        // Only the local player's gun adds the egg to the map. For other players
                        // the sounds and animation run, but no egg is spawned here.
                        if (CurPlayerEntity == SpaceGame._playerEntity)
                        {
                            CurPlayerEntity.Map.ManagedAddItem(egg);
                        }
                        break;
                    case InventoryItemType.BROODPACK_EGG:
                        SignsOfLife.Entities.Items.Explosives.BroodpackEgg egg2 = new SignsOfLife.Entities.Items.Explosives.BroodpackEgg();
                        egg2.X = bulletSpawnLocation.X;
                        egg2.Y = bulletSpawnLocation.Y;
                        egg2.Velocity = GeomUtils.angleRadToVector(bulletRotation) * 15f;
                        egg2.Rotation = bulletRotation;
                        if (CurPlayerEntity == SpaceGame._playerEntity)
                        {
                            CurPlayerEntity.Map.ManagedAddItem(egg2);
                        }
                        break;
                    // Any other ammo type spawns nothing, though both sounds have already played.
                    default:
                        break;
                }
        }

        /// <summary>
        /// Checked before each shot. It refuses while the post-reload delay runs, while any
        /// crossfade is in progress, or while the fire or reload clip is current. Once the gun is
        /// idle, an empty clip starts a reload and still refuses the shot, so the press that finds
        /// the clip empty only begins reloading.
        /// </summary>
        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            if (_curDelayAfterReload > 0 || _holdAnimationPlayer.Transitioning || _holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
            {
                return false;
            }
            else
            {
                if (AmmoInClip <= 0)
                {
                    Reload();
                    return false;
                }

                return true;
            }
        }
    }
}
