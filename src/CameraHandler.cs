/*
 * Combines three camera offsets into one combined offset each frame: a mouse-driven edge peek, a
 * screen shake that fades out, and a cutscene offset that can be eased back to zero. All state
 * lives in static fields that every caller shares. UpdateCamera adds whatever _screenShakeOffset
 * holds when it runs, so calling UpdateScreenShake first in a frame gives it the current shake
 * rather than last frame's. ShakeScreen starts a shake, CenterCameraWithTransition starts the
 * ease, and CenterCamera snaps the cutscene offset to zero.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Utils;

namespace SignsOfLife
{
  class CameraHandler
  {
    /// <summary>
    /// Holds only the eased mouse peek offset, without shake or cutscene parts.
    /// </summary>
    public static Vector2 _cameraOffset = Vector2.Zero;
    public static Vector2 _screenShakeOffset = Vector2.Zero;
    static float _cameraShakeTime = 0;
    static float _curCameraShakeTime = 0;
    static bool _shakingCamera = false;
    /// <summary>
    /// Reseeded on every ShakeScreen call.
    /// </summary>
    static SeededSimplexNoise _cameraShakeSimplexNoise;
    static float _cameraShakeMagnitude = 0;

    static bool _centeringCamera = false;
    static float _curCenteringCameraTime;
    static float _centeringCameraTime;
    static Vector2 _startingCameraCenter = Vector2.Zero;

    /// <summary>
    /// Rebuilt from zero on each UpdateCamera as mouse plus shake plus cutscene offsets.
    /// </summary>
    public static Vector2 _combinedCameraOffset = Vector2.Zero;
    public static Vector2 _cutsceneCameraOffset = Vector2.Zero;
    /// <summary>
    /// Target peek offset; _curMouseCameraOffset moves toward it over several updates.
    /// </summary>
    static Vector2 _destMouseCameraOffset = Vector2.Zero;
    public static Vector2 _curMouseCameraOffset = Vector2.Zero;

    public static void ShakeScreen(float magnitude, float duration)
    {
      _curCameraShakeTime = 0;
      // A fresh random seed per shake makes each shake's pattern differ.
      _cameraShakeSimplexNoise = new SeededSimplexNoise(MathUtils.random.Next(99999));
      _cameraShakeTime = duration;
      _shakingCamera = true;
      _cameraShakeMagnitude = magnitude;
    }

    public static void ClearScreenShake()
    {
      _shakingCamera = false;
    }

    public static void UpdateScreenShake(GameTime gameTime)
    {
      if (_shakingCamera)
      {
        // Elapsed time is added in milliseconds, so the duration passed to ShakeScreen is in
        // milliseconds too.
        _curCameraShakeTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
        // Progress from 0 to 1, e.g. 250 of 500 ms gives 0.5, which halves the amplitude below.
        float curCameraShakePercent = (_curCameraShakeTime / _cameraShakeTime);

        // Noise is sampled at new random coordinates every update, so the offset jumps frame to
        // frame instead of drifting smoothly.
        float screenShakeX = _cameraShakeMagnitude * (float)_cameraShakeSimplexNoise.noise(MathUtils.random.NextDouble(), MathUtils.random.NextDouble());
        float screenShakeY = _cameraShakeMagnitude * (float)_cameraShakeSimplexNoise.noise(MathUtils.random.NextDouble(), MathUtils.random.NextDouble());

        _screenShakeOffset.X = screenShakeX * (1f - curCameraShakePercent);
        _screenShakeOffset.Y = screenShakeY * (1f - curCameraShakePercent);

        // The last frame's offset is kept; the else branch clears it on the next call.
        if (_curCameraShakeTime >= _cameraShakeTime)
        {
          _shakingCamera = false;
          return;
        }
      }
      else
      {
        _screenShakeOffset = Vector2.Zero;
      }

    }

    public static void UpdateCamera(GameTime gameTime)
    {
      // Peek margin is one sixth of the screen height on every side, e.g. 120 px at a height of
      // 720, leaving a neutral rectangle inside it.
      int edgeCameraOffsetSize = SpaceGame.SCREEN_HEIGHT / 6;
      Microsoft.Xna.Framework.Rectangle edgeCameraOffsetNeutralRect = new Microsoft.Xna.Framework.Rectangle(edgeCameraOffsetSize, edgeCameraOffsetSize, SpaceGame.SCREEN_WIDTH - (edgeCameraOffsetSize * 2), SpaceGame.SCREEN_HEIGHT - (edgeCameraOffsetSize * 2));

      if (_centeringCamera)
      {
        // A zero or negative transition time completes at once.
        float interpolant = _centeringCameraTime > 0 ? (_curCenteringCameraTime / _centeringCameraTime) : 1f;
        // The step shrinks as progress nears 1, which eases the motion out; e.g. a 16 ms frame at
        // 0.75 progress adds only 4 ms.
        float timeToInc = (float)gameTime.ElapsedGameTime.TotalMilliseconds * (1f - interpolant);

        // A floor of 1 ms keeps the shrinking step from stalling short of the end.
        if (timeToInc < 1)
        {
          timeToInc = 1;
        }

        _curCenteringCameraTime += timeToInc;

        // The counter can overshoot the duration, so progress is clamped before the lerp.
        if (interpolant > 1f)
        {
          interpolant = 1f;
        }

        _cutsceneCameraOffset = Vector2.Lerp(_startingCameraCenter, Vector2.Zero, interpolant);
        if (interpolant >= 1f)
        {
          _centeringCamera = false;
        }
      }

      Vector2 screenCenter = new Vector2(SpaceGame.SCREEN_WIDTH / 2, SpaceGame.SCREEN_HEIGHT / 2);

      float cameraOffsetMaxDist;

      cameraOffsetMaxDist = (float)SpaceGame.SCREEN_HEIGHT;
      if (SpaceGame.SCREEN_WIDTH < SpaceGame.SCREEN_HEIGHT)
      {
        cameraOffsetMaxDist = (float)SpaceGame.SCREEN_WIDTH;
      }
      cameraOffsetMaxDist /= 2;

      // With the setting at 0 the target is zero, so any existing peek eases back to center.
      if (SignsOfLife.IO.Settings.EdgePeek == 0)
      {
        _destMouseCameraOffset = Vector2.Zero;
      }
      else
      {
        if (GameInput._currentMouseState.X > edgeCameraOffsetNeutralRect.X && GameInput._currentMouseState.X < edgeCameraOffsetNeutralRect.X + edgeCameraOffsetNeutralRect.Width &&
          GameInput._currentMouseState.Y > edgeCameraOffsetNeutralRect.Y && GameInput._currentMouseState.Y < edgeCameraOffsetNeutralRect.Y + edgeCameraOffsetNeutralRect.Height)
        {
          _destMouseCameraOffset = Vector2.Zero;
        }
        else
        {
          Vector2 newDestMouseOffset = new Vector2(0, 0);

          // The same quarter-screen-width limit applies to both axes.
          float maxCameraOffsetDist = SpaceGame.SCREEN_WIDTH / 4;

          //top
          if (GameInput._currentMouseState.Y < edgeCameraOffsetNeutralRect.Y)
          {
            // Deeper into the margin means more peek: with a 120 px margin and Y = 30, 1 - 30/120
            // = 0.75, so at 1280 px wide the offset is -0.75 * 320 = -240.
            float edgePercent = 1f - ((float)GameInput._currentMouseState.Y / (float)edgeCameraOffsetSize);

            if (edgePercent < 0)
            {
              edgePercent = 0;
            }
            if (edgePercent > 1)
            {
              edgePercent = 1;
            }

            newDestMouseOffset.Y = -(edgePercent * maxCameraOffsetDist);
          }
          //bottom
          else if (GameInput._currentMouseState.Y > edgeCameraOffsetNeutralRect.Y + edgeCameraOffsetNeutralRect.Height)
          {
            // Mirrors the top case; the clamp covers a cursor past the screen edge.
            float edgePercent = (float)(GameInput._currentMouseState.Y - (edgeCameraOffsetNeutralRect.Y + edgeCameraOffsetNeutralRect.Height)) / (float)edgeCameraOffsetSize;

            if (edgePercent < 0)
            {
              edgePercent = 0;
            }
            if (edgePercent > 1)
            {
              edgePercent = 1;
            }

            newDestMouseOffset.Y = edgePercent * maxCameraOffsetDist;
          }

          //left
          if (GameInput._currentMouseState.X < edgeCameraOffsetNeutralRect.X)
          {
            // Horizontal and vertical checks are independent, so a corner sets both axes and peeks
            // diagonally.
            float edgePercent = 1f - ((float)GameInput._currentMouseState.X / (float)edgeCameraOffsetSize);
            if (edgePercent < 0)
            {
              edgePercent = 0;
            }
            if (edgePercent > 1)
            {
              edgePercent = 1;
            }

            newDestMouseOffset.X = -(edgePercent * maxCameraOffsetDist);
          }
          //right
          else if (GameInput._currentMouseState.X > edgeCameraOffsetNeutralRect.X + edgeCameraOffsetNeutralRect.Width)
          {
            float edgePercent = (float)(GameInput._currentMouseState.X - (edgeCameraOffsetNeutralRect.X + edgeCameraOffsetNeutralRect.Width)) / (float)edgeCameraOffsetSize;

            if (edgePercent < 0)
            {
              edgePercent = 0;
            }
            if (edgePercent > 1)
            {
              edgePercent = 1;
            }

            newDestMouseOffset.X = edgePercent * maxCameraOffsetDist;
          }

          _destMouseCameraOffset = newDestMouseOffset;
        }
      }

      if (_destMouseCameraOffset != _curMouseCameraOffset)
      {
        // Unit direction from the current offset toward the target.
        Vector2 dest = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(_curMouseCameraOffset.X, _curMouseCameraOffset.Y, _destMouseCameraOffset.X, _destMouseCameraOffset.Y));
        // Speed is 1.5 times the remaining distance per second, so the camera slows as it nears
        // the target.
        float distAway = GeomUtils.distance(_curMouseCameraOffset.X, _curMouseCameraOffset.Y, _destMouseCameraOffset.X, _destMouseCameraOffset.Y) *  1.5f;


        float amountToMove = (float) (gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * distAway;
        // A floor of 1 px per update keeps the approach from crawling forever.
        if (amountToMove < 1f)
        {
          amountToMove = 1f;
        }

        // Snaps to the target once it is within one step, which avoids overshoot.
        if (GeomUtils.isWithin(_curMouseCameraOffset.X, _curMouseCameraOffset.Y, _destMouseCameraOffset.X, _destMouseCameraOffset.Y, amountToMove))
        {
          _curMouseCameraOffset = _destMouseCameraOffset;
        }
        else
        {
          _curMouseCameraOffset += (dest * amountToMove);
        }

        // Rounding to whole pixels keeps the offset on pixel boundaries while it closes in.
        _curMouseCameraOffset.X = (float)System.Math.Round(_curMouseCameraOffset.X);
        _curMouseCameraOffset.Y = (float)System.Math.Round(_curMouseCameraOffset.Y);
      }

      _cameraOffset = _curMouseCameraOffset;

      _combinedCameraOffset = Vector2.Zero;
      _combinedCameraOffset += _curMouseCameraOffset;
      _combinedCameraOffset += _screenShakeOffset;
      _combinedCameraOffset += _cutsceneCameraOffset;
    }

    public static void CenterCameraWithTransition(float timeToTransition)
    {
      _centeringCamera = true;
      _curCenteringCameraTime = 0;
      _centeringCameraTime = timeToTransition;

      // The transition starts from wherever the cutscene offset is now.
      _startingCameraCenter.X = _cutsceneCameraOffset.X;
      _startingCameraCenter.Y = _cutsceneCameraOffset.Y;
    }

    public static void CenterCamera()
    {
      // An active transition keeps running, but it now lerps from zero to zero.
      _cutsceneCameraOffset = Vector2.Zero;
      _startingCameraCenter = Vector2.Zero;
    }
  }
}
