/*
 * Abstract torso armor type that forwards its constructor arguments to ArmorItem and declares
 * fourteen texture-name properties. They cover the neck, ribcage, stomach, and back and front
 * upper arm and forearm, each in a male and a female form. Getters are public and setters
 * protected, so code outside the hierarchy can read a torso piece's textures but not change them.
 */
using SignsOfLife.Entities.Player;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Armor
{
    internal abstract class TorsoArmorBase : ArmorItem
    {
        /// <summary>
        /// Passes the bounds, slot, name and flag to ArmorItem unchanged; TorsoArmor always
        /// supplies EquipSlot.TORSO and true.
        /// </summary>
        protected TorsoArmorBase(Rectangle spriteBounds, EquipSlot slot, string name, bool ignoreThis)
            : base(spriteBounds, slot, name, ignoreThis)
        {
        }

        public abstract string NeckTextureName { get; protected set; }
        public abstract string RibcageTextureName { get; protected set; }
        public abstract string StomachTextureName { get; protected set; }
        public abstract string BackUpperArmTextureName { get; protected set; }
        public abstract string BackForearmTextureName { get; protected set; }
        public abstract string FrontUpperArmTextureName { get; protected set; }
        public abstract string FrontForearmTextureName { get; protected set; }

        public abstract string FemaleNeckTextureName { get; protected set; }
        public abstract string FemaleRibcageTextureName { get; protected set; }
        public abstract string FemaleStomachTextureName { get; protected set; }
        public abstract string FemaleBackUpperArmTextureName { get; protected set; }
        public abstract string FemaleBackForearmTextureName { get; protected set; }
        public abstract string FemaleFrontUpperArmTextureName { get; protected set; }
        public abstract string FemaleFrontForearmTextureName { get; protected set; }
    }
}
