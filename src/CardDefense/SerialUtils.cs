using System;
using System.IO;
using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// Protobuf reading and writing through the precompiled ProtoBufSerializer model, for the network
    /// frames and the local record files (Accounts).
    /// </summary>
    public static class SerialUtils
    {
        private static ProtoBufSerializer _Serializer;

        private static ProtoBufSerializer Serializer
        {
            get
            {
                if (_Serializer == null)
                {
                    _Serializer = new ProtoBufSerializer();
                }
                return _Serializer;
            }
        }

        public static void ProtoBufSerialize(Stream stream, object data)
        {
            Serializer.Serialize(stream, data);
        }

        /// <summary>
        /// Reads a T from the stream; a stream that does not hold one is logged and gives default(T).
        /// </summary>
        public static T ProtoBufDeserialize<T>(Stream stream)
        {
            try
            {
                return (T)Serializer.Deserialize(stream, null, typeof(T));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return default(T);
            }
        }

        public static bool ExistProtoFile(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && File.Exists(fileName);
        }

        /// <summary>
        /// The T stored in the file; a missing or unreadable file gives default(T).
        /// </summary>
        public static T LoadProtoFile<T>(string fileName)
        {
            if (!ExistProtoFile(fileName))
            {
                return default(T);
            }
            using (FileStream fs = File.OpenRead(fileName))
            {
                return ProtoBufDeserialize<T>(fs);
            }
        }

        /// <summary>
        /// Writes the data over the file, making its folder when needed.
        /// </summary>
        public static void SaveProtoFile(string fileName, object data)
        {
            string dir = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            using (FileStream fs = File.Create(fileName))
            {
                ProtoBufSerialize(fs, data);
            }
        }
    }
}
