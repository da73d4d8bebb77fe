/*
 * Whole-file helpers over System.IO. They delete a file, test whether it exists, read a file into
 * a byte array or string, and write a byte array or string. Each call opens and disposes its own
 * stream.
 */
using System.IO;

namespace Swrve
{
    public static class CrossPlatformFile
    {
        public static void Delete(string path)
        {
            File.Delete(path);
        }

        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Opens with FileMode.Open, so a missing file throws. The buffer is sized from the stream
        /// length, cast to int.
        /// </summary>
        public static byte[] ReadAllBytes(string path)
        {
            byte[] data = null;

            using (FileStream stream = new FileStream(path, FileMode.Open))
            {
                data = new byte[stream.Length];
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    reader.Read(data, 0, (int)stream.Length);
                }
            }

            return data;
        }

        /// <summary>
        /// StreamReader detects the encoding from a byte order mark and otherwise reads UTF-8.
        /// </summary>
        public static string LoadText(string path)
        {
            string data = null;

            using (FileStream stream = new FileStream(path, FileMode.Open))
            {
                using (StreamReader streamReader = new StreamReader(stream))
                {
                    data = streamReader.ReadToEnd();
                }
            }

            return data;
        }

        /// <summary>
        /// FileMode.Create replaces an existing file's contents. The byte-array overload of
        /// BinaryWriter.Write writes the raw bytes with no length prefix.
        /// </summary>
        public static void SaveBytes(string path, byte[] bytes)
        {
            using(FileStream stream = File.Open(path, FileMode.Create))
            {
                using(BinaryWriter binaryWriter = new BinaryWriter(stream))
                {
                    binaryWriter.Write(bytes);
                }
            }
        }

        /// <summary>
        /// Like SaveBytes, this overwrites the file. StreamWriter's default encoding is UTF-8
        /// without a byte order mark.
        /// </summary>
        public static void SaveText(string path, string data)
        {
            using(FileStream stream = new FileStream(path, FileMode.Create))
            {
                using(StreamWriter streamWriter = new StreamWriter(stream))
                {
                    streamWriter.Write(data);
                }
            }
        }
    }
}
