// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	/// <summary>
	/// Pivot Y counts from the bottom of the image, as in Spriter.
	/// </summary>
	public class SpriterFile : SpriterElement
	{
		[XmlAttribute("type")]
		public SpriterFileType Type = SpriterFileType.Image;

		[XmlAttribute("pivot_x")]
		public float PivotX = 0f;

		[XmlAttribute("pivot_y")]
		public float PivotY = 1f;

		[XmlAttribute("width")]
		public int Width;

		[XmlAttribute("height")]
		public int Height;
	}
}
