/*
 * Names ammo container kinds and equipment slots. EquipSlot carries Newtonsoft's
 * StringEnumConverter, so its JSON holds member names rather than numbers, and renaming a member
 * changes what is written and what can be read back.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SignsOfLife.Entities.Player {
    [Serializable]
    public enum AmmoContainerType {
        NONE,
        CONTAINER,
        GUN,
        BOW,
        CROSSBOW
    }

    [JsonConverter(typeof(StringEnumConverter))]
    [Serializable]
    internal enum EquipSlot {
        HELMET,
        TORSO,
        LEG,
        BOOT,
        GLOVE,
        ARM,
        BACK,
        HAT,
        SHIRT,
        PANTS,
        SHOES,
        BELT,
        MEG_GRAPPLE_GEM,
        MEG_MANIPULATE_GEM,
        MEG_EXTRACT_GEM,
        MEG_ILLUMINATE_GEM,
        MEG_LENS,
        MEG_CORE,
        MEG_MOUNT,
        ACCESSORY1,
        ACCESSORY2,
        MEG_ACCESSCARD,
        MEG_SCAN_GEM,
        MEG_BATTERY,
        SHIELD,
        /// <summary>
        /// NULL is value 25, not zero, so default(EquipSlot) is HELMET; an unset field reads as
        /// HELMET unless NULL is assigned explicitly.
        /// </summary>
        NULL,
        ACCESSORY3,
        ACCESSORY4,
        ACCESSORY5,
        MEG_CAPACITOR,
        ACCESSORY,
        CYBERNETIC_EYES,
        CYBERNETIC_ARMS,
        CYBERNETIC_LEGS,
        CYBERNETIC_HEART,
        CYBERNETIC_LUNGS,
        CYBERNETIC_STOMACH,
        NEXT_CYBERNETIC_EYES,
        NEXT_CYBERNETIC_ARMS,
        NEXT_CYBERNETIC_LEGS,
        NEXT_CYBERNETIC_HEART,
        NEXT_CYBERNETIC_LUNGS,
        NEXT_CYBERNETIC_SPLEEN,
        MEG_SCAN_TARGET
    }
}
