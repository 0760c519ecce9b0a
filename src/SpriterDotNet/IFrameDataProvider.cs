/*
 * Builds FrameData for a time and delta from one animation, or from two when a second is given.
 */
namespace SpriterDotNet
{
	public interface IFrameDataProvider
	{
		FrameData GetFrameData(float time, float deltaTime, float factor, SpriterAnimation first, SpriterAnimation second = null);
	}
}
