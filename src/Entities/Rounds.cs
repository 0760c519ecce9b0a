/*
 * Defines the ordinary bullet types as thin SimpleProjectile subclasses that differ in name,
 * launch speed, ProjectileType and material. Two have extra behaviour: a subsonic round that falls
 * under gravity, and a ricochet round that reverses on hitting a tile. The angle constructors add
 * a speed-scaled direction to the base velocity. The velocity constructors overwrite the velocity
 * and derive speed from it.
 */
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.HeldItems.Guns.Projectiles;

namespace SignsOfLife.Entities
{
    class Round_22LR : SimpleProjectile
    {
        static string _projectileName = ".22lr Round";

        /// <summary>
        /// The angle is also handed to the SimpleProjectile constructor; the direction computed
        /// here is added on top of whatever velocity that constructor sets.
        /// </summary>
        public Round_22LR( float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier ) : base( _projectileName, x, y, width, height, rotation, owner, gunDamageModifier )
        {
            _speed = 80.0f;

            // Radians are converted to degrees and shifted by -90 before becoming a direction,
            // which is then scaled by the 80 set above.
            Vector2 rotationAsVector = GeomUtils.angleDegToVector( GeomUtils.RadianToDegree( rotation ) - 90.0 );
            Velocity += rotationAsVector * _speed;

            ProjectileType = ProjectileType.ROUND_22LR;

            ProjectileMaterial = ProjectileMaterial.METAL;
        }

        /// <summary>
        /// Used when the exact velocity is already known; the base receives it too, and the
        /// assignment below replaces any velocity the base derived.
        /// </summary>
        public Round_22LR( float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1.0f ) : base( _projectileName, x, y, width, height, velocity, owner, gunDamageModifier )
        {
            Velocity = velocity;

            // Speed follows the supplied vector, e.g. (0, -50) gives 50, so it matches Velocity
            // rather than the 80 of the angle constructor.
            _speed = Velocity.Length();

            ProjectileType = ProjectileType.ROUND_22LR;
            ProjectileMaterial = ProjectileMaterial.METAL;
        }
    }

    class Round_308 : SimpleProjectile
    {
        static string _projectileName = ".308 Round";

        /// <summary>
        /// Same speed and material as the .22 round; only the name and ProjectileType tell them
        /// apart.
        /// </summary>
        public Round_308( float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier ) : base( _projectileName, x, y, width, height, rotation, owner, gunDamageModifier )
        {
            _speed = 80.0f;

            Vector2 rotationAsVector = GeomUtils.angleDegToVector( GeomUtils.RadianToDegree( rotation ) - 90.0 );
            Velocity += rotationAsVector * _speed;

            ProjectileType = ProjectileType.ROUND_308;

            ProjectileMaterial = ProjectileMaterial.METAL;
        }

        public Round_308( float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1.0f ) : base( _projectileName, x, y, width, height, velocity, owner, gunDamageModifier )
        {
            Velocity = velocity;

            _speed = Velocity.Length();

            ProjectileType = ProjectileType.ROUND_308;

            ProjectileMaterial = ProjectileMaterial.METAL;
        }

    }

    class Round_700 : SimpleProjectile
    {
        static string _projectileName = ".700 Round";

        /// <summary>
        /// Also launched at 80, so it differs from the other 80-speed rounds here only by name and
        /// ProjectileType.
        /// </summary>
        public Round_700( float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier ) : base( _projectileName, x, y, width, height, rotation, owner, gunDamageModifier )
        {
            _speed = 80.0f;

            Vector2 rotationAsVector = GeomUtils.angleDegToVector( GeomUtils.RadianToDegree( rotation ) - 90.0 );
            Velocity += rotationAsVector * _speed;

            ProjectileType = ProjectileType.ROUND_700;

            ProjectileMaterial = ProjectileMaterial.METAL;
        }

        public Round_700( float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1.0f ) : base( _projectileName, x, y, width, height, velocity, owner, gunDamageModifier )
        {
            Velocity = velocity;

            _speed = Velocity.Length();

            ProjectileType = ProjectileType.ROUND_700;

            ProjectileMaterial = ProjectileMaterial.METAL;
        }
    }


    /// <summary>
    /// Shares both its name and ProjectileType with Round_9mm; it differs by falling under gravity
    /// and offers only the angle constructor.
    /// </summary>
    class Round_Subsonic : SimpleProjectile
    {
        /// <summary>
        /// The name of this kind of projectile, how it is identified in game
        /// </summary>
        static string _projectileName = "9mm Round";

        public Round_Subsonic( float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier ) : base( _projectileName, x, y, width, height, rotation, owner, gunDamageModifier )
        {
            _speed = 80.0f;

            Vector2 rotationAsVector = GeomUtils.angleDegToVector( GeomUtils.RadianToDegree( rotation ) - 90.0 );
            Velocity += rotationAsVector * _speed;

            // Gravity is switched on only for this round in this file, with both gravity factors
            // set to 1.
            NoticesGravity = true;
            LightGravityVal = 1.0f;

            GravityMod = 1.0f;

            ProjectileType = ProjectileType.ROUND_9MM;

            ProjectileMaterial = ProjectileMaterial.METAL;
        }

    }

