/*
 * Converts objects to and from byte arrays using one shared BinaryFormatter and one shared
 * MemoryStream. Each method first empties the stream with SetLength(0), so bytes from an earlier
 * call never mix into the next one.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace EvtaRen
{
    public static class Formatter
    {
        private static BinaryFormatter _formatter
            = new BinaryFormatter();

        private static MemoryStream _memoryStream
            = new MemoryStream();

        public static byte[] Serialize(object obj)
        {
            _memoryStream.SetLength (0);
            _formatter.Serialize (_memoryStream, obj);
            return _memoryStream.ToArray ();
        }

        public static object Deserialize(byte[] by)
        {
            _memoryStream.SetLength (0);
            _memoryStream.Write (by, 0, by.Length);
            // Writing leaves the position after the copied bytes, so it is rewound before the
            // formatter reads.
            _memoryStream.Position = 0;
            return _formatter.Deserialize (_memoryStream);
        }

        public static object Deserialize(byte[] by, int offset, int size)
        {
            _memoryStream.SetLength (0);
            // Only the size bytes starting at offset are copied, so deserializing starts at that
            // slice.
            _memoryStream.Write (by, offset, size);
            _memoryStream.Position = 0;
            return _formatter.Deserialize (_memoryStream);
        }
    }
}
