// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	public class SpriterCharacterMap : SpriterElement
	{
		[XmlElement("map")]
		public SpriterMapInstruction[] Maps = new SpriterMapInstruction[0];
	}
}
