/*
 * Wraps a single FluidType value in an object with one settable property.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using SignsOfLife.Entities.Items.Consumables.Potions;

namespace SignsOfLife.Entities.Items
{
    class JSONFluidWrapper
    {
        public FluidType FluidType { get; set; }
    }
}
