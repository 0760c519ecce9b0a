using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;
using System.IO;

namespace SpriterDotNet.MonoGame.Content
{
    public class TexturePackerSheetTypeReader : ContentTypeReader<TexturePackerSheet>
    {
      /// <summary>
      /// The content holds the sheet as one XML string. The result is null if it does not come out
      /// as a TexturePackerSheet.
      /// </summary>
      protected override TexturePackerSheet Read(ContentReader input, TexturePackerSheet existingInstance)
      {
        string xmlString = input.ReadString();

        XmlSerializer serializer = new XmlSerializer(typeof(TexturePackerSheet));

        // Read
        using (var sr = new StringReader(xmlString))
        {
          return serializer.Deserialize(sr) as TexturePackerSheet;
        }
      }

      /// <summary>
      /// Deserializes the json read from the provided reader into a TexturePackerSheet.
      /// </summary>
      /// <param name="textReader">The reader supplying a serialized json object.</param>
      /// <returns>The deserialized TexturePackerSheet.</returns>
      public TexturePackerSheet Read(TextReader textReader)
      {
        // A JSON path separate from the content pipeline. The reader is not disposed here.
        return new Newtonsoft.Json.JsonSerializer().Deserialize(textReader, typeof(TexturePackerSheet)) as TexturePackerSheet;
      }
    }
}
