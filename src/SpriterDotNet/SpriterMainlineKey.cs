// Completes the game's SpriterDotNet fork.
using System.Xml.Serialization;

namespace SpriterDotNet
{
	/// <summary>
	/// The preprocessor sorts these keys by their Time and replaces null ref arrays with empty
	/// ones.
	/// </summary>
	public class SpriterMainlineKey : SpriterKey
	{
		[XmlElement("bone_ref")]
		public SpriterRef[] BoneRefs = new SpriterRef[0];

		[XmlElement("object_ref")]
		public SpriterRef[] ObjectRefs = new SpriterRef[0];
	}
}
