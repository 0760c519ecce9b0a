/*
 * Two container sound kinds, SOFT as 0 and HARD as 1, so SOFT is the default.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace SignsOfLife.UI
{
	enum ContainerSoundType : int
	{
		SOFT,
		HARD
	}
}
