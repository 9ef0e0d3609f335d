// Replacement for the SimpleJSON library: read-only JSON nodes over System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                return new JSONNode(document.RootElement.Clone());
            }
        }
    }

    /// <summary>
    /// A missing member or index gives an empty node: Value "", Count 0.
    /// </summary>
    public class JSONNode
    {
        private readonly JsonElement element;

        internal JSONNode(JsonElement element)
        {
            this.element = element;
        }

        public JSONNode this[string key]
        {
            get
            {
                JsonElement child;
                if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out child))
                    return new JSONNode(child);
                return new JSONNode(default(JsonElement));
            }
        }

        public JSONNode this[int index]
        {
            get
            {
                // An object read by position gives an empty node here, while SimpleJSON's
                // JSONObject returns its member at that position.
                if (element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength())
                    return new JSONNode(element[index]);
                return new JSONNode(default(JsonElement));
            }
        }

        public int Count
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.Array:
                        return element.GetArrayLength();
                    case JsonValueKind.Object:
                        int count = 0;
                        foreach (JsonProperty property in element.EnumerateObject())
                            count++;
                        return count;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// A string's text, a number's or bool's JSON text ("0.99", "true"), "" for null or missing.
        /// </summary>
        public string Value
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String:
                        return element.GetString();
                    case JsonValueKind.Undefined:
                    case JsonValueKind.Null:
                        return string.Empty;
                    default:
                        return element.GetRawText();
                }
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }
    }
}