    class Round_556 : SimpleProjectile
    {
        /// <summary>
        /// The name of this kind of projectile, how it is identified in game
        /// </summary>
        static string _projectileName = "5.56 Round";

        /// <summary>
        /// Follows the standard pattern: speed 80, metal material, and its own ProjectileType.
        /// </summary>
        public Round_556( float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier ) : base( _projectileName, x, y, width, height, rotation, owner, gunDamageModifier )
        {
            _speed = 80.0f;

            Vector2 rotationAsVector = GeomUtils.angleDegToVector( GeomUtils.RadianToDegree( rotation ) - 90.0 );
            Velocity += rotationAsVector * _speed;

            ProjectileType = ProjectileType.ROUND_556;

            ProjectileMaterial = ProjectileMaterial.METAL;
        }

        public Round_556( float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1.0f ) : base( _projectileName, x, y, width, height, velocity, owner, gunDamageModifier )
        {
            Velocity = velocity;

            _speed = Velocity.Length();

            ProjectileType = ProjectileType.ROUND_556;

            ProjectileMaterial = ProjectileMaterial.METAL;
        }

    }

    class Round_9mm : SimpleProjectile
    {
        /// <summary>
        /// The name of this kind of projectile, how it is identified in game
        /// </summary>
        static string _projectileName = "9mm Round";

        /// <summary>
        /// Among the rounds, only this angle constructor gives gunDamageModifier a default of 1.
        /// </summary>
        public Round_9mm( float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier = 1.0f ) : base( _projectileName, x, y, width, height, rotation, owner, gunDamageModifier )
        {
            _speed = 80.0f;

            Vector2 rotationAsVector = GeomUtils.angleDegToVector( GeomUtils.RadianToDegree( rotation ) - 90.0 );
            Velocity += rotationAsVector * _speed;

            ProjectileType = ProjectileType.ROUND_9MM;

            ProjectileMaterial = ProjectileMaterial.METAL;
        }

        public Round_9mm( float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1.0f ) : base( _projectileName, x, y, width, height, velocity, owner, gunDamageModifier )
        {
            Velocity = velocity;

            _speed = Velocity.Length();

            ProjectileType = ProjectileType.ROUND_9MM;

            ProjectileMaterial = ProjectileMaterial.METAL;
        }
    }

    class Round_9mmHighVelocity : SimpleProjectile
    {
        static string _projectileName = "9mm HV Round";

        public Round_9mmHighVelocity( float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier ) : base( _projectileName, x, y, width, height, rotation, owner, gunDamageModifier )
        {
            // 120 is 1.5 times the launch speed of the standard rounds.
            _speed = 120.0f;

            Vector2 rotationAsVector = GeomUtils.angleDegToVector( GeomUtils.RadianToDegree( rotation ) - 90.0 );
            Velocity += rotationAsVector * _speed;

            ProjectileType = ProjectileType.ROUND_9MM_HIGHVELOCITY;

            ProjectileMaterial = ProjectileMaterial.METAL;
        }

        public Round_9mmHighVelocity( float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1.0f ) : base( _projectileName, x, y, width, height, velocity, owner, gunDamageModifier )
        {
            Velocity = velocity;

            _speed = Velocity.Length();

            ProjectileType = ProjectileType.ROUND_9MM_HIGHVELOCITY;
            ProjectileMaterial = ProjectileMaterial.METAL;
        }
    }

    class Round_9mmRicochet : SimpleProjectile
    {
        static string _name = "9mm Ricochet Round";

        bool _bouncedThisUpdate;

        /// <summary>
        /// Launched at half the standard speed.
        /// </summary>
        public Round_9mmRicochet( float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier ) : base( _name, x, y, width, height, rotation, owner, gunDamageModifier )
        {
            _speed = 40.0f;

            Vector2 rotationAsVector = GeomUtils.angleDegToVector( GeomUtils.RadianToDegree( rotation ) - 90.0 );
            Velocity += rotationAsVector * _speed;

            ProjectileType = ProjectileType.ROUND_9MM_RICOCHET;

            // Harms players and its own owner, so a reversed shot coming back along its path can
            // hit the shooter.
            HarmsPlayers = true;
            HarmsOwner = true;
        }

        /// <summary>
        /// Never calls base.Collided, so whatever the base does on a tile hit does not happen here;
        /// the round bounces instead.
        /// </summary>
        public override void Collided( IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint )
        {
            // Steps back one velocity step to leave the tile before reversing: at (5, 0) moving at
            // (40, 0), it returns to (-35, 0).
            _pos -= _vel;

            // Both axes flip regardless of collidedSide, so (40, 10) becomes (-40, -10) and the
            // round goes straight back rather than mirroring off the struck face.
            VelX *= -1;
            VelY *= -1;

            // Clearing the recorded trail keeps the motion blur from drawing a streak across the
            // reversal point.
            _previousPositionsRotationsAndAlpha.Clear();
        }
    }
}
