/*
 * The player's trash satchel, hidden and not deletable, with a 100 by 100 bag window and the
 * auto-organize string "trash". On each inventory update it compares its content count with the
 * count from the previous update. When the count has grown, it restarts the highlight at full
 * alpha, which then fades.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Containers
{
    /// <summary>
    /// The player's trash pouch. It flashes (_hightlightAlpha) when something is put in it.
    /// </summary>
    class TrashSatchel : AutoOrganizeContainer
    {
        /// <summary>
        /// Alpha lost per second, so a flash fades from 1 to 0 in half a second.
        /// </summary>
        const float HIGHLIGHT_FADE_PER_SECOND = 2f;

        public float _hightlightAlpha;
        /// <summary>
        /// Starts at 0, so a satchel that already holds items flashes on its first update.
        /// </summary>
        int _lastContentCount;

        public TrashSatchel() : base(InventoryItemType.TRASH_SATCHEL, "Trash Satchel", new BagContainer(100, 100), "container_leather_satchel")
        {
            Name = "Trash Satchel";
            Description = "A scruffy bag for things you would rather not carry around in plain sight.";
            HiddenFromPlayer = true;
            CanDelete = false;
            AutoOrganizeString = "trash";
        }

        public override void UpdateInInventory(GameTime gameTime)
        {
            base.UpdateInInventory(gameTime);
            int contentCount = GetContainerUI().Contents.Count;
            // Only growth triggers a flash; removing items just lowers the stored count.
            if (contentCount > _lastContentCount)
            {
                _hightlightAlpha = 1f;
            }
            _lastContentCount = contentCount;
            if (_hightlightAlpha > 0f)
            {
                // Example: at 60 frames per second each update removes about 0.033, and the value
                // is clamped at 0.
                _hightlightAlpha = MathHelper.Max(0f, _hightlightAlpha - (float)gameTime.ElapsedGameTime.TotalSeconds * HIGHLIGHT_FADE_PER_SECOND);
            }
        }
    }
}
