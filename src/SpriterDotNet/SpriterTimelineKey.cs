// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	/// <summary>
	/// Spin 1 turns counter-clockwise to the next key, -1 clockwise, 0 not at all.
	/// </summary>
	public class SpriterTimelineKey : SpriterKey
	{
		[XmlAttribute("spin")]
		public int Spin = 1;

		[XmlElement("bone")]
		public SpriterSpatial BoneInfo;

		[XmlElement("object")]
		public SpriterObject ObjectInfo;
	}
}
