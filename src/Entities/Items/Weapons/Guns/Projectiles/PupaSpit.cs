/*
 * Launches a glob of acid that falls under gravity and leaves a persistent particle trail while it
 * is alive. It deals corrosive damage to what it strikes, and a living target also gets a
 * SPITTER_SPIT status effect on top of the base hit. It does not harm mobs, and it is drawn turned
 * to face its velocity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Entities.StatusEffects;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    /// <summary>
    /// A glob of acid spat by a pupa: it arcs down and burns what it hits with spitter acid.
    /// </summary>
    class PupaSpit : Projectile
    {
        private const string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private const string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        private Texture2D _texture;
        /// <summary>
        /// Each spit takes its own particle ID, so its trail is tracked apart from the trails of
        /// other projectiles.
        /// </summary>
        private int _pIDTrail = ParticleHandler.GetNextParticleID();

        public PupaSpit(float x, float y, Vector2 velocity, DynamicEntity owner)
            : base("Pupa Spit", x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, "pupa_spit"), owner)
        {
            _texture = ContentHandler.GetTexture(_texturePath);
            ProjectileType = ProjectileType.PUPA_SPIT;
            // The 4 to 7 range applies only when the base constructor left both damage bounds at
            // zero or below.
            if (MinDamage <= 0f && MaxDamage <= 0f)
            {
                MinDamage = 4f;
                MaxDamage = 7f;
            }
            NoticesGravity = true;
            DamageType = DamageType.CORROSIVE;
            ProjectileMaterial = ProjectileMaterial.ORGANIC;
            HarmsMobs = false;
        }

        public override void Update(Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);
            // Once the spit is dead its trail is no longer refreshed.
            if (!IsDead)
                ParticleHandler.TriggerManagedPersistent(_pIDTrail, "ParticleEffects/grub_nectar_trail", Pos, ParticleDepth.UNDER_LIGHTING);
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);
            // A null target still goes through the base hit handling but gets no status effect.
            if (lE != null)
                lE.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.SPITTER_SPIT, lE, 3000f, 1f, false));
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float offsetX = _map != null ? _map.DetermineEntityLoopOffsetX(this) : 0f;
            // Atan2 of the velocity gives the facing. Moving straight down, as with (0, 5), gives
            // π/2; moving left gives π.
            spriteBatch.Draw(_texture, new Vector2(offsetX + X, Y), _spriteBounds, Color.White, (float)System.Math.Atan2(VelY, VelX),
                new Vector2(Width / 2f, Height / 2f), Vector2.One, SpriteEffects.None, 0f);
        }
    }
}
