/*
 * Turns a held, stackable roman candle into a timed repeating launcher. The primary press lights
 * it. Each Update while lit draws a fuse effect and light at the muzzle and counts down a timer.
 * When the timer runs out, a projectile goes along the holder's aim with a trail and explosion
 * effect picked at random from the constructor lists. After SHOT_COUNT shots the candle burns out
 * and uses up one piece. Unequipping stops the volley early without using a piece.
 */
using System.Collections.Generic;
using System.IO;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Fireworks
{
    /// <summary>
    /// A hand-held roman candle: the primary attack lights it, then it spits SHOT_COUNT burning
    /// balls toward the cursor, one every SHOT_INTERVAL_MS, and burns out (one piece of the stack
    /// is used up).
    /// </summary>
    abstract class RomanCandle : HeldItem
    {
        const int SHOT_COUNT = 8;
        const double SHOT_INTERVAL_MS = 450;
        const float SHOT_SPEED = 9f;
        const string TEXTURE_DICTIONARY_PATH = "Animations/Fireworks/fireworksDict";
        const string HELD_BONE_NAME = "firework";

        List<string> _trailParticlePaths;
        List<string> _explodeParticlePaths;
        TextureBounds _unlitBounds;
        TextureBounds _litBounds;
        Texture2D _heldTexture;

        /// <summary>
        /// The firing state: whether a volley is running, how many balls are left, the milliseconds
        /// until the next one, and a particle ID reserved for this candle's fuse effect.
        /// </summary>
        bool _lit;
        int _shotsRemaining;
        double _timeUntilShot;
        int _pIDLitFuse;

        public RomanCandle(string itemSpriteName, List<string> trailParticlePaths, List<string> explodeParticlePaths, string boneTextureDefault, string boneTextureLit) : base(itemSpriteName)
        {
            _trailParticlePaths = trailParticlePaths;
            _explodeParticlePaths = explodeParticlePaths;
            Category = "Gadget";
            Stackable = true;
            Description = "A tube packed with colourful fireballs. Light it and point it at the sky.";

            TextureDictionary textureDictionary = ContentHandler.getTextureDictionary(TEXTURE_DICTIONARY_PATH);
            _heldTexture = textureDictionary.Texture;
            _unlitBounds = ContentHandler.getTextureBounds(boneTextureDefault, TEXTURE_DICTIONARY_PATH);
            _litBounds = ContentHandler.getTextureBounds(boneTextureLit, TEXTURE_DICTIONARY_PATH);
            // The ID is taken once per instance, so each frame's fuse trigger refers to the same
            // persistent effect.
            _pIDLitFuse = ParticleHandler.GetNextParticleID();

            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Fireworks/romanCandle_hold"));
            // Called after AddAnimation, so the ContainsKey guard passes unless the animation
            // failed to register.
            StartHoldAnimation();
        }

        public override void StartHoldAnimation()
        {
            if (_holdAnimationPlayer.animations.ContainsKey("hold"))
            {
                _holdAnimationPlayer.StartAnimation("hold", false);
            }
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStart(playerEntity);
            // A press while already lit is ignored; it does not restart the count.
            if (_lit)
            {
                return;
            }
            _lit = true;
            _shotsRemaining = SHOT_COUNT;
            // The first ball waits twice the interval. With 450 ms that is 900 ms, and the eighth
            // ball goes at 900 + 7 × 450 = 4050 ms after lighting.
            _timeUntilShot = SHOT_INTERVAL_MS * 2;
            AudioHandler.PlayPositionalSoundFX("fuse_light", playerEntity.CurGlobalCenter);
        }

        public override void Unequipped()
        {
            base.Unequipped();
            // A volley cut short this way skips BurnOut, so Amount is not reduced.
            _lit = false;
            _shotsRemaining = 0;
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);
            _curPlayerEntity = playerEntity;
            if (!_lit)
            {
                return;
            }

            Vector2 muzzle = GetGlobalBonePosition(playerEntity, HELD_BONE_NAME, Vector2.Zero);
            // A zero result is taken to mean the firework bone gave no position, so the fuse and
            // shots fall back to the front hand bone.
            if (muzzle == Vector2.Zero)
            {
                muzzle = GetGlobalBonePosition(playerEntity, playerEntity._frontHandBoneName, Vector2.Zero);
            }
            // The fuse effect and the light radius of 3 are refreshed every frame while lit.
            ParticleHandler.TriggerManagedPersistent(_pIDLitFuse, "ParticleEffects/lit_fuse", muzzle, ParticleDepth.OVER_LIGHTING);
            map.LightRadiusSimple(muzzle, 3f);

            _timeUntilShot -= gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_timeUntilShot > 0)
            {
                return;
            }
            // The timer is reset to a full interval rather than added to. Any overshoot from a
            // long frame is dropped, so each gap lasts at least 450 ms.
            _timeUntilShot = SHOT_INTERVAL_MS;
            FireBall(map, playerEntity, muzzle);
            _shotsRemaining--;
            if (_shotsRemaining <= 0)
            {
                BurnOut(playerEntity);
            }
        }

        void FireBall(Map map, PlayerEntity playerEntity, Vector2 muzzle)
        {
            Vector2 direction = GeomUtils.angleRadToVector(playerEntity.GetHoldAngle());
            // The trail and explosion are picked independently. Both lists need at least one
            // entry, because indexing an empty list throws.
            int index = MathUtils.random.Next(_trailParticlePaths.Count);
            string trailPath = _trailParticlePaths[index];
            string explodePath = _explodeParticlePaths[MathUtils.random.Next(_explodeParticlePaths.Count)];
            RomanCandleProjectile projectile = new RomanCandleProjectile(muzzle.X, muzzle.Y, direction * SHOT_SPEED, playerEntity, trailPath, explodePath);
            EntityHandler.AddTopProjectile(map, projectile);
            AudioHandler.PlayPositionalSoundFX("roman_candle_shot", muzzle);
        }

        void BurnOut(PlayerEntity playerEntity)
        {
            _lit = false;
            Amount -= 1;
            // Every copy loses a piece, but only the local player's copy removes an emptied stack
            // from the inventory.
            if (Amount <= 0 && playerEntity == SpaceGame._playerEntity)
            {
                playerEntity.GetInventory().RemoveItem(this, true, -1, false);
            }
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            int index = _holdAnimationPlayer.GetBoneTransformIndex(HELD_BONE_NAME);
            // No drawing happens when the hold animation has no firework bone or the atlas texture
            // failed to load.
            if (index < 0 || _heldTexture == null)
            {
                return;
            }
            BoneTransformation boneTransformation = _holdAnimationPlayer.BoneTransformations[index];
            TextureBounds bounds = _lit ? _litBounds : _unlitBounds;
            spriteBatch.Draw(_heldTexture, boneTransformation.Position, bounds.Location, Color.White, boneTransformation.Rotation, bounds.Origin, 1f, SpriteEffects.None, 0f);
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            // The order must match NetworkDeserialize: lit flag, then shots remaining.
            outmsg.Write(_lit);
            outmsg.Write(_shotsRemaining);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            _lit = inmsg.ReadBoolean();
            _shotsRemaining = inmsg.ReadInt32();
        }
    }
}
