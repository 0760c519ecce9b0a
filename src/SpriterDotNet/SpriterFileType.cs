/*
 * File kinds read from XML; Image has no XmlEnum, so serialization matches the exact name Image,
 * while Sound matches sound.
 */
using System.Xml.Serialization;

namespace SpriterDotNet
{
	public enum SpriterFileType
	{
		Image,

		[XmlEnum("sound")]
		Sound
	}
} 
