/*
 * Enumerates the kinds of Steam network packet and the channels they can travel on. Packet kinds
 * cover session setup and authentication, chunk and map data, player actions and state, living
 * entities, tiles, items, static prefabs, flora and server listing. Both enums number members
 * implicitly from zero, so each value depends on declaration order.
 */
using System;

namespace SignsOfLife.Network {
    /// <summary>
    /// 117 members, values 0 through 116; appending keeps existing numbers, while inserting or
    /// reordering shifts every member after the change.
    /// </summary>
    [Serializable]
    internal enum SteamPacketType {
        /// <summary>
        /// Zero, so an unassigned packet type reads as NULL_PACKET.
        /// </summary>
        NULL_PACKET,
        SERVER_HOST_STEAMID,
        REQUEST_SERVER_HOST_STEAMID,
        PLAYER_JOIN,
        MAP_INFO,
        PLAYER_AUTH,
        CHUNK_DATA,
        PLAYER_INITIAL_INFO,
        CLIENT_INFO,
        VERSION_PROBLEM,
        INTRO_MAP_PROBLEM,
        ITEM_DATA,
        ITEM_AMOUNT,
        PLAYER_SUCKING_ITEMS,
        BACKGROUND_OBJECT_DATA,
        STATIC_PREFAB_DATA,
        STATIC_PREFAB_STATE_CHANGE,
        STATIC_PREFAB_CAST_SPELL,
        TREE_DATA,
        BUSH_DATA,
        BUSH_BREAK,
        FLORA_DATA,
        FLORA_ATTACHED_ITEM_DATA,
        FLORA_ANIMATION,
        FLORA_DETACH_DYNAMIC_ENTITY,
        FLORA_STATE,
        FLORA_REMOVE,
        FLORA_UPDATE,
        FINISHED_INITIAL_INFO,
        CHUNK_REQUEST,
        RECENTLY_MOVED_ITEMS,
        PLAYER_SPATIAL_AND_INPUT_STATE,
        PLAYER_STATE,
        PLAYER_LEAVE,
        PLAYER_EQUIPMENT,
        PLAYER_HELD_ITEM,
        PLAYER_WEAPON_ACTION,
        PLAYER_GUN_FIRE,
        PLAYER_MEG_STATE_CHANGE,
        PLAYER_PICKED_UP_ITEM,
        PLAYER_DROPPED_ITEM_IN_CONTAINER,
        PLAYER_PICKED_UP_ITEM_FROM_CONTAINER,
        PLAYER_START_DEATH,
        PLAYER_MOUSE_MOVED_TO_TILE,
        PLAYER_AXE_DAMAGE_TREE_LIMB,
        PLAYER_DODGE_ROLL,
        PLAYER_FLIP_ITEM_IN_CONTAINER,
        PLAYER_CHAT,
        PLAYER_DAMAGE_BY_MELEE,
        PLAYER_PRESSED_GUMP_BUTTON,
        PLAYER_CAUSED_LIVING_ENTITY_BEHAVIOR,
        PLAYER_CAUSED_STATIC_PREFAB_BEHAVIOR,
        PLAYER_SET_AMMO_TYPE,
        PLAYER_BUILD_PREFAB,
        PLAYER_TELEPORT,
        PLAYER_PRESSED_PREFAB_BUTTON,
        PLAYER_DAMAGE_STATIC_PREFAB,
        PLAYER_MOVE_TO_ITEM,
        PLAYER_MOUNT_ITEM,
        PLAYER_CAUSED_BLAST,
        PLAYER_CAST_SPELL,
        PLAYER_CREATE_MAGIC_STRUCTURE,
        PLAYER_GRAPPLE_START_TILE,
        PLAYER_GRAPPLE_STOP,
        PLAYER_MOVE_TO_STATIC_PREFAB,
        PLAYER_MOUNT_STATIC_PREFAB,
        /// <summary>
        /// The join accept and deny kinds sit at 66 and 67, far from PLAYER_JOIN at 3, so related
        /// kinds are not numbered together.
        /// </summary>
        PLAYER_JOIN_ACCEPTED,
        PLAYER_JOIN_DENIED,
        INITIAL_INFO_REQUEST,
        PLAYER_RESPAWN_AT_LOCATION,
        PLAYER_RESPAWN_AT_PREFAB,
        PLAYER_HIDDEN,
        PLAYER_FINISH_RESPAWN,
        PLAYER_REQUEST_TELEPORT,
        PLAYER_REQUEST_HOMEWARD,
        PLAYER_REQUEST_RECALL,
        /// <summary>
        /// One start-burn kind per target: tile, tree limb, tree canopy, bush, static prefab and
        /// flora.
        /// </summary>
        PLAYER_WRIST_LASER_START_BURN_TILE,
        PLAYER_WRIST_LASER_START_BURN_TREE_LIMB,
        PLAYER_WRIST_LASER_START_BURN_TREE_CANOPY,
        PLAYER_WRIST_LASER_START_BURN_BUSH,
        PLAYER_WRIST_LASER_START_BURN_STATIC_PREFAB,
        PLAYER_WRIST_LASER_START_BURN_FLORA,
        LIVING_ENTITY_SPATIAL_STATE,
        LIVING_ENTITY_ACTION,
        LIVING_ENTITY_REQUEST,
        LIVING_ENTITY_STATE,
        LIVING_ENTITY_DAMAGE_BY_MELEE,
        LIVING_ENTITY_DAMAGE,
        LIVING_ENTITY_DAMAGE_FX,
        LIVING_ENTITY_BONE_CHANGE,
        TILE_CHANGE,
        TILE_PROPERTY,
        PROJECTILE_FROM_CREATURE,
        PROJECTILE,
        ITEM_SHATTER,
        ITEM_ACTION,
        DEPOSIT_HEALTH,
        REFINER_START_RECIPE,
        ITEM_TARGET,
        ITEM_POSITIONS,
        ITEM_ATTACHED_TO_RIGGED_ENTITY_BONE,
        ITEM_ATTACHED_TO_SPRITE_ENTITY,
        REMOVE_STATIC_PREFAB,
        CELESTIAL_OBJECT_DATA,
        SERVER_DISCONNECT,
        SERVER_LISTING_INFO_REQUEST,
        SERVER_LISTING_INFO_RESPONSE,
        PLAYER_QUICK_SLOT_HELD_ITEM,
        ITEM_ID,
        REMOVE_EQUIPPED_ITEM,
        AI_SAY_QUIET,
        ADDITIONAL_LIVING_ENTITY_DATA,
        STATIC_PREFAB_ACTION,
        MULTIPLAYER_SETTINGS,
        SET_MAP_POWERED,
        PREFAB_POWER_SOCKET_STATE,
        PLAYER_BEHAVIOR
    }
    /// <summary>
    /// Eight channels, values 0 to 7; DEFAULT is zero and so is what an unassigned channel reads
    /// as.
    /// </summary>
    [Serializable]
    internal enum SteamPacketChannel {
        DEFAULT,
        CHUNK_DATA,
        INITIAL_INFO,
        AUTH,
        PLAYER_UPDATE,
        LIVING_ENTITY,
        TILE_CHANGE,
        /// <summary>
        /// The trailing comma is allowed in C# and adds no member.
        /// </summary>
        ITEM_STATE,
    }
}
