/*
 * Compresses and decompresses byte arrays in the GZip format, working entirely in memory through
 * MemoryStream.
 */
using System.IO;
using System.IO.Compression;

namespace SignsOfLife.Utils
{
    class Zip
    {
        public static byte[] Compress(byte[] raw)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                // leaveOpen is true, so disposing the GZipStream writes its final block and footer
                // while leaving memory readable. Calling ToArray before that disposal would return
                // incomplete data.
                using (
                GZipStream gzip = new GZipStream(memory,
                    CompressionMode.Compress, true))
                {
                    gzip.Write(raw, 0, raw.Length);
                }
                return memory.ToArray();
            }
        }

        public static byte[] Decompress(byte[] gzip)
        {
            // Create a GZIP stream with decompression mode.
            // ... Then create a buffer and write into while reading from the GZIP stream.
            using (GZipStream stream = new GZipStream(new MemoryStream(gzip),
                CompressionMode.Decompress))
            {
                const int size = 4096;
                byte[] buffer = new byte[size];
                using (MemoryStream memory = new MemoryStream())
                {
                    int count = 0;
                    do
                    {
                        // Read may return fewer bytes than requested, so the loop copies chunks of
                        // up to 4096 bytes until Read returns 0 at the end of the stream.
                        count = stream.Read(buffer, 0, size);
                        if (count > 0)
                        {
                            memory.Write(buffer, 0, count);
                        }
                    }
                    while (count > 0);
                    return memory.ToArray();
                }
            }
        }
    }
}
