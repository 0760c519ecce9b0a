/*
 * Declares shared enums and one delegate: control device mode, cursor kinds, input mode,
 * descriptive string kinds and box sides, plus a text-input handler signature taking a sender and
 * TextInputEventArgs.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife
{
	public enum ControlState
	{
		MOUSE_AND_KEYBOARD,
		GAMEPAD
	}
}
namespace SignsOfLife
{
	internal enum CursorType
	{
		NULL,
		DEFAULT,
		TARGET,
		RIGHT_CLICK,
		CONTAINER,
		EQUIP_ARMOR,
		USE,
		AGIS
	}
	internal enum InputState
	{
		NULL,
		NORMAL,
		PLACING_PREFAB
	}
}
namespace SignsOfLife
{
	public delegate void CharEnteredHandler(object sender, TextInputEventArgs e);
	public enum DescriptiveStringType
	{
		NULL,
		DAMAGE_THRESHHOLD,
		DAMAGE_REDUCTION,
		ENCUMBRANCE,
		ARMOR_WEAVE
	}
}
namespace SignsOfLife
{
	public enum BoxSide
	{
		NONE,
		TOP,
		RIGHT,
		BOTTOM,
		LEFT
	}
}
