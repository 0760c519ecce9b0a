/*
 * Scroll slot modes; AUTOMATIC is zero, so it is the default state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace SignsOfLife.UI
{
	enum ScrollSlotState : int
	{
		AUTOMATIC,
		MANUAL
	}
}
