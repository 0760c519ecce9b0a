/*
 * Fires a slow, gravity-affected glob that deals no damage and leaves a particle trail beneath the
 * lighting layer. On touching a living entity it strips that entity's negative status effects
 * instead of running the base hit handling.
 */
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.Network;
using SignsOfLife.Particles;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace SignsOfLife.Entities
{
    class NectarGrubSpit : Projectile
    {

        static string _name = "Nectar Grub Nectar";

        static string _textureName = "nectar_grub_drip";
        static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        private Texture2D _texture;
        private int _pIDSpit;

        public NectarGrubSpit( float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier ) : base( _name, x, y, width, height, owner, null, gunDamageModifier )
        {
            _speed = 3.0f;

            Vector2 rotationAsVector = GeomUtils.angleDegToVector( GeomUtils.RadianToDegree( rotation ) - 90.0 );
            Velocity += rotationAsVector * _speed;

            ProjectileType = ProjectileType.NECTAR_GRUB_NECTAR;
            NoticesGravity = true;

            // Both damage bounds are zero; the effect of a hit comes from HitLivingEntity below.
            MinDamage = 0.0f;
            MaxDamage = 0.0f;

            _texture = ContentHandler.GetTexture( _texturePath );

            _spriteBounds = ContentHandler.GetCompiledRectangle( _textureMapPath, _textureName );

            _pIDSpit = ParticleHandler.GetNextParticleID();
        }

        public override void Update( Map map, GameTime gameTime )
        {
            base.Update( map, gameTime );

            // Reuses the ID reserved in the constructor on every call, keeping one persistent
            // trail tied to this glob.
            ParticleHandler.TriggerManagedPersistent( _pIDSpit, "ParticleEffects/grub_nectar_trail", Pos, ParticleDepth.UNDER_LIGHTING );
        }

        public override void Collided( IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint )
        {
            base.Collided( collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint );

            ParticleHandler.TriggerManagedOnce( "ParticleEffects/grub_nectar_impact", Pos, ParticleDepth.UNDER_LIGHTING );
        }

        /// <summary>
        /// Never calls base.HitLivingEntity, so the base hit handling is skipped entirely; only the
        /// impact effect and the status clearing happen.
        /// </summary>
        public override void HitLivingEntity( LivingEntity lE, Vector2 collisionPoint )
        {
            ParticleHandler.TriggerManagedOnce( "ParticleEffects/grub_nectar_impact", Pos, ParticleDepth.UNDER_LIGHTING );

            lE.ClearNegativeStatusEffects();
        }

        public override void DrawInWorld( SpriteBatch spriteBatch )
        {
            // Drawn at X, Y with its origin at the sprite centre, no rotation and no trail, so the
            // glob keeps a fixed orientation in flight.
            spriteBatch.Draw( _texture, new Vector2( X, Y ), _spriteBounds, Color.White, 0, new Vector2( Width / 2f, Height / 2f ), new Vector2( 1.0f, 1.0f ), SpriteEffects.None, 0 );
        }
    }
}
