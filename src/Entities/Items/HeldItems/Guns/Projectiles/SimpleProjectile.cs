/*
 * A straight-flying projectile that faces along its velocity, uses simple tile collisions and dies
 * on the first tile it hits. Three constructors set its motion: from a rotation at a fixed speed
 * of 80, from a given velocity, or from a velocity and sprite bounds. The last of these takes
 * damage values from the projectile balance settings when its name is listed there. It is drawn
 * only as its trail of previous positions, each a small sprite stretched along its rotation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items.HeldItems.Guns.Projectiles
{
    class SimpleProjectile : Projectile
    {
        //constructors
        public SimpleProjectile(string projectileName, float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier) : base(projectileName, x, y, width, height, owner, null, gunDamageModifier)
        {
            _rotatesToVelocity = true;
            _simpleTileCollisions = true;

            _speed = 80f;
            // The rotation in radians is turned into degrees and shifted back 90, so a rotation of
            // 0 maps to the -90 degree vector, and the speed-80 result is added to whatever
            // velocity the base set.
            Vector2 dirSpeed = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            Velocity += dirSpeed * _speed;

            this.ProjectileType = ProjectileType.ROUND_9MM;
            this.ProjectileMaterial = ProjectileMaterial.METAL;
        }

        public SimpleProjectile(string projectileName, float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1) : base(projectileName, x, y, width, height, owner, null, gunDamageModifier)
        {
            _rotatesToVelocity = true;
            _simpleTileCollisions = true;

            Velocity = velocity;

            // Speed is taken from the given velocity, so (30, 40) gives 50.
            _speed = Velocity.Length();

            this.ProjectileType = ProjectileType.ROUND_9MM;
            this.ProjectileMaterial = ProjectileMaterial.METAL;
        }

        public SimpleProjectile(string name, float x, float y, Vector2 velocity, Rectangle spriteBounds, DynamicEntity owner) : base(name, x, y, velocity, spriteBounds, owner)
        {
            _rotatesToVelocity = true;
            _simpleTileCollisions = true;

            Name = name;
            _vel = velocity;
            _spriteBounds = spriteBounds;

            Owner = owner;
            // Without an owner the chunk is left as the base set it.
            if (Owner != null)
            {
                CurChunk = owner.CurChunk;
            }

            // Damage and armor piercing come from the balance settings only when this name has an
            // entry, and otherwise the base values stay.
            if (Config.ProjectileBalanceSettingsByNameDict.ContainsKey(Name))
            {
                var pSet = Config.ProjectileBalanceSettingsByNameDict[Name];
                this.MinDamage = pSet.MinDamage;
                this.MaxDamage = pSet.MaxDamage;
                this.ArmorPiercingFlat = pSet.ArmorPiercingFlat;
                this.ArmorPiercingPercent = pSet.ArmorPiercingPercent;
            }
        }

        public override void Update(Map map, GameTime gameTime)
        {
            // Dead projectiles skip the base update entirely.
            if (IsDead) return;
            base.Update(map, gameTime);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            // Any tile hit kills the projectile after the base collision handling.
            IsDead = true;
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // Nothing is drawn before a map is set, since the loop offset needs it.
            if (_map == null) return;

            float loopOffset = _map.DetermineEntityLoopOffsetX(this);

            // Trail stretch grows with speed, so speed 80 and width 5 give 80 / 5 * 0.75 = 12,
            // which is used as the horizontal scale.
            float scaleY = Speed / Width * .75f;

            // With a single trail entry, the stretch is instead the distance actually moved since
            // the last position, divided by Width.
            if (_previousPositionsRotationsAndAlpha.Count == 1)
            {
                scaleY = GeomUtils.distance((float)lastX, (float)lastY, X, Y) / Width;
            }

            foreach (Vector4 v in _previousPositionsRotationsAndAlpha)
            {
                // The left-middle origin makes each stretched 5x5 sprite extend from its trail
                // point along its stored rotation, faded by the entry's W.
                spriteBatch.Draw(Graphics._entitySpriteSheet, new Vector2(loopOffset + v.X, v.Y), new Rectangle(0, 166, 5, 5), Color.White * v.W, v.Z, new Vector2(0, Height / 2f), new Vector2(scaleY, 0.75f), SpriteEffects.None, 0.0f);
            }
        }
    }
}
