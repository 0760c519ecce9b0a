// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	public class SpriterEntity : SpriterElement
	{
		[XmlElement("character_map")]
		public SpriterCharacterMap[] CharacterMaps = new SpriterCharacterMap[0];

		[XmlElement("animation")]
		public SpriterAnimation[] Animations = new SpriterAnimation[0];

		/// <summary>
		/// Set by SpriterInitPreprocessor.
		/// </summary>
		[XmlIgnore]
		public Spriter Spriter;
	}
}
