/*
 * Plays a looping sprite-strip animation at a world position that scales in, lights nearby map
 * cells and fades out. The constructor cuts the texture into equal frame columns. Each Update
 * advances the frame, lifetime and fade timers, grows the scale, and raises the map's light levels
 * around the decal, scaled by the current alpha. DrawInWorld then draws the current frame centered
 * on X, Y with the alpha and scale that Update left.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SignsOfLife.Entities;

namespace SignsOfLife.UI
{
    class AnimatedDecal : Entity
    {
        private int _curFrame;
        private int _maxFrames;
        private Rectangle _firstFrameBounds;
        private Texture2D _texture;
        private float _rate;
        private float _lifetime;

        private float _curTime;
        private float _alpha = 1f;
        public bool _isDead;
        private float _deathTime = 0;

        private float _scale = 0f;

        private bool _biggered = false;

        public AnimatedDecal(float x, float y, string path, int frames, float rate, float lifetime)
            :base(x, y,0, 0)
        {
            _lifetime = lifetime;
            _rate = rate;
            _maxFrames = frames;
            _texture = ContentHandler.GetTexture(path);
            // Frames sit side by side, so each is Width / frames wide: a 256-pixel strip of 4
            // frames gives 64-pixel frames, and any remainder is dropped.
            _firstFrameBounds = new Rectangle(0, 0, _texture.Width / frames, _texture.Height);
            _width = _firstFrameBounds.Width;
            _height = _firstFrameBounds.Height;
            
        }

        public override void Update(GameTime gameTime, SignsOfLife.Maps.Map map)
        {
            if (_isDead)
                return;
          
            _curTime += gameTime.ElapsedGameTime.Milliseconds / 1000f;
            _deathTime += gameTime.ElapsedGameTime.Milliseconds / 1000f;

            if (_deathTime > _lifetime)
            {
                // After lifetime seconds the alpha falls by 0.2 per second, so a full fade takes
                // five seconds; after that Update returns at once.
                _alpha -= gameTime.ElapsedGameTime.Milliseconds / 1000f / 5f;
                if (_alpha <= 0)
                {
                    _isDead = true;
                    
                }
            }

            if (_curTime > _rate)
            {
                // Resetting to zero drops the leftover time, so at most one frame advances per
                // update.
                _curTime = 0;
                _curFrame += 1;
                if (_curFrame >= _maxFrames)
                {
                    _curFrame = 0;
                }
            }

            if (!_biggered)
            {
                // Scale grows from 0 at 1.5 per second until it reaches 0.5, which takes about a
                // third of a second, and then stays fixed.
                _scale += gameTime.ElapsedGameTime.Milliseconds / 1000f * 1.5f;
                if (_scale >= 0.5)
                {
                    _biggered = true;
                }
            }


            // Next's upper bound is exclusive, so the radius is 4 or 5 cells, drawn afresh on each
            // update.
            var light = SignsOfLife.Utils.MathUtils.random.Next(4, 6);

            var mapX = (int)Math.Floor((double)(X / 32f));
            var mapY = (int)Math.Floor((double)(Y / 32f));
            for(var i = mapX-light; i <= mapX+light; i++)
                for (var j = mapY - light; j <= mapY + light; j++)
                {
                        if (SignsOfLife.Utils.GeomUtils.isWithin(mapX, mapY, i, j, light))
                        {
                            // With distance d from the center cell, the level is d / light / 3 +
                            // 0.66. For example, d = 2 and light = 4 give 0.827, which becomes
                            // floor(210.8) = 210 at full alpha.
                            var lightLevel = SignsOfLife.Utils.GeomUtils.distance((float)mapX, (float)mapY, (float)i, (float)j) / (float)light / 3f + .66f;
                            var lighter = (byte)((int)Math.Floor(lightLevel * 255f) * _alpha);

                            var oldLight = map.GetLightLevel(i, j);
                            // Levels are only ever raised, so overlapping sources combine by
                            // taking the maximum.
                            if (lighter > oldLight)
                                map.SetLightLevel(i, j, lighter);
                        }
                }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            var frameOffset = _curFrame * _width;
            var color = Color.White;
            color.A =(byte)(int)(_alpha*255);

            // Setting the origin to half the frame size keeps the frame centered on X, Y while it
            // scales.
            spriteBatch.Draw(_texture, new Vector2(X, Y), new Rectangle(frameOffset, 0, _width, _height),color,0, new Vector2(_width / 2, _height / 2), _scale, SpriteEffects.None, 0);
        }
    }
}
