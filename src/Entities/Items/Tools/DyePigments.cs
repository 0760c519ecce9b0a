/*
 * Builds a stackable tool drawn with the pigments sprite whose Use only enters item-targeting mode
 * with itself; setting a basin's colour is left to whatever handles that target.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities.Items;
using SignsOfLife.Audio;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Tools
{
    /// <summary>
    /// A tool that is used to set the color of a dye basin
    /// </summary>
    internal class DyePigments : Tool
    {
        public DyePigments() : base("pigments")
        {
            Name = "Dye Pigments";
            Description = "A collection of dye pigments that can be used in order to set the color of a Dye Basin.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.DYE_PIGMENTS;
        }

        /// <summary>
        /// The base Use is skipped; targeting is the whole action here.
        /// </summary>
        public override void Use(PlayerEntity playerEntity)
        {
            GameInput.ItemTarget(this);
        }
    }
}
