/*
 * A held inventory item that draws its sprite at the player's front hand bone, turning with it,
 * and can be rebuilt from a database row. The constructor loads the shared inventory sprite sheet
 * and allows use while a menu is open. DeSerializeBuildUtilityToolDB reads the "ThirdType" column
 * to choose a concrete subtype.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Data.Sqlite;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.BuildUtilityTools;
using System;

namespace SignsOfLife.Entities.Items.HeldItems
{
    class BuildUtilityTool : HeldItem
    {
        #region public logic

        /// <summary>
        /// Every instance draws from the same sprite sheet, and spriteBounds selects this tool's
        /// cell within it.
        /// </summary>
        public BuildUtilityTool(float locX, float locY, Rectangle spriteBounds) : base (locX, locY, ContentHandler.GetTexture(_compiledTexturePath), spriteBounds)
        {
            AllowUseInMenu = true;
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            //This is the bone we're focusing on
            int frontHandBoneTransform = _holdAnimationPlayer.GetBoneTransformIndex(_curPlayerEntity._frontHandBoneName);

            //Here I set the drawing locations and rotation
            Demina.BoneTransformation tran = _holdAnimationPlayer.BoneTransformations[frontHandBoneTransform];
            // Subtracting 1.5 radians from the bone's rotation sets the sprite's angle relative to
            // the hand. The origin (16,12) inside the source rectangle is the pivot placed on the
            // bone position.
            spriteBatch.Draw(Texture, new Vector2(tran.Position.X, tran.Position.Y), _spriteBounds,
                new Color(Color.White.ToVector3()), tran.Rotation - 1.5f, new Vector2(16, 12), new Vector2(1, 1), SpriteEffects.None, 0);
        }

        public static BuildUtilityTool DeSerializeBuildUtilityToolDB(SqliteDataReader reader)
        {
            BuildUtilityTool buildUtility = null;

            // Convert.ToInt32 throws if the column holds DBNull.
            int buildUtilityType = Convert.ToInt32(reader["ThirdType"]);

            if(buildUtilityType == (int)BuildUtilityToolType.SELECT_UTILITY_TOOL)
            {
                buildUtility = new SelectUtilityTool();
            }

            // Any type value other than SELECT_UTILITY_TOOL returns null, so callers must handle a
            // null result.
            return buildUtility;
        }

        public override void Equipped(PlayerEntity playerEntity)
        {
            base.Equipped(playerEntity);
        }

        #region Properties

        public BuildUtilityToolType BuildUtilityToolType
        {
            get { return _buildUtilityToolType; }
            set { _buildUtilityToolType = value; }
        }

        #endregion

        #endregion


        #region private logic

        #region Static Variables

        #region Const Variables

        #endregion

        #region Variables

        private static string _compiledTexturePath = @"SpriteSheets/InventorySpriteSheet";

        #endregion

        #endregion

        #region Variables

        private BuildUtilityToolType _buildUtilityToolType;

        #endregion

        #endregion

    }
}
