using Microsoft.Xna.Framework;
using SignsOfLife.Entities;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Spiked rock of the duglette tunnels, one sprite of the prefab sheet filling the footprint.
    /// Each collision point is a spike tip, in texture pixels, that hurts a player touching it.
    /// </summary>
    abstract class SP_DugletteSpikeDecor : SpriteStaticPrefab
    {
        private const float SPIKE_DAMAGE = 10f;
        private const float SPIKE_HIT_COOLDOWN_MS = 1000f;

        private float _spikeCooldownMS;

        public SP_DugletteSpikeDecor(string name, string spriteName, int[,] tileData, StaticPrefabType prefabType) : base(name, tileData, prefabType, ContentHandler.PREFAB_TEXTURE_PATH)
        {
            _currentBounds = ContentHandler.GetPrefabTextureBounds(spriteName);
            HorizontalDrawAnchor = HorizontalDrawAnchor.CENTER_ALIGNED;
            VerticalDrawAnchor = VerticalDrawAnchor.CENTER_ALIGNED;
            _requiresFloor = false;
            CanFlip = true;
            _density = 512;
            Description = "These rocks are covered in sharp spikes.";
            CodexCategory = "Duglette Environmental";
        }

        public Vector2 GetGlobalCollisionPoint(Vector2 collisionPointOffset)
        {
            Vector2 drawPosition = DetermineDrawPosition();
            if (Flipped)
            {
                return new Vector2(drawPosition.X + _currentBounds.Width - collisionPointOffset.X, drawPosition.Y + collisionPointOffset.Y);
            }
            return drawPosition + collisionPointOffset;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (_spikeCooldownMS > 0)
            {
                _spikeCooldownMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                return;
            }
            if (Map == null)
            {
                return;
            }
            foreach (PlayerEntity playerEntity in Map.Players)
            {
                foreach (Vector2 collisionPointOffset in _collisionPointOffsets)
                {
                    Vector2 spikePoint = GetGlobalCollisionPoint(collisionPointOffset);
                    if (playerEntity.IsPointWithinRoughBoundingBox(spikePoint))
                    {
                        playerEntity.DamagedByDirectDamage(null, SPIKE_DAMAGE, spikePoint, DamageType.PHYSICAL);
                        _spikeCooldownMS = SPIKE_HIT_COOLDOWN_MS;
                        return;
                    }
                }
            }
        }
    }
}
