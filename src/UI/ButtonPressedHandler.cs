/*
 * Button-press callback type with a sender and EventArgs, declared in the UI namespace.
 */
using System;

namespace SignsOfLife.UI
{
	public delegate void ButtonPressedHandler(object sender, EventArgs e);
}
