/*
 * Implements a sprite particle drawn from a shared particle sheet and stepped once per Update
 * call. The constructors look up the named sprite rectangle and centre the origin. Update keeps a
 * millisecond clock and turns it into a 0 to 1 lifetime progress. That progress drives optional
 * scale, colour and alpha interpolation and the fade-in and fade-out, after which gravity and
 * velocity are applied. Draw renders with the resulting colour, alpha, rotation and scale.
 * Subclasses override Update and work on the protected fields directly, and IsDead is the only
 * expiry signal, since the particle does not remove itself.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife
{
    namespace Particles
    {
        internal class ManualParticle
        {
            /// <summary>
            /// This is shared by every instance and added to vertical velocity once per Update call
            /// without scaling by elapsed time, so the pull per second depends on how often Update
            /// runs.
            /// </summary>
            protected static float _gravity = 0.45f;

            protected const string _particlesSpriteSheetPath = "SpriteSheets/particles";
            protected const string _particlesSpriteSheetMapPath = "SpriteSheets/particlesMap";
            private bool _additive;
            protected Vector2 _position;
            protected Vector2 _velocity;
            public float _rotation;
            protected Microsoft.Xna.Framework.Graphics.Texture2D _texture;
            protected Rectangle _spriteBounds;
            protected int _lifeTime;
            protected int _curTime;
            protected bool _doLerpScale;
            protected bool _doLerpColor;
            /// <summary>
            /// Scale stays at one unless DoLerpScale is enabled or Scale is set directly.
            /// </summary>
            protected Vector2 _startScale = new Vector2(1f, 1f);
            protected Vector2 _endScale = new Vector2(1f, 1f);
            protected Vector2 _curScale = new Vector2(1f, 1f);
            protected Color _startColor;
            protected Color _endColor;
            protected Color _curColor = Color.White;
            /// <summary>
            /// This multiplies progress for the colour lerp only, so a value of 2 brings the colour
            /// to EndColor at half the lifetime.
            /// </summary>
            protected float _colorLerpMultiplier = 1f;
            protected bool _doLerpAlpha;
            protected float _startAlpha;
            protected float _endAlpha;
            /// <summary>
            /// Alpha starts fully opaque, and fade-in acts only while alpha is below _fadeInAlpha,
            /// so a fade-in needs Alpha set lower first.
            /// </summary>
            protected float _curAlpha = 1f;
            protected bool _affectedByGravity = true;
            protected Vector2 _originPos;
            protected List<Rectangle> _spriteBoundList = new List<Rectangle>();
            protected bool _isDead;
            protected bool _frozenPosition;
            /// <summary>
            /// These fade settings use the same milliseconds as _curTime, and _fadeOutTime is
            /// counted from spawn, not back from the end.
            /// </summary>
            public bool _fadeIn;
            public float _fadeInAlpha = 1f;
            public float _fadeInTime;
            public bool _fadeOut;
            public float _fadeOutAlpha;
            public float _fadeOutTime;

            /// <summary>
            /// Loads the shared particle texture, resolves the named rectangle from the sheet's map
            /// and puts the origin at its centre, so rotation and scaling pivot there.
            /// </summary>
            public ManualParticle(Vector2 position, Vector2 velocity, float rotation, string particleName, int lifeTime)
            {
                _position = position;
                _velocity = velocity;
                _rotation = rotation;
                _lifeTime = lifeTime;
                _texture = ContentHandler.GetTexture(_particlesSpriteSheetPath);
                _spriteBounds = ContentHandler.GetCompiledRectangle(_particlesSpriteSheetMapPath, particleName);
                _spriteBoundList.Add(_spriteBounds);
                _originPos = new Vector2(_spriteBounds.Width * 0.5f, _spriteBounds.Height * 0.5f);
            }

            /// <summary>
            /// Does the same setup as the other constructor but leaves rotation at zero.
            /// </summary>
            public ManualParticle(Vector2 position, Vector2 velocity, string particleName, int lifeTime)
            {
                _position = position;
                _velocity = velocity;
                _lifeTime = lifeTime;
                _texture = ContentHandler.GetTexture(_particlesSpriteSheetPath);
                _spriteBounds = ContentHandler.GetCompiledRectangle(_particlesSpriteSheetMapPath, particleName);
                _spriteBoundList.Add(_spriteBounds);
                _originPos = new Vector2(_spriteBounds.Width * 0.5f, _spriteBounds.Height * 0.5f);
            }

            public virtual void Update(GameTime gameTime, Maps.Map map)
            {
                // Milliseconds is the whole-millisecond part of the elapsed time, so any fraction
                // of a millisecond is dropped each frame.
                _curTime += gameTime.ElapsedGameTime.Milliseconds;
                float progress = _curTime / (float)_lifeTime;
                // Expiry is checked first, so on the final call nothing else changes.
                if (progress >= 1f)
                {
                    IsDead = true;
                    return;
                }
                if (AffectedByGravity)
                {
                    _velocity.Y += _gravity;
                }
                if (DoLerpScale)
                {
                    _curScale = Vector2.Lerp(_startScale, _endScale, progress);
                }
                if (DoLerpColor)
                {
                    _curColor = Color.Lerp(_startColor, _endColor, progress * _colorLerpMultiplier);
                }
                if (DoLerpAlpha)
                {
                    _curAlpha = MathHelper.Lerp(_startAlpha, _endAlpha, progress);
                }
                // Fade-in ramps alpha linearly from spawn, capped at _fadeInAlpha, and overrides
                // any alpha lerp: with _fadeInTime 250, _curTime 100 gives 0.4.
                if (_fadeIn && _curAlpha < _fadeInAlpha)
                {
                    _curAlpha = _curTime / _fadeInTime;
                    if (_curAlpha > _fadeInAlpha)
                    {
                        _curAlpha = _fadeInAlpha;
                    }
                }
                // Fade-out runs last and wins: with _lifeTime 1000, _fadeOutTime 600 and _curTime
                // 800 alpha is 200 / 400 = 0.5, falling to zero at expiry.
                if (_fadeOut && _curTime > _fadeOutTime)
                {
                    _curAlpha = (_lifeTime - _curTime) / (_lifeTime - _fadeOutTime);
                    if (_curAlpha < 0f)
                    {
                        _curAlpha = 0f;
                    }
                }
                // A frozen particle still ages and interpolates but no longer moves.
                if (_frozenPosition)
                {
                    return;
                }
                // Velocity is in units per Update call, not per second.
                Position += Velocity;
            }

            public virtual void Draw(SpriteBatch spriteBatch)
            {
                // Alpha is applied by scaling the whole colour, RGB included.
                spriteBatch.Draw(_texture, _position, _spriteBounds, _curColor * _curAlpha, _rotation, _originPos, _curScale, SpriteEffects.None, 0.0f);
            }

            public Vector2 Position { get { return _position; } set { _position = value; } }
            public float X { get { return _position.X; } set { _position.X = value; } }
            public float Y { get { return _position.Y; } set { _position.Y = value; } }
            public Vector2 Velocity { get { return _velocity; } set { _velocity = value; } }
            public bool DoLerpScale { get { return _doLerpScale; } set { _doLerpScale = value; } }
            /// <summary>
            /// When DoLerpScale is on, the lerp overwrites any scale set here on the next update.
            /// </summary>
            public Vector2 Scale { get { return _curScale; } set { _curScale = value; } }
            public Vector2 StartScale { get { return _startScale; } set { _startScale = value; } }
            public Vector2 EndScale { get { return _endScale; } set { _endScale = value; } }
            public Color Color { get { return _curColor; } set { _curColor = value; } }
            public bool DoLerpColor { get { return _doLerpColor; } set { _doLerpColor = value; } }
            public Color StartColor { get { return _startColor; } set { _startColor = value; } }
            public Color EndColor { get { return _endColor; } set { _endColor = value; } }
            public float ColorLerpMultiplier { get { return _colorLerpMultiplier; } set { _colorLerpMultiplier = value; } }
            /// <summary>
            /// When alpha lerp or fades are active, they overwrite this value on each update.
            /// </summary>
            public float Alpha { get { return _curAlpha; } set { _curAlpha = value; } }
            public bool DoLerpAlpha { get { return _doLerpAlpha; } set { _doLerpAlpha = value; } }
            public float StartAlpha { get { return _startAlpha; } set { _startAlpha = value; } }
            public float EndAlpha { get { return _endAlpha; } set { _endAlpha = value; } }
            public bool AffectedByGravity { get { return _affectedByGravity; } set { _affectedByGravity = value; } }
            public bool FrozenPosition { get { return _frozenPosition; } set { _frozenPosition = value; } }
            public bool Additive { get { return _additive; } set { _additive = value; } }
            public bool IsDead { get { return _isDead; } set { _isDead = value; } }
        }
    }
}
