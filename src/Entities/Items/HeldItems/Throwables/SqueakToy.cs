using Microsoft.Xna.Framework;
using SignsOfLife.Audio;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables
{
    /// <summary>
    /// A squeaky toy: it squeaks when squeezed (secondary attack) and whenever it lands hard, and
    /// can be thrown for the dog to fetch.
    /// </summary>
    abstract class SqueakToy : Throwable
    {
        const float SQUEAK_IMPACT_SPEED = 3f;

        public SqueakToy(string itemSpriteName) : base(itemSpriteName)
        {
            Category = "Throwable";
            Stackable = false;
        }

        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);
            Squeak(playerEntity.CurGlobalCenter);
        }

        public override void Collided(Utils.IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            if (velocityAtImpact.Length() > SQUEAK_IMPACT_SPEED)
            {
                Squeak(CurGlobalCenter);
            }
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
        }

        void Squeak(Vector2 position)
        {
            AudioHandler.PlayPositionalSoundFX("squeak_toy", position);
        }
    }
}
