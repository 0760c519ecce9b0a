/*
 * Lobbed explosive projectile that falls under gravity and glows brighter over its first second.
 * It bursts on first contact with a tile, a static prefab, or any living entity except its owner.
 * Every such contact goes through Pop, which runs one map explosion, a particle effect and a
 * sound, then marks the projectile dead; the IsDead guard turns later contacts into no-ops.
 * Explosion power and range default to 1 and 4, and a config entry under this projectile's name
 * replaces both.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.Entities;
using SignsOfLife.Prefabs;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Tiles;
using SignsOfLife.Entities.Items.HeldItems.Xenoid;
using SignsOfLife.Entities.Items.HeldItems.Gadgets;
using SignsOfLife.Entities.Items.HeldItems.Guns;
using SignsOfLife.XML;
using SignsOfLife.IO;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class XenostoneBoulderExplosive : Projectile
    {
        private static string _textureName = "xenostone_boulder_explosive";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        private static string _name = "Explosive Xenostone Boulder";
        private Texture2D _texture;
        private float _explosionPower = 1;
        private float _explosionRange = 4;
        private int _particleID;
        private static float LIGHT_RANGE_LOWER_BOUND = 2;
        private static float LIGHT_RANGE_UPPER_BOUND = 4;
        private float _lightLevel;
        private float _nextLightLevel;
        private float _lightPercent;
        public XenostoneBoulderExplosive(float x, float y, Vector2 velocity, LivingEntity owner)
            : base(_name, x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName), owner)
        {
            NoticesGravity = true;
            HarmsMobs = true;
            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);
            _bouncedEntity = true;
            ProjectileType = ProjectileType.XENOSTONE_BOULDER_EXPLOSIVE;

            _particleID = ParticleHandler.GetNextParticleID();
            ProjectileMaterial = ProjectileMaterial.METAL;

            LifeTime = 13000;

            Bounces = true;

            // Balance settings are looked up by display name, so renaming _name would detach this
            // projectile from its config entry.
            if (Config.ProjectileBalanceSettingsByNameDict.ContainsKey(_name))
            {
                ProjectileBalanceSettings settings = Config.ProjectileBalanceSettingsByNameDict[_name];

                _explosionPower = settings.ExplosionPower;
                _explosionRange = settings.ExplosionRange;
            }

            // The collision box is fixed at 10 by 10 whatever the sprite size, and it is set
            // before findCorners runs.
            Width = 10;
            Height = 10;
            
            findCorners();

            GravityMod = 0.75f;
        }

        protected override void HitStaticPrefab(StaticPrefab staticPrefab, Vector2 collisionPoint)
        {
            base.HitStaticPrefab(staticPrefab, collisionPoint);
            Pop();
        }
        /// <summary>
        /// Lighting runs before the base update. _lightPercent climbs by elapsed seconds and caps
        /// at 1, so the light radius grows from 0 to 5 over the first second; after 0.5 s it is
        /// 2.5.
        /// </summary>
        public override void Update(Map map, GameTime gameTime)
        {
            HandleLifetime(gameTime);

            _lightPercent += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);

            if (_lightPercent > 1)
            {
                _lightPercent = 1;
            }
            map.NaiveLightRadiusDynamic(Pos + new Vector2(Width / 2, Height / 2), _lightPercent * 5);

            base.Update(map, gameTime);
        }

        /// <summary>
        /// The IsDead guard stops a second contact, in the same frame or later, from exploding
        /// again.
        /// </summary>
        private void Pop()
        {
            if (IsDead)
            {
                return;
            }
            // The last argument is true when the EnergyWeaponsBreakBlocks setting is 0. The
            // explosion is centred on Pos, while the particle effect below uses the middle of the
            // box.
            _map.BetterExplosion(Pos, _explosionPower, _explosionRange, Settings.EnergyWeaponsBreakBlocks == 0);

            ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_lobber_explosion", Pos + new Vector2(Width / 2, Height / 2), ParticleDepth.OVER_LIGHTING);

            AudioHandler.PlayPositionalSoundFX("xenoid_lobber_explode", Pos, 0);

            IsDead = true;
        }

        /// <summary>
        /// Contact with the owner is ignored, so the projectile can leave its thrower without
        /// bursting.
        /// </summary>
        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            if (lE != Owner)
            {
                Pop();
            }
        }

        /// <summary>
        /// Any tile contact pops it at once, whatever side was hit.
        /// </summary>
        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            Pop();
        }
        /// <summary>
        /// Draws the sprite around its centre, rotated from the velocity. For example, moving
        /// straight down with velocity (0, 5) gives Atan2 of 0 and a rotation of about -π/2.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            _map.DetermineEntityLoopOffsetX(this);
            spriteBatch.Draw(_texture, _pos + new Vector2(Width / 2, Height / 2), _spriteBounds, Color.White, (-(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f), new Vector2(_spriteBounds.Width / 2f, _spriteBounds.Height / 2f), new Vector2(1f, 1f), SpriteEffects.None, 0f);
        }
    }
}
