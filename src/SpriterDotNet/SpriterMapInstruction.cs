// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	/// <summary>
	/// A target file of -1 hides the image.
	/// </summary>
	public class SpriterMapInstruction
	{
		[XmlAttribute("folder")]
		public int FolderId;

		[XmlAttribute("file")]
		public int FileId;

		[XmlAttribute("target_folder")]
		public int TargetFolderId = -1;

		[XmlAttribute("target_file")]
		public int TargetFileId = -1;
	}
}
