/*
 * Turns an object graph into bytes with BinaryFormatter and back. DeserializeObject reads only the
 * count bytes that start at offset, so the serialized block can sit inside a larger buffer.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace gdSollaRio2
{
    internal class Serialization
    {
        internal static byte[] SerializeObject(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, obj);
                // ToArray returns only the bytes written, so the array's length is the serialized
                // size.
                return ms.ToArray();
            }
        }

        internal static object DeserializeObject(byte[] data, int offset, int count)
        {
            using (MemoryStream ms = new MemoryStream(data, offset, count))
            {
                return new BinaryFormatter().Deserialize(ms);
            }
        }
    }
}
