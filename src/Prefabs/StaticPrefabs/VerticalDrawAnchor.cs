/*
 * Vertical alignment choices for drawing; NULL (zero) is separate from the explicit NONE member.
 */
namespace SignsOfLife.Prefabs.StaticPrefabs
{
	enum VerticalDrawAnchor : int
	{
		NULL = 0,
		TOP_ALIGNED,
		BOTTOM_ALIGNED,
		CENTER_ALIGNED,
		NONE
	}
}
