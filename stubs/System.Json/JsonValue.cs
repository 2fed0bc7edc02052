// Stand-in for System.Json, which no registry serves: the JsonValue and JsonArray members that
// ResourceHelper calls, handed on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace System.Json
{
    public class JsonValue
    {
        protected readonly JsonElement element;

        internal JsonValue(JsonElement element)
        {
            this.element = element;
        }

        public static JsonValue Parse(string jsonString)
        {
            return From(JsonDocument.Parse(jsonString).RootElement);
        }

        internal static JsonValue From(JsonElement element)
        {
            // Only arrays get a type of their own in this stub; objects and primitives both come
            // back as plain JsonValue, whereas System.Json returns JsonObject or JsonPrimitive.
            return element.ValueKind == JsonValueKind.Array ? new JsonArray(element) : new JsonValue(element);
        }

        public JsonValue this[string key]
        {
            get { return From(element.GetProperty(key)); }
        }

        public static explicit operator int(JsonValue value)
        {
            return value.element.ValueKind == JsonValueKind.String ? int.Parse(value.element.GetString()) : value.element.GetInt32();
        }

        public static explicit operator string(JsonValue value)
        {
            return value.element.ValueKind == JsonValueKind.String ? value.element.GetString() : value.element.GetRawText();
        }
    }

    public class JsonArray : JsonValue, IEnumerable<JsonValue>
    {
        internal JsonArray(JsonElement element) : base(element)
        {
        }

        public IEnumerator<JsonValue> GetEnumerator()
        {
            return element.EnumerateArray().Select(From).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
