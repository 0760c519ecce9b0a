/*
 * Opens a sheet file as text and parses it with SpriterDotNet's TexturePacker reader.
 */
using System.IO;
using SpriterDotNet;
using SpriterDotNet.MonoGame.Content;

namespace SignsOfLife.Spriter
{
    /// <summary>
    /// Reads a TexturePacker JSON sheet from disk.
    /// </summary>
    public static class TexturePackerSheetImporter
    {
        public static TexturePackerSheet Import(string fullPath)
        {
            // The reader is disposed once Read returns.
            using (StreamReader reader = new StreamReader(fullPath))
            {
                return new TexturePackerSheetTypeReader().Read(reader);
            }
        }
    }
}
