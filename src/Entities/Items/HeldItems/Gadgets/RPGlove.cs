/*
 * A melee held item that draws an extendable glove as five chain segments plus the glove. Each
 * piece is placed by a bone of the hold animation player, and all of them come from one compiled
 * texture atlas. The constructor loads the hold and punch animations, the atlas and the per-sprite
 * bounds, then rebases the configured collision points onto the glove sprite's origin. A punch
 * starts only for the local player: the punch animation is blended in, scaled by attack speed and
 * broadcast. Hits go through the base melee handling first and then push shovable targets away
 * from the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using System.Collections.Generic;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.Weapons.Melee;
using Demina;
namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    class RPGlove : MeleeWeapon
    {
        //------------------------------------------------------------
        //---------------------------Various bone names---------------
        static string _compiledTextureDictPath = "SweetItems/RPGlove/rpGloveDict";
        /// <summary>
        /// Used both as the base constructor's item name and as the key for the melee config lookup
        /// in the constructor.
        /// </summary>
        static string _itemName = "Extendable Glove";
        static string _itemTextureName = "rpglove";
        /// <summary>
        /// Passed to the base class as the bone used for collision; it is the same bone the glove
        /// sprite is drawn on.
        /// </summary>
        static string _collisionBoneName = "rpglove";

        /// <summary>
        /// Bone names are resolved to transform indices on every draw, so they must match bones
        /// present in the "hold" animation player.
        /// </summary>
        static string _gloveBoneName = "rpglove";
        static string _chainBoneName = "rpglove_chain";
        static string _chainBoneName2 = "rpglove_chain2";
        static string _chainBoneName3 = "rpglove_chain3";
        static string _chainBoneName4 = "rpglove_chain4";
        static string _chainBoneName5 = "rpglove_chain5";

        /// <summary>
        /// Sprite names inside the compiled texture dictionary, used to fetch source rectangles and
        /// origins.
        /// </summary>
        static string _gloveTextureName = "rpglove";
        static string _chainTextureName = "rpglove_chain";
        static string _handTextureName = "rpglove_hand";

        //------------------------------------------------------------
        //----------------------------TexBounds-----------------------
        TextureBounds _gloveTextureBounds;
        /// <summary>
        /// Location is the source rectangle within the atlas and Origin is the draw pivot, as used
        /// by the Draw calls below.
        /// </summary>
        TextureBounds _chainTextureBounds;
        TextureBounds _handTextureBounds;


        /// <summary>
        /// Taken from the loaded dictionary, so every sprite this item draws shares one texture.
        /// </summary>
        protected Texture2D _compiledTexture;
        protected TextureDictionary _animationDict;

        //------------------------------------------------------------

        public RPGlove()
            : base(_itemName, _itemTextureName, _collisionBoneName)
        {
            Name = "Extendable Glove";
            Category = "Melee";
            // The "primaryAttack" key is the animation name that PrimaryAttackUpdate transitions
            // to.
            AddAnimation("hold", ContentHandler.GetAnimation("SweetItems/RPGlove/rpglove_default"));
            AddAnimation("primaryAttack", ContentHandler.GetAnimation("SweetItems/RPGlove/rpglove_punch"));

            // Must be loaded before reading its Texture on the next line.
            _animationDict = ContentHandler.getTextureDictionary(_compiledTextureDictPath);
            _compiledTexture = _animationDict.Texture;

            // Each lookup uses the same dictionary path, so the bounds index into the atlas held
            // in _compiledTexture.
            _gloveTextureBounds = ContentHandler.getTextureBounds(_gloveTextureName, _compiledTextureDictPath);
            _chainTextureBounds = ContentHandler.getTextureBounds(_chainTextureName, _compiledTextureDictPath);
            _handTextureBounds = ContentHandler.getTextureBounds(_handTextureName, _compiledTextureDictPath);

            XML.MeleeWeaponData weaponData = XML.Config.GetMeleeWeaponConfigData(_itemName);
            Vector2 gloveOrigin = _gloveTextureBounds.Origin;
            _inFrontOfHand = true;

            // Re-expresses each configured collision point relative to the glove sprite's origin,
            // the same pivot used when drawing it. For example, a point (20, 10) with origin (8,
            // 5) becomes (12, 5).
            List<Vector2> originalPoints = weaponData.CollisionPoints;
            List<Vector2> newPoints = new List<Vector2>();
            foreach (Vector2 point in originalPoints)
                newPoints.Add(new Vector2(point.X - gloveOrigin.X, point.Y - gloveOrigin.Y));
            // Replaces the collision point list with the shifted copy; the config's list is left
            // unmodified.
            CollisionPoints = newPoints;

            NewInventoryItemType = InventoryItemType.RPGlove;
        }

        /// <summary>
        /// No equip behaviour at this level, and the base implementation is not called.
        /// </summary>
        public override void Equipped(PlayerEntity playerEntity)
        {

        }
        /// <summary>
        /// Reads the current transform of each chain bone and the glove bone from the hold
        /// animation player, then draws one sprite per bone at that bone's position and rotation.
        /// </summary>
        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            int chainIndex = _holdAnimationPlayer.GetBoneTransformIndex(_chainBoneName);
            var chainTransform = _holdAnimationPlayer.BoneTransformations[chainIndex];

            chainIndex = _holdAnimationPlayer.GetBoneTransformIndex(_chainBoneName2);
            var chainTransform2 = _holdAnimationPlayer.BoneTransformations[chainIndex];

            chainIndex = _holdAnimationPlayer.GetBoneTransformIndex(_chainBoneName3);
            var chainTransform3 = _holdAnimationPlayer.BoneTransformations[chainIndex];

            chainIndex = _holdAnimationPlayer.GetBoneTransformIndex(_chainBoneName4);
            var chainTransform4 = _holdAnimationPlayer.BoneTransformations[chainIndex];

            chainIndex = _holdAnimationPlayer.GetBoneTransformIndex(_chainBoneName5);
            var chainTransform5 = _holdAnimationPlayer.BoneTransformations[chainIndex];

            int gloveIndex = _holdAnimationPlayer.GetBoneTransformIndex(_gloveBoneName);
            var gloveTransform = _holdAnimationPlayer.BoneTransformations[gloveIndex];


            // All six draws use scale 1, no flip and layer depth 0. When the batch does not sort
            // by depth, submission order decides overlap, and the glove is submitted last.
            spriteBatch.Draw(_compiledTexture, new Vector2(chainTransform.Position.X, chainTransform.Position.Y),
           _chainTextureBounds.Location, Color.White, chainTransform.Rotation, _chainTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0);

            spriteBatch.Draw(_compiledTexture, new Vector2(chainTransform2.Position.X, chainTransform2.Position.Y),
            _chainTextureBounds.Location, Color.White, chainTransform2.Rotation, _chainTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0);

            spriteBatch.Draw(_compiledTexture, new Vector2(chainTransform3.Position.X, chainTransform3.Position.Y),
            _chainTextureBounds.Location, Color.White, chainTransform3.Rotation, _chainTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0);

            spriteBatch.Draw(_compiledTexture, new Vector2(chainTransform4.Position.X, chainTransform4.Position.Y),
            _chainTextureBounds.Location, Color.White, chainTransform4.Rotation, _chainTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0);

            spriteBatch.Draw(_compiledTexture, new Vector2(chainTransform5.Position.X, chainTransform5.Position.Y),
            _chainTextureBounds.Location, Color.White, chainTransform5.Rotation, _chainTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0);

            spriteBatch.Draw(_compiledTexture, new Vector2(gloveTransform.Position.X, gloveTransform.Position.Y),
            _gloveTextureBounds.Location, Color.White, gloveTransform.Rotation, _gloveTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0);
        }

        protected override void HitEntity(LivingEntity livingEntity)
        {
            // Base melee hit handling runs before the shove.
            base.HitEntity(livingEntity);
            // Builds a direction from the player's center toward the target's center via the aim
            // angle.
            Vector2 aimVector = GeomUtils.angleRadToVector(
                    GeomUtils.getAimAngleRad(_curPlayerEntity.CurGlobalCenter.X, _curPlayerEntity.CurGlobalCenter.Y,
                    livingEntity.CurGlobalCenter.X, livingEntity.CurGlobalCenter.Y));
            // Only entities flagged as shovable are pushed. Their velocity is overwritten, not
            // added to, with the direction times 10.
            if (livingEntity._canShoveAround)
                livingEntity.Velocity = aimVector * 10f;
        }
        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            // For any player other than the local one, this returns before both the base update
            // and the attack start run.
            if (playerEntity != SpaceGame._playerEntity)
                return;
            base.PrimaryAttackUpdate(gameTime, playerEntity);
            // A new punch starts only when none is running and the hold player is not mid-blend,
            // so holding the button does not restart the swing each frame.
            if (!Attacking && !_holdAnimationPlayer.Transitioning)
            {
                Attacking = true;
                // Clears the previous swing's collision points and disables collisions at the
                // start of the swing.
                LastGlobalCollisionPoints.Clear();
                CollisionsEnabled = false;
                // Blends into the punch animation over a 0.1 duration.
                _holdAnimationPlayer.TransitionToAnimation("primaryAttack", .1f);

                _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
                // Broadcasts the primary attack so other clients can see it.
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, SignsOfLife.Entities.HeldItems.WeaponAction.PRIMARY_ATTACK);
            }
        }
    }
}
