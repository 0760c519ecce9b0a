// Completes the game's SpriterDotNet fork.
using System.IO;
using System.Xml.Serialization;

namespace SpriterDotNet
{
	/// <summary>
	/// Reads the .scml XML format.
	/// </summary>
	public class XmlSpriterParser : ISpriterParser
	{
		private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Spriter));

		public bool CanParse(string data)
		{
			return data != null && data.TrimStart().StartsWith("<");
		}

		public Spriter Parse(string data)
		{
			using (StringReader reader = new StringReader(data))
			{
				lock (Serializer)
				{
					return (Spriter)Serializer.Deserialize(reader);
				}
			}
		}
	}
}
