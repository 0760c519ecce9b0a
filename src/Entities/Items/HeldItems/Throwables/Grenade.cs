/*
 * Throwable with a 1500 ms fuse that counts down only while _shot is true. When the fuse reaches
 * zero, only the host calls Shatter at the grenade's center. Explode is an empty virtual hook that
 * nothing in this class calls.
 */
using Microsoft.Xna.Framework;

using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables
{
    class Grenade : Throwable
    {
        private double _timeRemaining;
        private double _maxTimeRemaining = 1500;

        public Grenade(string itemSpriteName)
            : base(itemSpriteName)
        {
            _timeRemaining = _maxTimeRemaining;

            // Registers the "prime" animation under that key; this class never plays it itself.
            AddAnimation("prime", ContentHandler.GetAnimation("Animations/Throwables/grenades/grenade_prime"));
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            if (_shot)
            {
                _timeRemaining -= gameTime.ElapsedGameTime.TotalMilliseconds;

                if (_timeRemaining <= 0 && NetworkUtils.IsHost)
                {
                    //EXPLODE!
                    Shatter(map, CurGlobalCenter);
                }
            }
        }

        public virtual void Explode(Map map)
        {
        }
    }
}
