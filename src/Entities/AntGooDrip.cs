/*
 * Defines a gravity-affected goo drip that starts with zero launch speed and has 0 min and max
 * damage. Each update moves it through the base Projectile and then drives its own persistent
 * particle trail at the new position. Terrain hits spawn impact particles. Hitting a living entity
 * that is not one of the four ant types applies an ANTGOO status effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Enemies;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class AntGooDrip : Projectile
    {
        private static string _name = "Ant Goo Drip";

        //we are from SpaceGame's InventorySpriteSheet
        private static string _textureName = "ant_jelly_drip";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        private Texture2D _texture;

        /// <summary>
        /// Taken once per instance and passed on every Update, which ties the persistent trail
        /// effect to this drip.
        /// </summary>
        private int _pIDDrip;

        public AntGooDrip(float x, float y, int width, int height, float rotation, DynamicEntity owner, StaticPrefab spOwner, float gunDamageModifier)
            : base(_name, x, y, width, height, owner, spOwner, gunDamageModifier)
        {
            // With speed 0 the rotation-derived vector is scaled to zero, so the rotation argument
            // adds nothing to the velocity the base set.
            _speed = 0;

            Vector2 vel = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            Velocity += vel * _speed;

            ProjectileType = ProjectileType.ANT_GOO_DRIP;
            NoticesGravity = true;
            MinDamage = 0;
            MaxDamage = 0;

            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);

            _pIDDrip = ParticleHandler.GetNextParticleID();
            ProjectileMaterial = ProjectileMaterial.ORGANIC;
        }

        public AntGooDrip(float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1.0f)
          : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            Velocity = velocity;
            // _speed is derived from the given velocity's length, e.g. (3, 4) gives 5.
            _speed = Velocity.Length();

            ProjectileType = ProjectileType.ANT_GOO_DRIP;
            NoticesGravity = true;
            MinDamage = 0;
            MaxDamage = 0;

            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);

            _pIDDrip = ParticleHandler.GetNextParticleID();
            ProjectileMaterial = ProjectileMaterial.ORGANIC;
        }

        public override void Update(Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);
            // Triggered after base.Update so the effect sits at the post-move position.
            ParticleHandler.TriggerManagedPersistent(_pIDDrip, @"ParticleEffects/ant_spit_projectile", Pos, ParticleDepth.UNDER_LIGHTING);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            ParticleHandler.TriggerManagedOnce(@"ParticleEffects/ant_spit_impact", Pos, ParticleDepth.UNDER_LIGHTING);

        }


        /// <summary>
        /// Does not call the base method, so the only effects here are the impact particles and,
        /// for non-ant targets, the status effect.
        /// </summary>
        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint) {

            ParticleHandler.TriggerManagedOnce(@"ParticleEffects/ant_spit_impact", Pos, ParticleDepth.UNDER_LIGHTING);
            if ((!(lE is NewAnt)) && (!(lE is SoldierAnt)) && (!(lE is VolatileAnt)) && !(lE is AntQueen))
            {
                // Passes 3000 and 5.0f as they stand; the queen's spit glob passes 5000 for the
                // same effect type.
                lE.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.ANTGOO, lE, 3000, 5.0f, false, false));
            }
        }


        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // The origin at half Width and Height centers the sprite on (X, Y); it is drawn
            // unrotated and regardless of IsDead.
            spriteBatch.Draw(_texture, new Vector2(X, Y), _spriteBounds, Color.White, 0f, new Vector2(Width / 2f, Height / 2f), new Vector2(1.0f, 1.0f), SpriteEffects.None, 0f);
        }
    }
}
