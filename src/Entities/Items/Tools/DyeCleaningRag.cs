/*
 * Builds a stackable tool drawn with the oil_cloth sprite whose Use only enters item-targeting
 * mode with itself; the class holds no dye-removal logic, so whatever handles the target decides
 * the outcome.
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
    /// A tool that is used to remove dye from an object, but consumes itself
    /// </summary>
    internal class DyeCleaningRag : Tool
    {
        public DyeCleaningRag() : base("oil_cloth")
        {
            Name = "Dye Cleaning Rag";
            Description = "A rag that you can use in order to clean dye off of an item that has been dyed with a dye basin.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.DYE_CLEANING_RAG;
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
