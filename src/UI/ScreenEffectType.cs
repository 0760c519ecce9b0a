/*
 * Screen effect kinds, with NULL at zero as the default and DAMAGE as one.
 */
namespace SignsOfLife.UI
{
	enum ScreenEffectType : int
	{
		NULL,
		DAMAGE
	}
}
