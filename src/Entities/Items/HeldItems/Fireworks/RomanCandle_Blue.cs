/*
 * Sets up the blue Roman candle. It passes fixed sprite, particle-effect and held-texture asset
 * names to the RomanCandle base constructor, then gives the item its display name and inventory
 * item type.
 */
using SignsOfLife.Entities.Items.HeldItems.Gadgets;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.HeldItems.Fireworks
{
    class RomanCandle_Blue : RomanCandle
    {
        /// <summary>
        /// A constructor initializer can only take static fields as arguments, so these asset names
        /// are static rather than instance fields.
        /// </summary>
        public RomanCandle_Blue() : base(_itemSpriteName, _trailParticlePaths, _explodeParticlePaths, _boneTextureDefault, _boneTexureLit)
        {
            Name = "Blue Roman Candle";
            NewInventoryItemType = InventoryItemType.ROMAN_CANDLE_BLUE;
        }

        private static string _itemSpriteName = "firework_romanCandle_blue";

        private static List<string> _trailParticlePaths = new List<string>() { "ParticleEffects/firework_romanCandle_trail_blue" };

        private static List<string> _explodeParticlePaths = new List<string>() { "ParticleEffects/firework_romanCandle_impact_blue" };

        private static string _boneTextureDefault = "firework_romanCandle_held_blue_unlit";
        private static string _boneTexureLit = "firework_romanCandle_held_blue_lit";
    }
}
