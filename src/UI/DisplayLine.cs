/*
 * Tracks one notification line, built from an item type, quantity and label or from a recipe, and
 * fades it in and out. Update counts the display time down, raising Alpha toward 1 while time
 * remains and lowering it once time runs out; at Alpha 0 it sets IsDead. Refresh restarts the
 * countdown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FontStashSharp;
using SignsOfLife.Entities.Items;
using SignsOfLife.Crafting;

namespace SignsOfLife.UI
{
    class DisplayLine
    {
        public Recipe _recipe;

        public InventoryItemType ItemType;
        public int Quantity;

        public bool IsDead;
        public float Alpha;
        public int BlockID = -1;

        public string Label="";

        private int _timeRemainingMS;
        private int _defaultTimeRemainingMS = 3000;

        private int _defaultRecipeTimeRemainingMS = 10000;

        public DisplayLine(InventoryItemType itemType, int quantity, string label)
        {
            ItemType = itemType;
            Quantity = quantity;
            Label = label;
            _timeRemainingMS = _defaultTimeRemainingMS;
        }

        public DisplayLine(Recipe recipe)
        {
            _recipe = recipe;
            _timeRemainingMS = _defaultRecipeTimeRemainingMS;
        }

        /// <summary>
        /// Fade-in runs at 4 alpha per second and fade-out at 1 per second. From 0, a line is fully
        /// shown in 0.25 s and fades away 1 s after its time ends; a 16 ms frame adds 0.064 while
        /// fading in.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            _timeRemainingMS -= gameTime.ElapsedGameTime.Milliseconds;
            if (_timeRemainingMS <= 0)
            {
                Alpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0);
                if (Alpha <= 0)
                {
                    Alpha = 0;
                    IsDead = true;
                }
            }
            else
            {
                if (Alpha < 1.0f)
                {
                    Alpha += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 4f;
                    if (Alpha > 1)
                    {
                        Alpha = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Always restores the 3000 ms item duration, recipe lines included.
        /// </summary>
        public void Refresh()
        {
            _timeRemainingMS = _defaultTimeRemainingMS;
        }
    }
}
