/*
 * Generic XML file load and save built on XmlSerializer. Load reads the file at the path and casts
 * the result to T. Save writes obj to the path, creating the file or replacing its contents.
 */
using System.Xml.Serialization;
using System.IO;

namespace SignsOfLife.IO
{
    public static class XmlManager
    {
        public static T Load<T>(string path)
        {
            using (TextReader reader = new StreamReader(path))
            {
                var serializer = new XmlSerializer(typeof(T));
                // XmlSerializer needs T to have a public parameterless constructor in order to
                // deserialize it.
                return (T)serializer.Deserialize(reader);
            }
        }

        public static void Save<T>(string path, T obj)
        {
            // StreamWriter(path) overwrites any file already at the path.
            using (TextWriter writer = new StreamWriter(path))
            {
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(writer, obj);
            }
        }
    }
}
