/*
 * Steps through a list of source rectangles on one texture on a timer and draws the current one at
 * a stored position. Frames are added with AddFrame after construction. Update adds elapsed
 * milliseconds and advances one frame once the total reaches the frame delay, either looping or
 * stopping on the last frame when PlayOnce is set. StartAt centers the current frame on a point,
 * starts playback and adds the instance to a shared list held by Graphics.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// Plays a sprite animation consisting of sprites coming from the same texture.
    /// </summary>
    class CompiledSpriteAnimation
    {
    
        private Texture2D _texture;
        /// <summary>
        /// Milliseconds each frame stays shown; the constructor always overwrites this default.
        /// </summary>
        private int _frameDelay = 100;



        private List<Rectangle> _spriteBoundFrames;
        private int _curFrame;
        /// <summary>
        /// Milliseconds gathered toward the next frame change; it is reset to zero on each advance,
        /// so any overshoot past the delay is dropped.
        /// </summary>
        private int _curTime;

        private Vector2 _pos = new Vector2(0, 0);

        private bool _playOnce;
        private bool _isPlaying;
        private bool _isFlipped;

        public CompiledSpriteAnimation(Texture2D texture, int frameDelayMS)
        {
            _texture = texture;
            _frameDelay = frameDelayMS;
            _spriteBoundFrames = new List<Rectangle>();
        }

        public void AddFrame(Rectangle frameSpriteBounds)
        {
            _spriteBoundFrames.Add(frameSpriteBounds);
        }

        public void Update(GameTime gameTime)
        {
            if (IsPlaying)
            {
                // Uses the TimeSpan's Milliseconds component, so an elapsed span of a second or
                // more adds only its sub-second part.
                _curTime += gameTime.ElapsedGameTime.Milliseconds;
                //do we update the frame?
                if (_curTime >= _frameDelay)
                {
                    _curTime = 0;
                    _curFrame++;
                    // Example with 3 frames: advancing from frame 2 gives 3; with PlayOnce it is
                    // clamped back to 2 and playback stops, otherwise it wraps to 0.
                    if (_curFrame >= _spriteBoundFrames.Count)
                    {
                        if (_playOnce)
                        {
                            _curFrame = _spriteBoundFrames.Count - 1;
                            _isPlaying = false;
                        }
                        else
                        {
                            _curFrame = 0;
                        }
                    }
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            SpriteEffects spriteEffect = SpriteEffects.None;
            if (IsFlipped)
            {
                spriteEffect = SpriteEffects.FlipHorizontally;
            }
            // Drawn at _pos with no rotation, top-left origin and unit scale; flipping mirrors
            // horizontally only.
            spriteBatch.Draw(Texture, _pos, GetCurrentFrameBounds(), Color.White, 0, Vector2.Zero, Vector2.One, spriteEffect, 0);
        }


        /// <summary>
        /// Resets the frame index but not _curTime, so the first frame may show for less than a
        /// full delay.
        /// </summary>
        public void Start()
        {
            IsPlaying = true;
            _curFrame = 0;
        }

        /// <summary>
        /// The offset uses the frame at the current index before it is reset to 0, with integer
        /// halving and truncation to whole pixels; e.g. center (100, 50) with a 31x20 frame gives
        /// position (85, 40).
        /// </summary>
        public void StartAt(Vector2 globalCenteredPosition)
        {
            _pos.X = (int)(globalCenteredPosition.X - GetCurrentFrameBounds().Width / 2);
            _pos.Y = (int)(globalCenteredPosition.Y - GetCurrentFrameBounds().Height / 2);
            IsPlaying = true;
            _curFrame = 0;
            Graphics._currentlyPlayingGlobalCompiledSpriteAnimations.Add(this);
        }

        public void SetPosition(Vector2 position)
        {
            _pos = position;
        }

        /// <summary>
        /// Throws when no frames have been added or CurFrame was set outside the list, since the
        /// index is then out of range.
        /// </summary>
        public Rectangle GetCurrentFrameBounds()
        {
            return _spriteBoundFrames[_curFrame];
        }

        public Texture2D Texture
        {
            get
            {
                return _texture;
            }
        }
        public int FrameDelay
        {
            get { return _frameDelay; }
            set { _frameDelay = value; }
        }
        public int CurFrame
        {
            get { return _curFrame; }
            set { _curFrame = value; }
        }
        public bool PlayOnce
        {
            get { return _playOnce; }
            set { _playOnce = value; }
        }

        public bool IsPlaying
        {
            get { return _isPlaying; }
            set { _isPlaying = value; }
        }
        public bool IsFlipped
        {
            get { return _isFlipped; }
            set { _isFlipped = value; }
        }

        public int Length
        {
            get
            {
                // Duration of one pass in milliseconds, e.g. 4 frames at 100 ms gives 400.
                return _spriteBoundFrames.Count * _frameDelay;
            }
        }

    }
}
