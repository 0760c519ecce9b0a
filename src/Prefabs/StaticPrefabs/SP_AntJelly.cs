/*
 * A ceiling-attached rigged prefab that drips goo on a random timer and can be broken by hits.
 * Update counts the drip timer down and switches to the "drip" animation. That animation's
 * "emitProjectile" keyframe spawns the goo projectile, and "animationComplete" sends drip or
 * disturb back to idle. Damage always plays "disturb" and lowers health only when the hit power
 * reaches the density. SetHealth is the single path for health changes, local or from the network,
 * so reaching zero always runs Destroy and the map removal check.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using ProjectMercury;
using SignsOfLife.Entities;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;
using System.IO;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_AntJelly : RiggedStaticPrefab
    {
        /// <summary>
        /// Two-by-two grid passed to the base constructor.
        /// </summary>
        private static int[,] _tileData = new int[,] { { 0, 0 }, { 0, 0 } };

        private Texture2D _itemTexture;
        private Rectangle _baseBounds;

        /// <summary>
        /// Starts at zero, so the first Update already reaches the threshold and plays a drip.
        /// </summary>
        private int _nextDripTimeMS;
        /// <summary>
        /// Used with Random.Next, whose upper bound is exclusive, so each interval is 2000 to 3999
        /// ms.
        /// </summary>
        private int _minDripTimeMS = 2000;
        private int _maxDripTimeMS = 4000;

        private ParticleEffect _particleEffect;
        /// <summary>
        /// Obtained once in the constructor and reused on every Update, so each frame addresses the
        /// same idle effect.
        /// </summary>
        private int _pIDIdle;

        /// <summary>
        /// With a density of 1, damage equals the pick power, so a single hit of 16 or more
        /// destroys it.
        /// </summary>
        public int _health = 16;

        public SP_AntJelly() : base("Ant Jelly Ceiling", _tileData, StaticPrefabType.ANT_JELLY)
        {
            AnimationPlayer.AddAnimation("idle", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/AntJellyCeiling/ant_jelly_idle"));
            AnimationPlayer.AddAnimation("disturb", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/AntJellyCeiling/ant_jelly_disturb"));
            AnimationPlayer.AddAnimation("drip", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/AntJellyCeiling/ant_jelly_drip"));
            AnimationPlayer.AddAnimation("destroy", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/AntJellyCeiling/ant_jelly_destroy"));
            AnimationPlayer.StartAnimation("idle", false);

            _itemTexture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet");
            _baseBounds = ContentHandler.GetItemTextureBounds("ant_jelly_deposit_full");

            _animationOffset = new Vector2(32, 0);
            _cutOutBounds = true;

            _requiresFloor = false;
            _attachedToCeiling = true;
            CanBeShot = true;
            DiesWhenShot = true;
            _density = 1;

            _pIDIdle = ParticleHandler.GetNextParticleID();
            ReceivesMeleeCollisions = true;
            Description = "This is some gross ant jelly that sticks to the ceiling.";
            CodexCategory = "Environmental";
        }

        public override void DropItems()
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Subtracts this frame's elapsed milliseconds, so the timer may go below zero before
            // it is checked.
            _nextDripTimeMS = _nextDripTimeMS - gameTime.ElapsedGameTime.Milliseconds;
            if (_nextDripTimeMS <= 0)
            {
                // Reset before starting the animation, e.g. a roll of 3100 means the next drip
                // starts about 3.1 seconds later.
                _nextDripTimeMS = MathUtils.random.Next(_minDripTimeMS, _maxDripTimeMS);
                _animationPlayer.TransitionToAnimation("drip", 0.25f);
            }

            // update the particle effect
            ParticleHandler.TriggerManagedPersistent(_pIDIdle, "ParticleEffects/ant_jelly_idle", new Vector2(X+(Width/2), Y+(Height/2)), ParticleDepth.UNDER_LIGHTING, 0);
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            // Both finishing animations blend back to idle over 0.25, so a drip cut short by a
            // disturb still ends in idle.
            if (e.TriggerString == "animationComplete")
            {
                if (AnimationPlayer.CurrentAnimation == "disturb")
                {
                    _animationPlayer.TransitionToAnimation("idle", 0.25f);
                }
                else if (AnimationPlayer.CurrentAnimation == "drip")
                {
                    _animationPlayer.TransitionToAnimation("idle", 0.25f);
                }
            }
            else if(e.TriggerString == "emitProjectile")
            {
                // Spawns at the horizontal centre, 16 px below the vertical centre, with this
                // prefab passed as the source.
                AntGooDrip projectile = new AntGooDrip(X + (Width / 2), Y + (Height / 2) + 16, 13, 20, 0, null, this, 1f);
                EntityHandler.AddTopProjectile(Map, projectile);
            }
        }

        public override void Damage(DynamicEntity entityDamager, Vector2 position, int pickPower)
        {
            // Plays even when the hit is too weak to do damage, so every hit visibly shakes it.
            _animationPlayer.TransitionToAnimation("disturb", 0.1f);
            if (pickPower >= _density)
            {
                PlayDamagedParticleEffect(position);

                // Integer division, e.g. pickPower 5 with density 1 gives 5, taking health from 16
                // to 11.
                int damage = pickPower / _density;

                int newHealth = _health - damage;
                SetHealth(newHealth);
            }
            else
            {
                // Only hits with power below the density reach here; with density 1 that is a
                // power of zero or less.
                ParticleHandler.TriggerManagedOnce("ParticleEffects/bullet_collision_metal", position, ParticleDepth.OVER_LIGHTING, 0);
            }
        }

        private void SetHealth(int newHealth)
        {
            _health = newHealth;

            if (_health <= 0)
            {
                Destroy();

                // The prefab is removed from the map only when not connected to a remote server;
                // otherwise only the break effect plays.
                if (!NetworkUtils.IsConnectedToRemoteServer)
                    Map.RemoveStaticPrefab(this);
            }
        }

        /// <summary>
        /// Only plays the break particles; SetHealth handles the map removal.
        /// </summary>
        public override void Destroy()
        {
            PlayBrokeParticleEffect();
        }

        protected void PlayDamagedParticleEffect(Vector2 position)
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/ant_foodstash_hit", position, ParticleDepth.UNDER_LIGHTING, 0);
        }

        protected void PlayBrokeParticleEffect()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/ant_foodstash_break", new Vector2(X + (Width / 2), Y + (Height / 2)), ParticleDepth.UNDER_LIGHTING, 0);
        }

        #region Networking
        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            // Written after the base data, and read back in the same position by
            // NetworkDeserializeProperties.
            outmsg.Write(_health);
        }

        public override void NetworkDeserializeProperties(BinaryReader binReader)
        {
            base.NetworkDeserializeProperties(binReader);
            // Goes through SetHealth, so a received value at or below zero also destroys and
            // possibly removes it.
            SetHealth(binReader.ReadInt32());
        }
        #endregion
    }
}
