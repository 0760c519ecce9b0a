// Completes the game's SpriterDotNet fork.
using System.Collections.Generic;

namespace SpriterDotNet
{
	/// <summary>
	/// Sprites in drawing order; points by timeline name.
	/// </summary>
	public class FrameData
	{
		public List<SpriterObject> SpriteData = new List<SpriterObject>();
		public Dictionary<string, SpriterObject> PointData = new Dictionary<string, SpriterObject>();
	}
}
