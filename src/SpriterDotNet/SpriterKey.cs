// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	/// <summary>
	/// C1 to C4 are the control values of the curve from this key to the next.
	/// </summary>
	public class SpriterKey : SpriterElement
	{
		[XmlAttribute("time")]
		public float Time;

		[XmlAttribute("curve_type")]
		public SpriterCurveType CurveType = SpriterCurveType.Linear;

		[XmlAttribute("c1")]
		public float C1;

		[XmlAttribute("c2")]
		public float C2;

		[XmlAttribute("c3")]
		public float C3;

		[XmlAttribute("c4")]
		public float C4;
	}
}
