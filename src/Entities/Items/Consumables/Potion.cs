/*
 * A stackable consumable held item that the player can drink or throw, driven by a small animation
 * state machine. The primary attack plays "drink", and HandleAnimations calls the overridable
 * DrinkAction once that animation reaches keyframe 35. The secondary attack winds up "tossHold"
 * and adds elapsed time to _pullTime up to a cap. Releasing it plays "tossRelease", after which
 * Throw launches one potion toward the mouse with power scaled by the pull fraction and adds it to
 * the map. A thrown potion that hits something while still moving sprays particles in Shatter and
 * marks itself dead.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities.Items.Consumables {
    class Potion : HeldItem {
        private static string _compiledTexturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        private static int MAX_LOST_TARGET_TIME = 2000;

        private bool _pulling = false;
        private bool _tossed = false;

        private float _pullTime = 0;

        /// <summary>
        /// Pull time is capped at _maxPullTime milliseconds and mapped linearly onto _maxPower in
        /// Throw: holding for 500 ms gives (500 / 1000) * 10 = 5 units of speed along the aim
        /// direction.
        /// </summary>
        private float _maxPullTime = 1000;
        private float _maxPower = 10;

        /// <summary>
        /// Velocity saved at the end of each world Update; Collided reads these saved values to
        /// judge impact speed instead of the current velocity.
        /// </summary>
        private float _lastVelX = 0;
        private float _lastVelY = 0;

        /// <summary>
        /// Set once the potion has burst, so Collided never shatters the same potion twice.
        /// </summary>
        private bool _shattered = false;

        private int _curLostTargetTime = 0;

        private int _lastSpitSeed = 0;

        /// <summary>
        /// Particle colour and scale endpoints used by Shatter; subclasses can change the colours
        /// through SpitStartColor and SpitEndColor.
        /// </summary>
        private Color _spitStartColor = new Color(1.0f, 0.8f, 0.2f);
        private Color _spitEndColor = new Color(1.0f, 0.4f, 0.0f);

        private Vector2 _spitStartScale = new Vector2(0.035f, 0.035f);
        private Vector2 _spitEndScale = new Vector2(0.02f, 0.02f);

        /// <summary>
        /// Multiplies every particle's launch speed in Shatter; subclasses set it through
        /// MagnitudeScale.
        /// </summary>
        private double _magnitudeScale = 1.0;




        /// <summary>
        /// The sprite rectangle is looked up by textureName in the inventory sprite sheet map. The
        /// four arm animations are registered under the names that HandleAnimations,
        /// PrimaryAttackUpdate and SecondaryAttackUpdate switch between.
        /// </summary>
        public Potion(string textureName) : base(0, 0, ContentHandler.GetTexture(_compiledTexturePath), ContentHandler.GetCompiledRectangle(_textureMapPath, textureName)) {

            _holdAnimationPlayer = new AnimationPlayer();

            this.AddAnimation("drink", ContentHandler.GetAnimation("Animations/Held Objects/_armDrink"));
            this.AddAnimation("hold", ContentHandler.GetAnimation("Animations/Held Objects/_armGenericHold"));
            this.AddAnimation("tossHold", ContentHandler.GetAnimation("Animations/Held Objects/_armTossHold"));
            this.AddAnimation("tossRelease", ContentHandler.GetAnimation("Animations/Held Objects/_armTossRelease"));

            this.Category = "consumables";
            this.Name = "potion";

            this.Stackable = true;

            this.ProjectileSpawnOffset = new Vector2(20, -20);

            // This second assignment overrides the earlier one, so Category ends up as
            // "Consumable".
            this.Category = "Consumable";

            this.DisplayHUDAmmo = true;
            this.AmmoBoxWidth = this.Width + 35;
        }


        /// <summary>
        /// Returns the arm to the hold pose and clears all toss state, so the next throw starts
        /// from zero pull time.
        /// </summary>
        public override void Reset() {
            StartHoldAnimation();
            this._pulling = false;
            this._tossed = false;

            this._pullTime = 0;
        }







        /// <summary>
        /// This per-player update advances _curFireTime by the frame's elapsed milliseconds.
        /// </summary>
        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity) {
            base.Update(gameTime, map, playerEntity);

            this._curFireTime += gameTime.ElapsedGameTime.Milliseconds;
        }
        public override void Update(GameTime gameTime, Map map) {
            base.Update(gameTime, map);

            this._lastVelX = this.VelX;
            this._lastVelY = this.VelY;
        }

        /// <summary>
        /// Draws the potion at the front-hand bone of the hold animation, rotated 1.5 radians back
        /// from the bone's rotation about a pivot at (13, 8) in the sprite.
        /// </summary>
        protected override void DrawHeldItem(SpriteBatch spriteBatch) {
            int flashBoneIndex = _holdAnimationPlayer.GetBoneTransformIndex(CurPlayerEntity._frontHandBoneName);
            BoneTransformation flashBone = _holdAnimationPlayer.BoneTransformations[flashBoneIndex];

            spriteBatch.Draw(this.Texture, new Vector2(flashBone.Position.X, flashBone.Position.Y), new Rectangle?(this._spriteBounds), Color.White, flashBone.Rotation - 1.5f, new Vector2(13, 8), new Vector2(1, 1), SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Clears the toss flags on equip, so a freshly equipped potion is not removed by the
        /// _tossed check in HandleAnimations.
        /// </summary>
        public override void Equipped(PlayerEntity playerEntity) {
            base.Equipped(playerEntity);
            this._tossed = false;
            this._pulling = false;
        }

        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity) {
            base.HandleAnimations(gameTime, playerEntity);

            // The drink effect fires only once the drink animation has fully blended in and
            // reached keyframe 35. The arm then goes back to hold.
            if (_holdAnimationPlayer.CurrentAnimation == "drink" && !_holdAnimationPlayer.Transitioning && _holdAnimationPlayer.CurrentKeyframe >= 35) {

                DrinkAction();
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);

            }

            // When tossRelease has finished blending in, the arm returns to hold. Only the global
            // local player actually throws, and _tossed marks the held potion for removal.
            if (_holdAnimationPlayer.CurrentAnimation == "tossRelease" && !_holdAnimationPlayer.Transitioning) {

                _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                if (playerEntity == SpaceGame._playerEntity) {
                    this._tossed = true;

                    Throw();
                }
            }

            // Removes the equipped potion and unequips it once the arm is back in hold after a
            // toss. Throw clears _tossed when more than one potion remains, so a stack of 3 stays
            // equipped with 2 left, and only the last potion reaches this branch.
            if (_tossed && this._holdAnimationPlayer.CurrentAnimation == "hold") {

                playerEntity.GetInventory().RemoveItem(this, true, -1, false);

                playerEntity.EquipHeldItem(null, true);
            }

        }

        /// <summary>
        /// A drink can start only from an idle hold pose that is not mid-transition, so repeated
        /// presses during another animation are ignored.
        /// </summary>
        public override void PrimaryAttackUpdate(Microsoft.Xna.Framework.GameTime gameTime, PlayerEntity playerEntity) {
            if (this._holdAnimationPlayer.CurrentAnimation == "hold" && !this._holdAnimationPlayer.Transitioning) {
                this._holdAnimationPlayer.TransitionToAnimation("drink", 0.1f);
            }

        }

        /// <summary>
        /// On the first frame from idle, this starts the wind-up with a 1.0 blend and sets
        /// _pulling. On each following frame while the button is held, elapsed milliseconds
        /// accumulate in _pullTime, clamped at _maxPullTime.
        /// </summary>
        public override void SecondaryAttackUpdate(Microsoft.Xna.Framework.GameTime gameTime, PlayerEntity playerEntity) {
            if (this._holdAnimationPlayer.CurrentAnimation == "hold" && !this._holdAnimationPlayer.Transitioning) {
                this._holdAnimationPlayer.TransitionToAnimation("tossHold", 1.0f);
                _pulling = true;
            }


            if (_pulling) {
                _pullTime += gameTime.ElapsedGameTime.Milliseconds;

                if (_pullTime > _maxPullTime) {
                    _pullTime = _maxPullTime;
                }
            }
        }

        /// <summary>
        /// Releasing the secondary button plays tossRelease only if a wind-up was started. The
        /// throw itself happens later, in HandleAnimations.
        /// </summary>
        public override void SecondaryAttackStop(PlayerEntity playerEntity) {
            if (this._pulling) {
                this._pulling = false;


                _holdAnimationPlayer.TransitionToAnimation("tossRelease", 0.2f);

            }
        }

        /// <summary>
        /// Computes the launch point and direction from the current player's front upper-arm bone
        /// and the mouse. It then picks which item instance flies, sets its velocity and position,
        /// and adds it to the map.
        /// </summary>
        private void Throw() {
            Map map = SpaceGame._playerEntity.Map;

            int frontUpperArmIndex = CurPlayerEntity._animationPlayer.GetBoneTransformIndex(CurPlayerEntity._frontUpperArmBoneName);
            Vector2 frontUpperArmPosition = CurPlayerEntity._animationPlayer.BoneTransformations[frontUpperArmIndex].Position;

            float globalX = 0;
            // World Y of the shoulder: player Y plus animation offset plus the upper-arm bone's Y.
            float globalY = CurPlayerEntity.Y + CurPlayerEntity._animationOffsetY + frontUpperArmPosition.Y;

            //Find aim angle relative to player center
            Vector2 mousePos = new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);

            float angle = 0;

            // Direction -1 means facing left, and a turned player faces the opposite way to
            // Direction.
            bool facingLeft = CurPlayerEntity.Direction == -1;
            if (CurPlayerEntity._turned) {
                facingLeft = !facingLeft;
            }

            if (!facingLeft) {

                // When facing right the bone's X is subtracted rather than added, and the argument
                // order to getAimAngleRad is swapped relative to the left-facing branch.
                // Subtracting _screenGameFieldPosition converts world coordinates to screen space
                // so they compare with the mouse position.
                globalX = CurPlayerEntity.X + CurPlayerEntity._animationOffsetX - frontUpperArmPosition.X;

                angle = GeomUtils.getAimAngleRad(mousePos.X, mousePos.Y, globalX - map._screenGameFieldPosition.X, globalY - map._screenGameFieldPosition.Y) - (float)GeomUtils.DegreeToRadian(90);
            }
            else {
                globalX = CurPlayerEntity.X + CurPlayerEntity._animationOffsetX + frontUpperArmPosition.X;
                globalY = CurPlayerEntity.Y + CurPlayerEntity._animationOffsetY + frontUpperArmPosition.Y;
                angle = GeomUtils.getAimAngleRad(globalX - map._screenGameFieldPosition.X, globalY - map._screenGameFieldPosition.Y, mousePos.X, mousePos.Y) - (float)GeomUtils.DegreeToRadian(90);
            }

            // Mirrors X when facing right, then rotates by the aim angle. Transforming
            // ProjectileSpawnOffset (20, -20) by this matrix gives the spawn point relative to the
            // shoulder.
            Matrix particleMatrix = Matrix.CreateScale(1 * (!facingLeft ? -1 : 1), 1, 1) * Matrix.CreateRotationZ(angle);
            Matrix translationMatrix = Matrix.CreateTranslation(globalX, globalY, 0);

            Vector2 spawnPos = Vector2.Transform(this.ProjectileSpawnOffset, particleMatrix);

            // The half-turn correction is applied after the spawn offset has been transformed, so
            // it only affects the launch direction below.
            if (facingLeft) {
                angle -= (float)Math.PI;
            }

            spawnPos.X += globalX;
            spawnPos.Y += globalY;


            InventoryItem projectile = this;

            // With more than one potion, the stack loses one and a fresh item of the same type
            // becomes the projectile. _tossed is cleared so HandleAnimations keeps the remaining
            // stack equipped. A single potion is thrown as itself and taken out of the inventory
            // here.
            if (this.Amount > 1) {
                this._tossed = false;

                this.Amount -= 1;

                projectile = InventoryItemHandler.GetNewItemByItemType(this.NewInventoryItemType);
            }
            else {
                CurPlayerEntity.GetInventory().RemoveItem(projectile, true, -1, false);
            }




            Vector2 aimVector = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(angle) - 90);

            float totalPower = 1.0f;


            // If the arm is still in tossHold at this point, the throw uses full power whatever
            // pull time was recorded.
            if (_holdAnimationPlayer.CurrentAnimation == "tossHold") {
                this._pullTime = _maxPullTime;
            }

            // A 250 ms pull gives (250 / 1000) * 10 = 2.5. A zero pull adds no aimed speed, and
            // the potion then only inherits the player's velocity below.
            totalPower = (this._pullTime / this._maxPullTime) * this._maxPower;

            this._pullTime = 0;

            projectile.Velocity += aimVector * totalPower;
            projectile.X = spawnPos.X;
            projectile.Y = spawnPos.Y;

            // Adds the local player's velocity so a throw made while moving carries that motion.
            projectile.VelX += SpaceGame._playerEntity.VelX;
            projectile.VelY += SpaceGame._playerEntity.VelY;

            //Add to map
            if (CurPlayerEntity == SpaceGame._playerEntity) {

                // Only the local player's throws put the potion into the world map.
                CurPlayerEntity.Map.ManagedAddItem(projectile);

            }
        }

        /// <summary>
        /// Hook called when a drink completes; it does nothing here, and subclasses supply the
        /// actual effect.
        /// </summary>
        protected virtual void DrinkAction() {

        }

        /// <summary>
        /// Emits 50 particles from the potion's global centre. Each flies in a random direction at
        /// a speed between 2 and 7 times _magnitudeScale, lives for 5000, and is added to the map's
        /// below-lighting particle list.
        /// </summary>
        public virtual void Shatter(Map map) {
            Random r = new Random();

            int numParticles = 50;


            for (int i = 0; i < numParticles; i++) {
                Vector2 newDir = GeomUtils.angleDegToVector(r.NextDouble() * 360);
                double newMagnitude = ((r.NextDouble() * 5) + 2) * _magnitudeScale;

                Vector2 newSpeed = newDir * (float)newMagnitude;



                Particles.ManualParticle p = new Particles.ManualParticle(
                    this.CurGlobalCenter,
                    newSpeed,
                    "smoke_test",
                    5000);

                p.DoLerpScale = true;
                // The start scale is random, between zero and twice _spitStartScale (up to 0.07),
                // and shrinks toward _spitEndScale while the colour fades from start to end and
                // alpha goes from 1 to 0.
                p.StartScale = _spitStartScale * (float)r.NextDouble() * 2;
                p.EndScale = _spitEndScale;


                p.DoLerpColor = true;
                p.StartColor = _spitStartColor;
                p.EndColor = _spitEndColor;
                p.ColorLerpMultiplier = 5.0f;

                p.DoLerpAlpha = true;
                p.StartAlpha = 1;
                p.EndAlpha = 0;


                GetMap().BelowLightingManualParticles.Add(p);
            }
        }

        /// <summary>
        /// Lets subclasses read or preset the shattered flag that Collided checks.
        /// </summary>
        protected bool Shattered {
            get { return _shattered; }
            set { _shattered = value; }
        }

        /// <summary>
        /// Shatters on the first collision whose saved speed, taken as |vx| + |vy|, exceeds 0.1.
        /// For example, (0.05, 0.03) sums to 0.08 and the potion survives, while (0.3, 0) bursts it
        /// and sets IsDead.
        /// </summary>
        public override void Collided(BoxSide side, Map map) {
            base.Collided(side, map);

            float minSpeedImpact = 0.1f;

            if (!this._shattered && (Math.Abs(this._lastVelX) + Math.Abs(this._lastVelY)) > minSpeedImpact) {
                this.Shatter(map);
                this._shattered = true;
                this.IsDead = true;
            }

        }

        protected Color SpitStartColor {
            get { return this._spitStartColor; }
            set { this._spitStartColor = value; }
        }

        protected Color SpitEndColor {
            get { return this._spitEndColor; }
            set { this._spitEndColor = value; }
        }


        protected double MagnitudeScale {
            get { return this._magnitudeScale; }
            set { this._magnitudeScale = value; }
        }
    }
}
