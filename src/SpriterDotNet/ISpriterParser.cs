/*
 * CanParse reports whether a string is accepted; Parse builds a Spriter from it.
 */
namespace SpriterDotNet
{
	public interface ISpriterParser
	{
		bool CanParse(string data);
		Spriter Parse(string data);
	}
}
