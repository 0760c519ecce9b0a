/*
 * Object kinds in XML data, each bound to a lowercase string through XmlEnum so deserialization
 * maps that text to the member.
 */
using System.Xml.Serialization;

namespace SpriterDotNet
{
	public enum SpriterObjectType
	{
		[XmlEnum("sprite")]
		Sprite,

		[XmlEnum("bone")]
		Bone,

		[XmlEnum("box")]
		Box,

		[XmlEnum("point")]
		Point,

		[XmlEnum("sound")]
		Sound,

		[XmlEnum("entity")]
		Entity,

		[XmlEnum("variable")]
		Variable,

		[XmlEnum("event")]
		Event
	}
}
