/*
 * Moves one coloured pixel of a spell-bind effect in two phases and draws it relative to a parent
 * position. Each Update first steps the pixel in a straight line toward an initial destination,
 * and on arrival it jumps to that point plus MidOffset. A pixel made with the first constructor
 * then travels toward a final destination at the channel rate and dies within 16 units of it. A
 * pixel made with the second constructor waits until SetTarget gives it a player and a parent
 * position, sits out its delay, then homes in on that player. IsDead tells the owner the pixel is
 * finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Utils;

namespace SignsOfLife.UI.Gumps
{
    /// <summary>
    /// A pixel used for the extra visual FX on the spell bind
    /// </summary>
    internal class SpellBindPixel
    {
        //*************************************
        //  Fields
        //*************************************
        public Color PixelColor;
        /// <summary>
        /// Relative to the parent: Draw adds the parent coordinates it is given, and homing adds
        /// _parentPosition.
        /// </summary>
        public Vector2 LocalPosition;
        public Vector2 MidOffset = Vector2.Zero;
        public bool IsDead;
        public float Speed = 40;
        /// <summary>
        /// Caps Speed when Accelerates makes it grow.
        /// </summary>
        public float MaxSpeed = 40;

        private Vector2 _initialLocalDestination;
        /// <summary>
        /// Both direction vectors are computed once in the constructor and never re-aimed.
        /// </summary>
        private Vector2 _initialDirectionVector;

        private Vector2 _finalLocalDestination;
        private Vector2 _finalDirectionVector;

        /// <summary>
        /// Switches Update from the first phase to the second and is never cleared.
        /// </summary>
        private bool _reachedInitialDestination;
        private bool _isTargetted;
        /// <summary>
        /// Milliseconds to wait after targeting before homing starts.
        /// </summary>
        public float _delayTime;
        public bool EmitsLight;
        public bool WaitingForTarget;
        public PlayerEntity TargetPlayer;
        private Vector2 _parentPosition;
        public bool TriggerFX;
        public bool Accelerates;
        public bool EndsImmediately;


        public SpellBindPixel(Color pixelColor, Vector2 localPosition, Vector2 initialLocalDestination, Vector2 finalLocalDestination, Vector2 midOffset, int speed = 40)
        {
            PixelColor = pixelColor;
            LocalPosition = localPosition;
            MidOffset = midOffset;
            _initialLocalDestination = initialLocalDestination;
            _finalLocalDestination = finalLocalDestination;
            Speed = speed;

            // The second leg is aimed from the initial destination, not from that point plus
            // MidOffset, where the pixel actually lands.
            _initialDirectionVector = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(localPosition.X, localPosition.Y, initialLocalDestination.X, initialLocalDestination.Y));

            _finalDirectionVector = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(initialLocalDestination.X, initialLocalDestination.Y, finalLocalDestination.X, finalLocalDestination.Y));
        }

        public SpellBindPixel(Color pixelColor, Vector2 startPosition, Vector2 endPosition, int speed, int delayTime)
        {
            PixelColor = pixelColor;
            LocalPosition = startPosition;
            _initialLocalDestination = endPosition;
            Speed = speed;
            _delayTime = delayTime;

            _initialDirectionVector = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(startPosition.X, startPosition.Y, endPosition.X, endPosition.Y));

            // Only this constructor sets _isTargetted. The final destination and final direction
            // keep their default zero values.
            _isTargetted = true;
        }


        //*************************************
        //  Methods
        //*************************************
        /// <summary>
        /// Update the pixel
        /// </summary>
        /// <param name="changeAmount">Game time in milliseconds</param>
        public void Update(GameTime gameTime, float changeAmount, float changeAmountChannel)
        {

            if (!_reachedInitialDestination)
            {
                // changeAmount is used as the arrival tolerance, the same distance the else branch
                // moves per call.
                if (GeomUtils.isWithin(LocalPosition, _initialLocalDestination, changeAmount))
                {
                    LocalPosition = _initialLocalDestination + MidOffset;
                    _reachedInitialDestination = true;

                    // EndsImmediately kills the pixel at its first arrival, whether or not it is
                    // targeted.
                    if (EndsImmediately)
                        IsDead = true;

                    if (_isTargetted) //Cast
                    {
                        WaitingForTarget = true;
                    }
                }
                else
                {
                    LocalPosition += _initialDirectionVector * changeAmount;
                }
            }
            else
            {
                if (_isTargetted)
                {
                    if (WaitingForTarget == false)
                    {
                        if (_delayTime > 0)
                        {
                            // Each return skips movement. Example: a 50 ms delay with 16 ms frames
                            // goes 34, 18, 2, -14, and the fifth update after targeting moves the
                            // pixel.
                            _delayTime -= gameTime.ElapsedGameTime.Milliseconds;
                            return;
                        }

                        // A target that is still null ends the pixel instead of homing.
                        if (TargetPlayer == null)
                        {
                            IsDead = true;
                            return;
                        }

                        if (Accelerates)
                        {
                            // Example: Speed 20 with changeAmount 1.5 becomes 35, then is capped
                            // at MaxSpeed.
                            Speed += changeAmount * 10;
                            if (Speed > MaxSpeed) Speed = MaxSpeed;
                        }

                        // The pixel is re-aimed every update from its global position to the
                        // player's current center, so it follows a moving player, stepping ten
                        // times changeAmount.
                        Vector2 dirVec = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(_parentPosition.X + LocalPosition.X, _parentPosition.Y + LocalPosition.Y, TargetPlayer.CurGlobalCenter.X, TargetPlayer.CurGlobalCenter.Y));
                        LocalPosition += dirVec * changeAmount * 10;

                        // The hit test uses global coordinates, so it relies on the parent
                        // position given to SetTarget.
                        if (GeomUtils.isWithin(_parentPosition + LocalPosition, TargetPlayer.CurGlobalCenter, 16))
                        {
                            IsDead = true; //Hit!
                        }
                    }
                }
                else //Channel
                {
                    // Channel pixels keep a fixed direction and use the separate channel step.
                    LocalPosition += _finalDirectionVector * changeAmountChannel;

                    if (GeomUtils.isWithin(LocalPosition, _finalLocalDestination, 16))
                    {
                        IsDead = true;
                    }
                }
            }

        }

        /// <summary>
        /// Draw the pixel relative to the parent location.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, float parentX, float parentY)
        {
            // Multiplying the color by 0.75 scales every channel, including alpha, so the pixel is
            // drawn partly transparent.
            spriteBatch.Draw(Graphics._whiteSquare, new Vector2(parentX + LocalPosition.X, parentY + LocalPosition.Y), _whiteSquareBounds, PixelColor * 0.75f);
        }

        public void SetTarget(PlayerEntity targetPlayer, Vector2 parentPosition)
        {
            // Clears the wait flag that was set on arrival. After that, the delay and homing run
            // on later updates.
            WaitingForTarget = false;
            TargetPlayer = targetPlayer;
            _parentPosition = parentPosition;
        }

        //*************************************
        //  Static Fields
        //*************************************
        private static Rectangle _whiteSquareBounds = new Rectangle(1, 1, 1, 1); //Bounds on the spritesheet for a white pixel.

    }
}
