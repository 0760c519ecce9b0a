/*
 * Defines the queen's spit: an arcing, gravity-affected glob with a fixed 15 damage that leaves a
 * persistent particle trail and applies an ANTGOO effect to any living entity it hits. It can be
 * launched from a rotation at speed 9 or with an explicit velocity. While it is alive, its sprite
 * is turned to face its current direction of travel.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class AntQueenSpitGlob : Projectile
    {
        private static string _name = "Ant Queen Spit Glob";

        //we are from SpaceGame's InventorySpriteSheet
        private static string _textureName = "ant_spit";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";


        private Texture2D _texture;

        private int _pIDSpit;

        public AntQueenSpitGlob(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier)
        : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            // Rotation is converted from radians to degrees and offset by -90 before becoming a
            // direction scaled by 9; e.g. rotation 0 asks angleDegToVector for -90 degrees.
            _speed = 9f;

            Vector2 vel = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            Velocity += vel * _speed;

            ProjectileType = ProjectileType.ANT_QUEEN_SPIT_GLOB;
            NoticesGravity = true;
            MinDamage = 15;
            MaxDamage = 15;

            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);

            _pIDSpit = ParticleHandler.GetNextParticleID();
            ProjectileMaterial = ProjectileMaterial.ORGANIC;
        }

       

        public AntQueenSpitGlob(float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1.0f)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            Velocity = velocity;
            // _speed mirrors the length of the supplied velocity, e.g. (6, 8) gives 10.
            _speed = Velocity.Length();

            ProjectileType = ProjectileType.ANT_QUEEN_SPIT_GLOB;
            NoticesGravity = true;
            MinDamage = 15;
            MaxDamage = 15;

            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);

            _pIDSpit = ParticleHandler.GetNextParticleID();
            ProjectileMaterial = ProjectileMaterial.ORGANIC;
        }

        public override void Update(Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);

            // Triggered after the base update so the trail follows the new position; the same
            // _pIDSpit is reused every frame.
            ParticleHandler.TriggerManagedPersistent(_pIDSpit, @"ParticleEffects/ant_spit_projectile", Pos, ParticleDepth.UNDER_LIGHTING);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            ParticleHandler.TriggerManagedOnce(@"ParticleEffects/ant_spit_impact", Pos, ParticleDepth.UNDER_LIGHTING);

        }


        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint) {

            ParticleHandler.TriggerManagedOnce(@"ParticleEffects/ant_spit_impact", Pos, ParticleDepth.UNDER_LIGHTING);
            // Unlike the drip, no ant check is made here, and the duration argument is 5000 rather
            // than 3000; base.HitLivingEntity is not called.
            lE.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.ANTGOO, lE, 5000, 5.0f, false, false));
        }


        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            if (!IsDead)
            {
                // Rotation is recomputed from _vel on each draw, so the glob tilts as gravity
                // bends its path. Velocity (0, 9) gives atan2(0, 9) = 0 and a rotation of -1.5707,
                // while (9, 0) gives -π/2 - 1.5707, about -3.14.
                spriteBatch.Draw(_texture, new Vector2(X, Y), _spriteBounds, Color.White, -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f, new Vector2(Width / 2f, Height / 2f), new Vector2(1.0f, 1.0f), SpriteEffects.None, 0f);
            }
        }
    }
}
