/*
 * A single-use gadget the player holds: a throw animation sprays a burst of green particles from
 * the front hand in the facing direction. Quick use or a primary attack starts the "throw"
 * animation. The animation's "emit" keyframe spawns the particles. When "throw" completes, the
 * keyframe handler blends back to "hold" and sets _finishingQuickUse. UpdateQuickSlot then clears
 * QuickUsing once that blend has settled, so the slot can be used again. Every frame the
 * "chicken_feed" bone of the hold animation supplies the position and rotation used to draw the
 * bag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;
using System.Linq;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    class AcidNeutralizer : HeldItem
    {
        static string _compiledInventoryTexturePath = "SpriteSheets/InventorySpriteSheet";

        protected Texture2D _gunTexture;
        protected Demina.TextureDictionary _gunDictionary;


        protected Demina.BoneTransformation _barrelTransformation;
        protected Demina.TextureBounds _barrelTextureBounds;

        //parts of spray
        Color _spitStartColor = new Color(35, 79, 21);
        Color _spitEndColor = new Color(44, 99, 26);
        Vector2 _spitStartScale = new Vector2(0.05f, 0.05f);
        Vector2 _spitEndScale = new Vector2(0.03f, 0.03f);


        /// <summary>
        /// Set when a throw completes and cleared by QuickUse. While it is set, UpdateQuickSlot
        /// waits for the return to "hold" before freeing the quick slot.
        /// </summary>
        bool _finishingQuickUse;

        public AcidNeutralizer()
            : base(0, 0, ContentHandler.GetTexture(_compiledInventoryTexturePath), ContentHandler.GetItemTextureBounds("acid_neutralizer"))
        {
            Name = "Acid Neutralizer Bag";
            Description = "Throw this gunk on blocks that you want to protect from acid damage.";
            Category = "Gadget";
            Stackable = false;
            NewInventoryItemType = InventoryItemType.ACID_NEUTRALIZER;

            _gunDictionary = ContentHandler.getTextureDictionary("SweetItems/ChickenFeed/chickenFeedDict");
            _gunTexture = _gunDictionary.Texture;

            _barrelTextureBounds = _gunDictionary.TextureCollection["acid_neutralizer"];

            CanGoInQuickSlot = true;
            // Lets a quick-slot use replace the item's normal primary action in that slot.
            QuickSlotOverrides = true; //overrides full power in slot (for right click instead)

            _hidesBackArm = true;
        }

        protected override void KeyframeTriggerEvent(object sender, Demina.KeyframeTriggerEventArgs e)
        {
            // Both triggers come from keyframes in the loaded animations, so their names must
            // match the animation data exactly.
            if (e.TriggerString == "animationComplete")
            {
                if (_holdAnimationPlayer.CurrentAnimation == "throw")
                {
                    PlayAnimationTransition("hold", 0.25f, 1f);
                    // Setting the flag only starts the wait. QuickUsing stays true until the
                    // transition to "hold" has finished.
                    _finishingQuickUse = true;
                }
            }
            else if (e.TriggerString == "emit")
            {
                EmitFeed(_curPlayerEntity);
            }
        }

        public override void UpdateQuickSlot(GameTime gameTime, Maps.Map map, PlayerEntity playerEntity)
        {
            base.UpdateQuickSlot(gameTime, map, playerEntity);


            if (_finishingQuickUse)
            {
                // Requires both conditions, so the slot is not freed mid-blend or while "throw" is
                // still current.
                if (!_holdAnimationPlayer.Transitioning && _holdAnimationPlayer.CurrentAnimation == "hold")
                {
                    QuickUsing = false; //can use again
                }
            }
        }

        protected override void LoadAnimations()
        {
            AddAnimation("hold", ContentHandler.GetAnimation("SweetItems/ChickenFeed/chickenfeed_default"));
            AddAnimation("throw", ContentHandler.GetAnimation("SweetItems/ChickenFeed/chickenfeed_throw"));
        }

        protected override void CalculateHeldItemPositions(Demina.AnimationPlayer holdAnimationPlayer)
        {
            //barrel
            int barrelIndex = holdAnimationPlayer.GetBoneTransformIndex("chicken_feed");
            // Cached here for DrawHeldItem, which draws the bag at this bone's position and
            // rotation.
            _barrelTransformation = holdAnimationPlayer.BoneTransformations[barrelIndex];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(_gunTexture, new Vector2(_barrelTransformation.Position.X, _barrelTransformation.Position.Y),
                new Rectangle?(_barrelTextureBounds.Location), Color.White, _barrelTransformation.Rotation, _barrelTextureBounds.Origin,
                new Vector2(1, 1), SpriteEffects.None, 0f);
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStart(playerEntity);

            // Ignores the press during a blend and while already throwing, so repeated clicks
            // cannot restart the throw halfway.
            if (!_holdAnimationPlayer.Transitioning)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "throw")
                {
                    PlayAnimationTransition("throw", 0.25f, 1f);
                }
            }
        }

        void EmitFeed(PlayerEntity playerEntity)
        {
            // Mirrors X when the player faces left, always inverts Y, then rotates by the hold
            // angle. The player's world position is added separately below.
            Matrix flipMatrix = Matrix.CreateScale(1 * (playerEntity.IsFlipped ? -1 : 1), -1, 1) * Matrix.CreateRotationZ(playerEntity.HoldRotation); //translation elsewhere

            int frontHandIndex = _holdAnimationPlayer.GetBoneTransformIndex(playerEntity._frontHandBoneName);
            Demina.BoneTransformation frontHandTransform = _holdAnimationPlayer.BoneTransformations[frontHandIndex]; //it's the hand in local space because the hand's doubly transformed! (unlike normal hold items)

            // The hand position is negated and then rotated and flipped into the player's
            // orientation, giving an offset relative to the shoulder.
            Vector2 emitLocation = Vector2.Transform(new Vector2(-frontHandTransform.Position.X, -frontHandTransform.Position.Y), flipMatrix);

            int animIndex = playerEntity._animationPlayer.GetBoneTransformIndex(playerEntity._frontUpperArmBoneName);
            Vector2 frontUpperArmOffset = playerEntity._animationPlayer.BoneTransformations[animIndex].Position;

            float topLinePosX;
            float topLinePosY;

            topLinePosY = playerEntity.Y + playerEntity._animationOffsetY + frontUpperArmOffset.Y;


            if (!playerEntity.IsFlipped)
            {
                // The upper-arm offset is subtracted when facing right and added when flipped,
                // because the shoulder sits on the opposite side of the body.
                topLinePosX = playerEntity.X + playerEntity._animationOffsetX - frontUpperArmOffset.X;
            }
            else
            {
                topLinePosX = playerEntity.X + playerEntity._animationOffsetX + frontUpperArmOffset.X;
            }

            //add transforms
            emitLocation.X += topLinePosX;
            emitLocation.Y += topLinePosY;

            Random rand = MathUtils.random;
            float chanceMultDot = (float)rand.NextDouble();


            // Converts the hold angle to a particle direction: plus 90° facing right, plus 270°
            // when flipped. With a hold rotation of 0 and no flip, the spray aims at 90°.
            float facingAngleDeg = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);

            if (playerEntity.IsFlipped)
            {
                facingAngleDeg += 270;
            }
            else
            {
                facingAngleDeg += 90;
            }

            int particleSpread = 20;
            for (int i = 0; i < particleSpread; i++)
            {
                Vector2 randomVector;

                //random flip
                bool randomFlip = false;
                if (rand.NextDouble() < 0.5f)
                {
                    randomFlip = true;
                }

                // Each particle deviates up to 5° either way, so the 90° example spreads over
                // roughly 85° to 95°.
                float angleAdd = (float)rand.NextDouble() * 5;
                float finalAngle = facingAngleDeg;
                if (randomFlip)
                {
                    finalAngle += angleAdd;
                }
                else
                {
                    finalAngle -= angleAdd;
                }

                //negative also does the work because it's warped to positve
                if (finalAngle < 0)
                {
                    finalAngle += 360;
                }

                if (finalAngle > 360)
                {
                    finalAngle -= 360;
                }

                randomVector = GeomUtils.angleDegToVector(finalAngle);



                // Speed is random between 5 and 8 units along the chosen direction.
                randomVector *= (float)(5 + rand.NextDouble() * 3);


                AcidNeutralizerParticle p = new AcidNeutralizerParticle(playerEntity, emitLocation, randomVector, "smoke_test", 12000);

                p.DoLerpScale = true;
                // Start scale is 0.05 times a random value halved, so 0 to 0.025. Particles
                // therefore grow toward 0.03 over their life.
                p.StartScale = _spitStartScale * (float)rand.NextDouble() / 2;
                p.EndScale = _spitEndScale;

                p.DoLerpColor = true;
                p.StartColor = _spitStartColor;
                p.EndColor = _spitEndColor;
                p.ColorLerpMultiplier = 5.0f;

                p.DoLerpAlpha = true;
                p.StartAlpha = 1f;
                p.EndAlpha = 0f;

                // Particles are added to the map's below-lighting list, so lighting is drawn over
                // them.
                playerEntity._map.BelowLightingManualParticles.Add(p);
            }
        }

        public override void QuickUse(GameTime gameTime)
        {
            QuickUsing = true;
            _finishingQuickUse = false;

            _holdAnimationPlayer.StartAnimation("throw", false);
        }

        /// <summary>
        /// Nothing extra is prepared when the item is equipped to the quick slot.
        /// </summary>
        public override void QuickEquipped()
        {

        }
    }
}
