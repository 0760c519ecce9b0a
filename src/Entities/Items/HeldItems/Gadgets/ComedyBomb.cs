/*
 * A stackable bomb the player holds. It draws its sprite on the "bomb" bone of the hold animation
 * and keeps a lit-fuse particle effect following that bone every frame. A primary attack plays
 * "throw". When "throw" completes, the keyframe handler blends back to "hold". The particle ID
 * reserved once in the constructor lets every Update refresh the same managed persistent effect
 * instead of spawning a new one each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    class ComedyBomb : HeldItem
    {
        static string _compiledInventoryTexturePath = "SpriteSheets/InventorySpriteSheet";

        protected Texture2D _gunTexture;
        protected Demina.TextureDictionary _gunDictionary;


        protected Demina.BoneTransformation _barrelTransformation;
        protected Demina.TextureBounds _barrelTextureBounds;

        /// <summary>
        /// Reserved once per bomb instance and reused by every Update call.
        /// </summary>
        int _pIDFuse; //mainly for optimization, to update

        public ComedyBomb()
            : base(0, 0, ContentHandler.GetTexture(_compiledInventoryTexturePath), ContentHandler.GetItemTextureBounds("bomb"))
        {
            Name = "A Bomb";
            Category = "Gadget";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.COMEDY_BOMB;

            _gunDictionary = ContentHandler.getTextureDictionary("SweetItems/ComedyBomb/comedyBombDict");
            _gunTexture = _gunDictionary.Texture;

            _barrelTextureBounds = _gunDictionary.TextureCollection["bomb"];

            _hidesBackArm = true;

            _pIDFuse = ParticleHandler.GetNextParticleID();
        }

        public override void Update(GameTime gameTime, Maps.Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // The fuse is offset by (-8, 8) from the bomb bone's origin, in the bone's frame as
            // resolved by GetGlobalBonePosition.
            Vector2 fuseOffset = new Vector2(-8, 8);
            Vector2 fuseLoc = GetGlobalBonePosition(_curPlayerEntity, "bomb", fuseOffset);
            // Calling this every frame with the same ID moves the existing fuse effect to the new
            // location. The effect is drawn over lighting.
            ParticleHandler.TriggerManagedPersistent(_pIDFuse, "ParticleEffects/lit_fuse", fuseLoc, ParticleDepth.OVER_LIGHTING, 0f, null, null, null);
        }

        protected override void KeyframeTriggerEvent(object sender, Demina.KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_holdAnimationPlayer.CurrentAnimation == "throw")
                {
                    PlayAnimationTransition("hold", 0.25f, 1f);
                }
            }
        }

        protected override void LoadAnimations()
        {
            AddAnimation("hold", ContentHandler.GetAnimation("SweetItems/ComedyBomb/bomb_hold"));
            AddAnimation("throw", ContentHandler.GetAnimation("SweetItems/ComedyBomb/bomb_throw"));
        }

        protected override void CalculateHeldItemPositions(Demina.AnimationPlayer holdAnimationPlayer)
        {
            //barrel
            int barrelIndex = holdAnimationPlayer.GetBoneTransformIndex("bomb");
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

            // Ignores the press during a blend or an ongoing throw, so the throw is not restarted
            // midway.
            if (!_holdAnimationPlayer.Transitioning)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "throw")
                {
                    PlayAnimationTransition("throw", 0.25f, 1f);
                }
            }
        }
    }
}
