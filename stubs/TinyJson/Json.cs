// Stand-in for Tiny-JSON (Tiny.Json.Encode, Tiny.JsonParser.ParseValue), handed on to
// System.Text.Json: objects decode to Dictionary<string, object>, arrays to List<object>,
// whole numbers to long (double when too large), other numbers to double, then string, bool, null.
using System.Collections.Generic;
using System.Text.Json;

namespace Tiny
{
    public static class Json
    {
        public static string Encode(object value) => JsonSerializer.Serialize(value);
    }

    public static class JsonParser
    {
        public static object ParseValue(string json)
        {
            using (var document = JsonDocument.Parse(json))
                return ToObject(document.RootElement);
        }

        static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (var property in element.EnumerateObject()) dictionary[property.Name] = ToObject(property.Value);
                    return dictionary;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in element.EnumerateArray()) list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String: return element.GetString();
                case JsonValueKind.Number: return element.TryGetInt64(out var whole) ? whole : (object)element.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
