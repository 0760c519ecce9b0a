// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	/// <summary>
	/// Also holds event lines, whose keys carry only a time.
	/// </summary>
	public class SpriterTimeline : SpriterElement
	{
		[XmlAttribute("object_type")]
		public SpriterObjectType ObjectType = SpriterObjectType.Sprite;

		[XmlElement("key")]
		public SpriterTimelineKey[] Keys = new SpriterTimelineKey[0];
	}
}
