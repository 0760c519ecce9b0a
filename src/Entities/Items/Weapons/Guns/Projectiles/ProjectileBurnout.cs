/*
 * Leaves a harmless ember where a shot burnt up. It deals no damage, ignores gravity and harms
 * neither players nor mobs. It plays a burnout particle effect once when created, then is drawn
 * orange-red with an opacity that follows the ratio of LifeTime to MaxLifeTime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// What is left of a shot or thrown thing burnt up in a beam: a harmless glowing ember that
    /// drifts on a little and fades out.
    /// </summary>
    class ProjectileBurnout : Projectile
    {
        private const int LIFETIME_MS = 600;
        private Texture2D _texture;

        public ProjectileBurnout(float x, float y, int width, int height, float rotation, DynamicEntity owner)
            : base("Burnout", x, y, width, height, owner, null, 1f)
        {
            _rotation = rotation;
            _texture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet");
            _spriteBounds = ContentHandler.GetCompiledRectangle("SpriteSheets/InventorySpriteSheetMap", "burnout_ember");
            MinDamage = 0f;
            MaxDamage = 0f;
            HarmsPlayers = false;
            HarmsMobs = false;
            NoticesGravity = false;
            // Both values start at 600, so the ember is fully opaque when it appears.
            MaxLifeTime = LifeTime = LIFETIME_MS;
            ParticleHandler.TriggerManagedOnce("ParticleEffects/burnout", new Vector2(x, y), ParticleDepth.OVER_LIGHTING);
        }

        /// <summary>
        /// Makes an ember with no rotation and no owner.
        /// </summary>
        public ProjectileBurnout(float x, float y, int width, int height)
            : this(x, y, width, height, 0f, null)
        {
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // At 300 of 600 the ember draws at half opacity. A MaxLifeTime of zero gives 0 instead
            // of dividing by zero.
            float alpha = MaxLifeTime > 0 ? (float)LifeTime / MaxLifeTime : 0f;
            // Adds the map's horizontal loop offset for this entity. Without a map the ember is
            // drawn at X unchanged.
            float offsetX = _map != null ? _map.DetermineEntityLoopOffsetX(this) : 0f;
            spriteBatch.Draw(_texture, new Vector2(offsetX + X, Y), _spriteBounds, Color.OrangeRed * alpha, _rotation,
                new Vector2(_spriteBounds.Width / 2f, _spriteBounds.Height / 2f), Vector2.One, SpriteEffects.None, 0f);
        }
    }
}
