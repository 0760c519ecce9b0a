using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Entities.Player;
using SignsOfLife.Entities.NPCs.Aliens;

namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// Abstract class for leg equipment items. This also allows for subclasses to overwrite how
    /// leg items are drawn.
    /// </summary>
    abstract class LegArmorBase : ArmorItem
    {
        /// <summary>
        /// Animation names for the given armor.
        /// </summary>
        public abstract string PelvisTextureName { get; protected set; }
        /// <summary>
        /// A null value means no armor bone is drawn for that part.
        /// </summary>
        public abstract string FrontUpperlegTextureName { get; protected set; }
        public abstract string BackUpperlegTextureName { get; protected set; }
        /// <summary>
        /// The lower-leg names are here so that boots and legs can share this base, even though
        /// LegArmor itself always returns null for them.
        /// </summary>
        public abstract string FrontLowerlegTextureName { get; protected set; }
        public abstract string BackLowerlegTextureName { get; protected set; }

        // Female variants.
        public abstract string FemalePelvisTextureName { get; protected set; }
        /// <summary>
        /// These are the female variants, chosen whenever the wearer is not MALE.
        /// </summary>
        public abstract string FemaleFrontUpperlegTextureName { get; protected set; }
        public abstract string FemaleBackUpperlegTextureName { get; protected set; }
        public abstract string FemaleFrontLowerlegTextureName { get; protected set; }
        public abstract string FemaleBackLowerlegTextureName { get; protected set; }

        /// <summary>
        /// This only passes its arguments on; the meaning of ignoreThis is set by ArmorItem.
        /// </summary>
        protected LegArmorBase(Rectangle spriteBounds, EquipSlot slot, string name, bool ignoreThis)
            : base(spriteBounds, slot, name, ignoreThis)
        {

        }
    }
}
