/*
 * Defines a rock dropped by an asteroid ceiling hazard: it starts with zero speed, falls under
 * gravity and picks one of three boulder sprites at random. Terrain hits play a positional boulder
 * sound and impact particles. Hitting a living entity does the same and kills the rock. It also
 * pushes a player sideways away from the hazard's center when _myOwner is set, and has the
 * player's AIEntity say a dodge reminder when a static-prefab owner was given.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class AsteroidCeilingHazardRock : Projectile
    {
        private static string _name = "Asteroid Ceiling Hazard Rock";

        private Texture2D _texture;
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        /// <summary>
        /// These are the candidate sprite names; the constructor picks one with random.Next(Count),
        /// which yields an index from 0 to 2.
        /// </summary>
        private List<string> _rockSpriteNames = new List<string>()
        {
            "asteroid_boulder_0",
            "asteroid_boulder_1",
            "asteroid_boulder_2",
        };

        /// <summary>
        /// Public and not assigned in this class; the sideways push in HitLivingEntity happens only
        /// when something outside sets it.
        /// </summary>
        public SP_AsteroidCeilingHazard _myOwner;

        public AsteroidCeilingHazardRock(float x, float y, int width, int height, float rotation, DynamicEntity owner, StaticPrefab spOwner, float gunDamageModifier = 1.0f)
        : base(_name, x, y, width, height, owner, spOwner, gunDamageModifier)
        {
            // Stored so DrawInWorld keeps the spawn rotation for the whole fall; because _speed is
            // 0, the rotation does not change the velocity.
            _rotation = rotation;

            _speed = 0;

            Vector2 vel = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            Velocity += vel * _speed;

            ProjectileType = ProjectileType.ASTEROID_HAZARD_CEILING_ROCK;
            NoticesGravity = true;
            MinDamage = 1;
            MaxDamage = 1;

            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _rockSpriteNames[MathUtils.random.Next(_rockSpriteNames.Count)]);

            ProjectileMaterial = ProjectileMaterial.ROCK;
        }

    
        public override void Update(Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            AudioHandler.PlayPositionalSoundFX("boulder_impact", collisionPoint);


            ParticleHandler.TriggerManagedOnce(@"ParticleEffects/asteroid_boulder_impact", Pos, ParticleDepth.UNDER_LIGHTING);

        }


        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint) {

            ParticleHandler.TriggerManagedOnce(@"ParticleEffects/asteroid_boulder_impact", Pos, ParticleDepth.UNDER_LIGHTING);
            AudioHandler.PlayPositionalSoundFX("boulder_impact", collisionPoint);

            // Set directly rather than through a base call; DrawInWorld checks IsDead, so the rock
            // stops drawing after its first entity hit.
            IsDead = true;

            if (_myOwner != null)
            {
                if (lE is PlayerEntity)
                {
                    // The push goes away from the owner's horizontal center. With owner X 100 and
                    // Width 64 the center is 132, so a rock at X 120 sets VelX to -5 and one at X
                    // 140 sets it to 5.
                    if (X < _myOwner.X + (_myOwner.Width / 2))
                    {
                        lE.VelX = -5.0f;
                    }
                    else
                    {
                        lE.VelX = 5.0f;
                    }
                }
            }

            //If player took _spOwner damage
            if (lE == SpaceGame._playerEntity && _spOwner != null)
            {
                string helpString = "";
                // Each dodge setting names the bindings that trigger a roll. A DodgeType other
                // than 0, 1 or 2 leaves helpString empty, and SayQuiet is still called with it.
                if (Settings.DodgeType == 0)
                {
                    helpString = string.Format("Helpful reminder: You can dodge roll and backjump by double tapping {0} or {1}.", KeyBindingsHandler.GetBoundString(BindableAction.LEFT), KeyBindingsHandler.GetBoundString(BindableAction.RIGHT));
                }
                else if (Settings.DodgeType == 1)
                {
                    helpString = string.Format("Helpful reminder: You can dodge roll and backjump by holding {0} and double tapping {1} or {2}.", KeyBindingsHandler.GetBoundString(BindableAction.RUN), KeyBindingsHandler.GetBoundString(BindableAction.LEFT), KeyBindingsHandler.GetBoundString(BindableAction.RIGHT));
                }
                else if (Settings.DodgeType == 2)
                {
                    helpString = string.Format("Helpful reminder: You can dodge roll and backjump by pressing {0} or {1}.", KeyBindingsHandler.GetBoundString(BindableAction.DODGE_LEFT), KeyBindingsHandler.GetBoundString(BindableAction.DODGE_RIGHT));
                }
                SpaceGame._playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_DISTRESSED, helpString);
            }
        }


        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            if (!IsDead)
            {
                spriteBatch.Draw(_texture, new Vector2(X, Y), _spriteBounds, Color.White, _rotation, new Vector2(Width / 2f, Height / 2f), new Vector2(1.0f, 1.0f), SpriteEffects.None, 0f);
            }
        }
    }
}
