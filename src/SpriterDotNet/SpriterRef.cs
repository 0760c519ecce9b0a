// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	/// <summary>
	/// Points at one key of one timeline; ParentId indexes the bone refs of the same mainline key.
	/// </summary>
	public class SpriterRef : SpriterElement
	{
		[XmlAttribute("parent")]
		public int ParentId = -1;

		[XmlAttribute("timeline")]
		public int TimelineId;

		[XmlAttribute("key")]
		public int KeyId;

		[XmlAttribute("z_index")]
		public int ZIndex;
	}
}
