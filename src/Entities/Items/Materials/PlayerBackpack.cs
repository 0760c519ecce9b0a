/*
 * A one-time pickup item that unlocks inventory features for the player. While it lies in the
 * world it can show a timed outline, driven by its public outline fields. Using it sets three
 * player flags and rebuilds the flagged HUD buttons. It then marks itself dead and adds six help
 * menu entries.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Materials
{
    class PlayerBackpack : InventoryItem
    {
        /// <summary>
        /// Milliseconds left to show the outline. Update counts it down, and DrawInWorld draws the
        /// outline only while the value is positive.
        /// </summary>
        public float _outlineTimeMS;
        Rectangle _outlineBounds;
        public float _outlineAlpha;

        public PlayerBackpack()
            : base(0, 0, ContentHandler.GetItemTextureBounds("playerbackpack"))
        {
            Category = "Misc";
            
            Name = "Player Backpack";
            NewInventoryItemType = InventoryItemType.PLAYER_BACKPACK;

            _outlineBounds = ContentHandler.GetItemTextureBounds("playerbackpack_outline");

            this.WorldCursorOverrideType = CursorType.USE;
        }

        public override void Update(GameTime gameTime, SignsOfLife.Maps.Map map)
        {
            base.Update(gameTime, map);

            if (_outlineTimeMS > 0)
            {
                _outlineTimeMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);

            if (_outlineTimeMS > 0)
            {
                spriteBatch.Draw(ga, this.Pos + new Vector2(-2, -2), _outlineBounds, Color.White * _outlineAlpha);
            }
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);

            // Flag unlocks
            playerEntity.SetFlagValue("HAS_BACKPACK_BUTTON", true);
            playerEntity.SetFlagValue("HAS_EQUIP_BUTTON", true);
            playerEntity.SetFlagValue("HAS_HELPMENU_BUTTON", true);
            
            // Runs after the three flags are set, so the button setup happens with the unlocks
            // already in place.
            UI.NewHUD.SetupFlaggedButtons();

            // Flags the backpack as dead once its unlocks have been granted.
            this.IsDead = true;

            // Enable help menu entries
            SpaceGame._hud._helpMenu.AddEntry("INVENTORY");
            SpaceGame._hud._helpMenu.AddEntry("EQUIPPING");
            SpaceGame._hud._helpMenu.AddEntry("EATINGFOOD");
            SpaceGame._hud._helpMenu.AddEntry("HOTBAR");
            SpaceGame._hud._helpMenu.AddEntry("CONTAINERS");
            SpaceGame._hud._helpMenu.AddEntry("TRASH");
        }
    }
}
