// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	public class SpriterAnimation : SpriterElement
	{
		[XmlAttribute("length")]
		public float Length;

		/// <summary>
		/// When the looping attribute is absent, this default of true makes the animation loop.
		/// </summary>
		[XmlAttribute("looping")]
		public bool Looping = true;

		[XmlArray("mainline"), XmlArrayItem("key")]
		public SpriterMainlineKey[] MainlineKeys = new SpriterMainlineKey[0];

		[XmlElement("timeline")]
		public SpriterTimeline[] Timelines = new SpriterTimeline[0];

		[XmlElement("eventline")]
		public SpriterTimeline[] Eventlines = new SpriterTimeline[0];

		/// <summary>
		/// SpriterInitPreprocessor fills this back link; it stays null until that runs.
		/// </summary>
		[XmlIgnore]
		public SpriterEntity Entity;
	}
}
