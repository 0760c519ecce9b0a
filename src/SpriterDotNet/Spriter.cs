// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	/// <summary>
	/// Root of a parsed .scml file.
	/// </summary>
	[XmlRoot("spriter_data")]
	public class Spriter
	{
		[XmlElement("folder")]
		public SpriterFolder[] Folders;

		[XmlElement("entity")]
		public SpriterEntity[] Entities;

		[XmlArray("tag_list"), XmlArrayItem("i")]
		public SpriterElement[] Tags;

		[XmlArray("atlas"), XmlArrayItem("i")]
		public SpriterElement[] Atlases;
	}
}
