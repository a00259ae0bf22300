/*
 * Turns a string into a compact byte array and back. Compress serializes the string with
 * BinaryFormatter and then deflates the bytes. Decompress inflates the bytes and deserializes them
 * through a binder that refuses to resolve types. The two methods must be used as a pair, because
 * the blob holds deflated BinaryFormatter output and not raw text.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace AN.Serialization.Measurement
{
    public static class StringCompressionHelper
    {
        public static byte[] Compress(string s)
        {
            using (var memo = new MemoryStream())
            {
                var binary = new BinaryFormatter();
                binary.Serialize(memo, s);
                var bytes = memo.ToArray();

                return InternalCompress(bytes);
            }
        }

        public static string Decompress(byte[] compressedBlob)
        {
            var bytes = InternalDecompress(compressedBlob);

            using (var memo = new MemoryStream(bytes))
            {
                // The "as" cast yields null when the deserialized object is not a string.
                return new BinaryFormatter { Binder = new StringOnlyBinder() }.Deserialize(memo) as string;
            }
        }

        private static byte[] InternalCompress(byte[] input)
        {
            byte[] bytes;
            using (var outStream = new MemoryStream())
            {
                // The deflate stream must be disposed before ToArray so its final block is written
                // into outStream.
                using (var dStream = new System.IO.Compression.DeflateStream(outStream, System.IO.Compression.CompressionMode.Compress))
                {
                    dStream.Write(input, 0, input.Length);
                }
                // ToArray still works here even though disposing the deflate stream also closed
                // outStream.
                bytes = outStream.ToArray();
            }

            return bytes;
        }

        private static byte[] InternalDecompress(byte[] data)
        {
            byte[] bytes;
            using (var memoryStream = new MemoryStream())
            {
                using (var ms = new MemoryStream(data))
                {
                    using (var dstream = new System.IO.Compression.DeflateStream(ms, System.IO.Compression.CompressionMode.Decompress))
                    {
                        dstream.CopyTo(memoryStream);
                    }
                }
                bytes = memoryStream.ToArray();
            }

            return bytes;
        }

        private sealed class StringOnlyBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Every call throws and names the requested type. Any payload that makes the
                // formatter resolve a type through this binder therefore fails instead of
                // producing an object.
                throw new SerializationException("Unexpected type in compressed string data: " + typeName);
            }
        }
    }
}
