/*
 * A sticky, gravity-bound burning glob. In flight it shows a moving particle effect; once stuck it
 * shows a persistent patch, and it sets on fire any living entity it sticks to. Each Update also
 * flickers a dynamic light by drifting its level toward random targets between 2 and 4, and fades
 * that light over the last 2000 of LifeTime. It starts a positional flare sound once. Direct hits
 * add a point of heat damage, and the sprite is drawn only while the glob is unstuck.
 */
using Microsoft.Xna.Framework.Audio;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.StatusEffects;
using Demina;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class ThermiteGlob : Projectile
    {
        private static string _textureName = "thermite_glob";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        private Texture2D _itemTexture;

        //Lighting
        private float _lightLevel;
        private float _nextLightLevel;
        private static float LIGHT_RANGE_LOWER_BOUND = 2;
        private static float LIGHT_RANGE_UPPER_BOUND = 4;
        private static int START_FADE_OUT = 2000;
        private Cue _cue;
        private AudioListener _audioListener;
        private AudioEmitter _audioEmitter;
        private int _pID;
        private int _pIDPatch;
        private bool playing = false;
        private static string _name = "Thermite Glob";

        private float _damageAmountPerSecond = 3f;

        public ThermiteGlob(float x, float y, Vector2 velocity, LivingEntity owner) : base(
            _name, x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName), owner)
        {
            _itemTexture = ContentHandler.GetTexture(_texturePath);
            _frictionScale = 3f;
            NoticesGravity = true;

            _lightLevel = (float)(MathUtils.random.NextDouble() * (LIGHT_RANGE_UPPER_BOUND - LIGHT_RANGE_LOWER_BOUND) + LIGHT_RANGE_LOWER_BOUND);
            _nextLightLevel = (float)(MathUtils.random.NextDouble() * (LIGHT_RANGE_UPPER_BOUND - LIGHT_RANGE_LOWER_BOUND) + LIGHT_RANGE_LOWER_BOUND);
            // The flight effect and the stuck patch each get their own particle ID for
            // TriggerManagedPersistent.
            _pID = ParticleHandler.GetNextParticleID();
            _pIDPatch = ParticleHandler.GetNextParticleID();

            this.ProjectileMaterial = ProjectileMaterial.METAL;
            _isSticky = true;
            this.MaxLifeTime = 10000;
            this.LifeTime = 10000;
        }

        public override void Update(Map map, Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Base Update runs first, so the stuck check and effects below use the result of this
            // frame's base step.
            base.Update(map, gameTime);
            if (this._isStuck)
            {
                ParticleHandler.TriggerManagedPersistent(_pIDPatch, "ParticleEffects/thermite_patch", new Vector2(this.X, this.Y), ParticleDepth.OVER_LIGHTING);

                LivingEntity livingEnt = this._attachedToDynamicEntity as LivingEntity;
                if(livingEnt != null)
                {
                    // The fire status is added again on every update for as long as the glob stays
                    // attached to a living entity.
                    livingEnt.AddStatusEffect(Entities.StatusEffects.StatusEffect.GetStatusEffectByType(StatusEffectType.FIRE, livingEnt, 3000, 3));
                }
            }
            else
            {
                ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/thermite_glob", this.CurGlobalCenter, ParticleDepth.OVER_LIGHTING);
            }

            // The light level moves toward _nextLightLevel at 32 per second and picks a new random
            // target once it passes it. On a 16 ms frame that is a step of 0.512, so the light
            // crosses most of the 2 to 4 range in a few frames.
            if (_lightLevel < _nextLightLevel)
            {
                _lightLevel += ((float)gameTime.ElapsedGameTime.Milliseconds / 1000f) * 32;
                if (_lightLevel > _nextLightLevel)
                {
                    _nextLightLevel = (float)(MathUtils.random.NextDouble() * (LIGHT_RANGE_UPPER_BOUND - LIGHT_RANGE_LOWER_BOUND) + LIGHT_RANGE_LOWER_BOUND);
                }
            }
            else
            {
                _lightLevel -= ((float)gameTime.ElapsedGameTime.Milliseconds / 1000f) * 32;
                if (_lightLevel < _nextLightLevel)
                {
                    _nextLightLevel = (float)(MathUtils.random.NextDouble() * (LIGHT_RANGE_UPPER_BOUND - LIGHT_RANGE_LOWER_BOUND) + LIGHT_RANGE_LOWER_BOUND);
                }
            }

            float curLightLevel = _lightLevel;

            // Over the final 2000 of LifeTime the light is scaled down; for example, a LifeTime of
            // 500 gives 500 / 2000 = 0.25 of the current level.
            if (this.LifeTime < START_FADE_OUT)
            {
                float percentToFadeOut = ((float)this.LifeTime) / ((float)START_FADE_OUT);
                curLightLevel = _lightLevel * percentToFadeOut;
            }

            // The level is clamped at zero, since a negative LifeTime would otherwise give a
            // negative light radius.
            if (curLightLevel < 0)
            {
                curLightLevel = 0;
            }

            map.NaiveLightRadiusDynamic(new Vector2(this.X + Width/2, this.Y + Height/2), curLightLevel*1);

            // The playing flag limits the sound setup to the first Update. The distance from the
            // player's centre is passed to PlayPositionalSoundFX.
            if (!playing)
            {
                playing = true;
                if(SpaceGame._playerEntity != null)
                {
                    Vector2 playerCenter = SpaceGame._playerEntity.CurGlobalCenter;
                    float dis = GeomUtils.distance(playerCenter.X, playerCenter.Y, this.X, this.Y);
                    _cue = AudioHandler.GetCue("FlareActive");
                    _audioEmitter = new AudioEmitter();
                    if (SpaceGame.AUDIO_ENABLED)
                        _audioListener = AudioHandler.PlayPositionalSoundFX(_cue, _audioEmitter, dis);
                }
            }
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);
            // The glob deals one point of HEAT damage on top of whatever the base hit applies.
            lE.DamagedByDirectDamage(this.Owner, 1, collisionPoint, DamageType.HEAT);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // Once the glob is stuck, only the patch particle shows. In flight, the sprite is
            // turned to face its velocity plus a quarter turn.
            if (!this._isStuck)
            {
                float dirRadRot = GeomUtils.DirectionToRotRad(Velocity);
                float direc = dirRadRot + 1.5707964f;
                spriteBatch.Draw(_itemTexture, Pos, this._spriteBounds, Microsoft.Xna.Framework.Color.White, direc, new Microsoft.Xna.Framework.Vector2(_spriteBounds.Width * 0.5f, _spriteBounds.Height * 0.5f), 1, SpriteEffects.None, 0);
            }
        }
    }
}
