/*
 * Lists spell kinds after a zero NULL; members are numbered implicitly, so inserting one before
 * the end renumbers every later member.
 */
using System;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells {
    [Serializable]
    internal enum SpellType {
        NULL,
        FIREBALL,
        FIREBALL_SEEKING,
        ANIMATE_MATERIAL_GOLEM,
        ENERGYBOLT,
        ENERGYBOLT_SEEKING,
        ENERGYBOLT_SELF,
        FLARE,
        CALM_MIND,
        CALM_MIND_SEEKING,
        HOMEWARD,
        MEND_AREA,
        FLASH_FREEZE,
        ICEDART,
        ICEDART_SEEKING,
        CHAOS_BOLTS,
        TOTEM_BODY,
        TOTEM_CHAOS,
        TOTEM_ENERGY,
        TOTEM_FROST,
        TOTEM_HEAT,
        TOTEM_MATTER,
        TOTEM_MIND,
        /// <summary>
        /// The trailing comma is legal C# and adds no member.
        /// </summary>
        TOTEM_SPACETIME,
    }
}
