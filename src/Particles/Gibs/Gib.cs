using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Particles.Gibs
{
    /// <summary>
    /// A piece of debris thrown off something that broke: it tumbles under gravity, bounces off
    /// the tiles and fades away at the end of its life.
    /// </summary>
    internal class Gib : CollisionParticle
    {
        private float _spin;

        public Gib(Entity owner, Vector2 position, Vector2 velocity, string spriteName, int lifeTime = 3000)
            : base(owner, position, velocity, spriteName, lifeTime)
        {
            _bounces = true;
            _sticksToMobs = false;
            _sticksToPlayers = false;
            _rotation = (float)(MathUtils.random.NextDouble() * MathHelper.TwoPi);
            _spin = (float)(MathUtils.random.NextDouble() - 0.5) * 0.4f;
            _fadeOut = true;
            _fadeOutTime = lifeTime * 0.75f;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            // Each bounce loses a third of the speed, and the spin slows with it.
            _rotation += _slowRotation ? _spin * 0.25f : _spin;
        }

        public override void BouncedTile(Map map, int tileX, int tileY)
        {
            base.BouncedTile(map, tileX, tileY);
            _velocity *= 0.66f;
            if (_velocity.LengthSquared() < 0.25f)
            {
                _velocity = Vector2.Zero;
                AffectedByGravity = false;
                FrozenPosition = true;
            }
        }
    }
}
