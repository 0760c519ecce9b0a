// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	/// <summary>
	/// Spriter space: Y points up and Angle is in degrees, counter-clockwise.
	/// </summary>
	public class SpriterSpatial
	{
		[XmlAttribute("x")]
		public float X;

		[XmlAttribute("y")]
		public float Y;

		[XmlAttribute("angle")]
		public float Angle;

		[XmlAttribute("scale_x")]
		public float ScaleX = 1f;

		[XmlAttribute("scale_y")]
		public float ScaleY = 1f;

		[XmlAttribute("a")]
		public float Alpha = 1f;
	}
}
