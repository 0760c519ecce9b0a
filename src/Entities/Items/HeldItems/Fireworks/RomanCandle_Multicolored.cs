/*
 * Sets up the multicolored Roman candle. It passes four-color particle lists plus fixed sprite and
 * held-texture asset names to the RomanCandle base constructor, then gives the item its display
 * name and inventory item type.
 */
using SignsOfLife.Entities.Items.HeldItems.Gadgets;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.HeldItems.Fireworks
{
    class RomanCandle_Multicolored : RomanCandle
    {
        /// <summary>
        /// The static lists passed here are single instances that every multicolored candle shares.
        /// </summary>
        public RomanCandle_Multicolored() : base(_itemSpriteName, _trailParticlePaths, _explodeParticlePaths, _boneTextureDefault, _boneTexureLit)
        {
            Name = "Multicolored Roman Candle";
            NewInventoryItemType = InventoryItemType.ROMAN_CANDLE_MULTICOLORED;
        }

        private static string _itemSpriteName = "firework_romanCandle_multicolor";

        /// <summary>
        /// The four trail paths run red, blue, green, yellow, the same order as the impact list
        /// below. The single-color candles pass one-element lists instead.
        /// </summary>
        private static List<string> _trailParticlePaths = new List<string>() { "ParticleEffects/firework_romanCandle_trail_red",
            "ParticleEffects/firework_romanCandle_trail_blue",
            "ParticleEffects/firework_romanCandle_trail_green",
            "ParticleEffects/firework_romanCandle_trail_yellow"
        };

        private static List<string> _explodeParticlePaths = new List<string>() { "ParticleEffects/firework_romanCandle_impact_red",
            "ParticleEffects/firework_romanCandle_impact_blue",
            "ParticleEffects/firework_romanCandle_impact_green",
            "ParticleEffects/firework_romanCandle_impact_yellow"
        };

        private static string _boneTextureDefault = "firework_romanCandle_held_multicolor_unlit";
        private static string _boneTexureLit = "firework_romanCandle_held_multicolor_lit";
    }
}
