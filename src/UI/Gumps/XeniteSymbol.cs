/*
 * Symbol ids grouped as elements, actions and targets in declaration order, with NULL as zero and
 * the eight elements numbered 1 to 8.
 */
using System.Resources;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using log4net;

using SignsOfLife.UI.Menus;

namespace SignsOfLife.UI.Gumps
{
	enum XeniteSymbol : int
	{
		NULL,
		//ELEMENTS
		ELEMENT_BODY,
		ELEMENT_CHAOS,
		ELEMENT_ENERGY,
		ELEMENT_FROST,
		ELEMENT_HEAT,
		ELEMENT_MATTER,
		ELEMENT_MIND,
		ELEMENT_SPACETIME,
		//ACTIONS
		ACTION_CREATE,
		/// <summary>
		/// ACTION_CREATE is 9, so the actions run from 9 to 14.
		/// </summary>
		ACTION_HARM,
		ACTION_MEND,
		ACTION_AFFECT,
		ACTION_ANIMATE,
		ACTION_TELEPORT,
		//TARGETS
		TARGET_AREA,
		/// <summary>
		/// TARGET_AREA is 15, so the targets run from 15 to 18.
		/// </summary>
		TARGET_DUMBFIRE,
		TARGET_SEEKING,
		TARGET_TOTEM

	}
}
