/*
 * Declares an abstract armor base for foot pieces that makes subclasses supply front and back foot
 * and lower-leg texture names, each with a female variant, and passes sprite bounds, equip slot,
 * name and the ignore flag straight to ArmorItem.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Armor
{
    internal abstract class FootArmorBase : ArmorItem
    {
        public abstract string BackFootTextureName { get; protected set; }
        public abstract string FrontFootTextureName { get; protected set; }
        public abstract string FemaleBackFootTextureName { get; protected set; }
        public abstract string FemaleFrontFootTextureName { get; protected set; }

        public abstract string FrontLowerlegTextureName { get; protected set; }
        public abstract string BackLowerlegTextureName { get; protected set; }
        public abstract string FemaleFrontLowerlegTextureName { get; protected set; }
        public abstract string FemaleBackLowerlegTextureName { get; protected set; }

        /// <summary>
        /// Adds no logic of its own; ignore defaults to false and is forwarded unchanged to the
        /// base constructor.
        /// </summary>
        protected FootArmorBase(Rectangle spriteBounds, EquipSlot slot, string name, bool ignore = false)
            : base(spriteBounds, slot, name, ignore)
        {
            
        }
    }
}
