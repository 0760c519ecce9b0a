/*
 * Holds a goo strand tied between a named bone offset and a world point, whose countdown lifetime
 * drives its opacity. Each Update subtracts elapsed milliseconds, fades alpha in toward 1,
 * switches to fading out once under 500 ms remain, and flags the strand dead at zero.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class AntGooStrand
    {
        bool _isDead = false;
        public float _alpha = 0f;
        int _lifetimeMS;
        int _fadeOutTime;
        int _fadeTime = 500;
        bool _fadingOut = false;
        public float _scale = 1f;
        public float _stretchedPercent = 1.0f;
        float _stretchPerSecond = 4.0f;

        string _boneAttachedName = "";
        Vector2 _boneAttachedOffset;
        Vector2 _worldAttachedGlobal;

        public AntGooStrand(int lifeTimeMS, float scale, string boneAttachedName, Vector2 boneAttachedOffset, Vector2 worldAttachedGlobal)
        {
            _lifetimeMS = lifeTimeMS;
            _scale = scale;
            _fadeOutTime = _lifetimeMS - _fadeTime;
            _boneAttachedName = boneAttachedName;
            _boneAttachedOffset = boneAttachedOffset;
            _worldAttachedGlobal = worldAttachedGlobal;
        }

        public void Update(GameTime gameTime)
        {
            _lifetimeMS -= gameTime.ElapsedGameTime.Milliseconds;
            // Dying does not stop the alpha logic below from running in this same call, and
            // nothing here clears IsDead again.
            if (_lifetimeMS <= 0)
                IsDead = true;

            if (!_fadingOut)
            {
                // The switch happens once, since _fadingOut is never reset. For example, a 2000 ms
                // strand starts fading after about 1500 ms, and it already loses alpha on that
                // frame.
                if (_lifetimeMS < _fadeTime)
                {
                    _fadingOut = true;
                    _alpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f * 2.0f);
                }
                else if (_alpha < 1.0f)
                {
                    // Alpha changes by 2 per second, so a 16 ms frame adds 0.032 and a full
                    // fade-in from 0 takes 500 ms.
                    _alpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f * 2.0f);
                    if (_alpha > 1.0f)
                        _alpha = 1.0f;
                }
            }
            else if (_alpha > 0f)
            {
                // At the same rate, fading from 1 to 0 takes 500 ms, which matches the _fadeTime
                // window before the lifetime ends.
                _alpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f * 2.0f);
                if (_alpha < 0)
                    _alpha = 0;
            }
        }


        public Vector2 WorldAttachedGlobal
        {
            get
            {
                return _worldAttachedGlobal;
            }
            set
            {
                _worldAttachedGlobal = value;
            }
        }

        public Vector2 BoneAttachedOffset
        {
            get
            {
                return _boneAttachedOffset;
            }
            set
            {
                _boneAttachedOffset = value;
            }
        }

        public string BoneAttachedName
        {
            get
            {
                return _boneAttachedName;
            }
            set
            {
                _boneAttachedName = value;
            }
        }

        public bool IsDead
        {
            get
            {
                return _isDead;
            }
            set
            {
                _isDead = value;
            }
        }
    }
}
