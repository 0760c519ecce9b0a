// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	public class SpriterElement
	{
		[XmlAttribute("id")]
		public int Id;

		[XmlAttribute("name")]
		public string Name;
	}
}
