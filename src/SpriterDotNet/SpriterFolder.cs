// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	public class SpriterFolder : SpriterElement
	{
		[XmlElement("file")]
		public SpriterFile[] Files;
	}
}
