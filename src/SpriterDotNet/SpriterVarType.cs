/*
 * Variable value types, bound to the lowercase XML strings string, int and float.
 */
using System.Xml.Serialization;

namespace SpriterDotNet
{
	public enum SpriterVarType
	{
		[XmlEnum("string")]
		String,

		[XmlEnum("int")]
		Int,

		[XmlEnum("float")]
		Float
	}
}
