/*
 * Takes a parsed Spriter and returns nothing, so any work acts on that object.
 */
namespace SpriterDotNet
{
	public interface ISpriterPreprocessor
	{
		void Preprocess(Spriter spriter);
	}
}
