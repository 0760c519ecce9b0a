/*
 * Menu callback types: the cancel, confirm and prompt-key handlers take EventArgs, while the
 * internal player-loaded handler passes PlayerLoadedEventArgs.
 */
using System;

namespace SignsOfLife.UI.Menus
{
	public delegate void CancelPressedHandler(object sender, EventArgs e);
	public delegate void ConfirmPressedHandler(object sender, EventArgs e);
	internal delegate void PlayerLoadedEventHandler(object sender, PlayerLoadedEventArgs args);
	public delegate void PromptKeyPressedHandler(object sender, EventArgs e);

}
