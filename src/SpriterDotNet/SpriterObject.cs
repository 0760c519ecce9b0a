// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	/// <summary>
	/// A sprite, point or bone of a key, or of a computed frame. BoneName (fork) is the name of
	/// its timeline; Parent is the computed bone it hangs from.
	/// </summary>
	public class SpriterObject : SpriterSpatial
	{
		[XmlAttribute("animation")]
		public int AnimationId;

		[XmlAttribute("entity")]
		public int EntityId;

		[XmlAttribute("folder")]
		public int FolderId;

		[XmlAttribute("file")]
		public int FileId;

		[XmlAttribute("pivot_x")]
		public float PivotX = float.NaN;

		[XmlAttribute("pivot_y")]
		public float PivotY = float.NaN;

		[XmlAttribute("t")]
		public float T;

		[XmlIgnore]
		public string BoneName;

		[XmlIgnore]
		public SpriterObject Parent;
	}
}
