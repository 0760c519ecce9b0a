/*
 * Declares a button-press callback type that takes a sender and EventArgs.
 */
using System;

using Microsoft.Xna.Framework;


namespace SignsOfLife.Prefabs.StaticPrefabs.PioneerStation.ComputerScreens
{
	public delegate void ButtonPressedHandler(object sender, EventArgs e);
}
