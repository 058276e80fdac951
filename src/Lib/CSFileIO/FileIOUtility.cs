using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace CSFileIO
{
    /// <summary>
    /// Writes and reads a [Serializable] object graph as a binary file (BinaryFormatter).
    /// </summary>
    public static class FileIOUtility
    {
        /// <summary>
        /// Writes objectToWrite to filePath, replacing the file, or appending to it when append is true.
        /// </summary>
        public static void WriteToBinaryFile<T>(string filePath, T objectToWrite, bool append = false)
        {
            using (Stream stream = File.Open(filePath, append ? FileMode.Append : FileMode.Create))
            {
                new BinaryFormatter().Serialize(stream, objectToWrite);
            }
        }

        /// <summary>
        /// Reads the first object graph in filePath.
        /// </summary>
        public static T ReadFromBinaryFile<T>(string filePath)
        {
            using (Stream stream = File.Open(filePath, FileMode.Open))
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }
    }

    /// <summary>
    /// Raw byte files.
    /// </summary>
    public static class IOBinaryOperation
    {
        /// <summary>
        /// Writes data to path, replacing the file.
        /// </summary>
        public static void writeBinaryToFile(string path, byte[] data)
        {
            File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// Reads the first len bytes of path (fewer if the file is shorter).
        /// </summary>
        public static byte[] readBinaryFile(string path, int len)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                byte[] data = new byte[len];
                int read = stream.ReadAtLeast(data, len, false);
                if (read < len)
                {
                    System.Array.Resize(ref data, read);
                }
                return data;
            }
        }

        /// <summary>
        /// The length of path in bytes.
        /// </summary>
        public static long fileLength(string path)
        {
            return new FileInfo(path).Length;
        }
    }
}
