/*
 * Turns stored save bytes back into a string-keyed dictionary. Both methods LZF-decompress the
 * bytes and read the result as ASCII JSON, one through FullSerializer and one through Tiny.Json.
 */
using System;
using System.Collections.Generic;
using System.Text;

using FullSerializer;

namespace meldenex.serialize
{
    public class ObjectLoader {

        public static readonly fsSerializer Serializer = new fsSerializer();
        public static Type FSType = typeof(Dictionary<string, object>);

        public static Dictionary<string, object> ProcessBytesFS(byte[] bdata) {
            string serializedState = Encoding.ASCII.GetString(LZF_Decompress.Decompress(bdata));
            fsData data = fsJsonParser.Parse(serializedState);
            object loaded = null;
            // AssertSuccessWithoutWarnings throws when deserialization fails or produces warnings,
            // so callers catch that exception instead of getting a null.
            Serializer.TryDeserialize(data, FSType, ref loaded).AssertSuccessWithoutWarnings();
            return loaded as Dictionary<string, object>;
        }

        public static Dictionary<string, object> ProcessBytesJSON(byte[] bdata) {
            string serializedState = Encoding.ASCII.GetString(LZF_Decompress.Decompress(bdata));
            return Tiny.Json.Decode<Dictionary<string, object>>(serializedState);
        }
    }
}
