/*
 * Names bindable input actions, action states, bindable mouse buttons and wheel directions, and a
 * DBType. Each enum starts with NULL at zero, so unassigned fields read as NULL.
 */
using System;

namespace SignsOfLife.IO {
    /// <summary>
    /// Fifty-four members, values 0 to 53, numbered implicitly; appending new actions at the end
    /// keeps every existing number stable, while inserting one shifts all later values.
    /// </summary>
    [Serializable]
    internal enum BindableAction {
        NULL,
        PRIMARY,
        SECONDARY,
        KICK,
        WRIST_LIGHT,
        WRIST_GRAB_LASER,
        QUICK_SLOT_1,
        QUICK_SLOT_2,
        RELOAD,
        CROUCH,
        RUN,
        JUMP,
        LEFT,
        RIGHT,
        DOWN,
        TOGGLE_INVENTORY,
        WRIST_MAP,
        OPEN_CHAT,
        HOLSTER,
        CLIMB,
        SCROLL_SLOT_1,
        SCROLL_SLOT_2,
        SCROLL_SLOT_3,
        SCROLL_SLOT_4,
        SCROLL_SLOT_5,
        SCROLL_SLOT_6,
        SCROLL_UP,
        SCROLL_DOWN,
        BLOCK_FLIP,
        SHIELD_BLOCK,
        SCROLL_SLOT_7,
        BLOCK_ROTATE,
        WRIST_ORE_SCAN,
        UI_MENU_EQUIP,
        UI_MENU_MEG,
        UI_MENU_CRAFTING,
        UI_MENU_PROJECTS,
        SCROLL_LEFT,
        SCROLL_RIGHT,
        AIM,
        MOVE,
        DODGE,
        ESCAPE,
        CURSOR,
        USING_CURSOR,
        UI_MENU_ARTIFACT,
        DODGE_LEFT,
        DODGE_RIGHT,
        QUICK_SLOT_3,
        WRIST_GRAPPLE_LASER,
        AGIS_INVESTIGATE,
        SWITCH_HOTBAR_TYPE,
        ZOOM_IN,
        ZOOM_OUT
    }

    [Serializable]
    internal enum ActionState {
        NULL,
        DOWN,
        PRESSED,
        RELEASED
    }

    /// <summary>
    /// MB3 and MB4 follow the wheel directions and take values six and seven.
    /// </summary>
    [Serializable]
    internal enum MouseBind {
        NULL,
        LEFT,
        RIGHT,
        MIDDLE,
        SCROLL_UP,
        SCROLL_DOWN,
        MB3,
        MB4
    }

    [Serializable]
    internal enum DBType {
        NULL,
        UNIVERSE
    }
}
