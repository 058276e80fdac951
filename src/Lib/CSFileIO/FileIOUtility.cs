using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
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
        /// Reads the first object graph in filePath. Only the types that T's fields lead to are read
        /// (FileTypeBinder); a file naming any other type throws SerializationException.
        /// </summary>
        public static T ReadFromBinaryFile<T>(string filePath)
        {
            using (Stream stream = File.Open(filePath, FileMode.Open))
            {
                return (T)new BinaryFormatter { Binder = new FileTypeBinder(typeof(T)) }.Deserialize(stream);
            }
        }
    }

    /// <summary>
    /// Binds the types a file names only where the file's root type leads to them: the types its
    /// serialized fields declare, the [Serializable] types of the assemblies those come from, arrays of
    /// them and the System.Collections.Generic collections over them (a Dictionary's pairs and comparer).
    /// </summary>
    internal sealed class FileTypeBinder : SerializationBinder
    {
        private readonly HashSet<Type> fieldTypes = new HashSet<Type>();
        private readonly HashSet<Assembly> assemblies = new HashSet<Assembly>();

        public FileTypeBinder(Type root)
        {
            Walk(root);
        }

        private void Walk(Type type)
        {
            if (!fieldTypes.Add(type)) return;
            if (type.HasElementType) Walk(type.GetElementType());
            foreach (Type arg in type.GetGenericArguments()) Walk(arg);
            if (type.Assembly == typeof(object).Assembly || type.IsArray || !type.IsSerializable) return;
            assemblies.Add(type.Assembly);
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsNotSerialized) Walk(field.FieldType);
                }
            }
        }

        private bool Allowed(Type type)
        {
            if (type.IsArray) return Allowed(type.GetElementType());
            if (type.IsGenericType && type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic")
                return type.GetGenericArguments().All(Allowed);
            return fieldTypes.Contains(type) || (assemblies.Contains(type.Assembly) && type.IsSerializable);
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, true);
            if (!Allowed(type)) throw new SerializationException("A file may not hold " + type.FullName);
            return type;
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
