/*
 * Curve kinds read from XML; each XmlEnum string is the lowercase text that XML serialization maps
 * to its member.
 */
using System.Xml.Serialization;

namespace SpriterDotNet
{
	public enum SpriterCurveType
	{
		[XmlEnum("linear")]
		Linear,

		[XmlEnum("instant")]
		Instant,

		[XmlEnum("quadratic")]
		Quadratic,

		[XmlEnum("cubic")]
		Cubic,

		[XmlEnum("quartic")]
		Quartic,

		[XmlEnum("quintic")]
		Quintic,

		[XmlEnum("bezier")]
		Bezier
	}
} 
