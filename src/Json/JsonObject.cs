/*
 * Wraps a System.Text.Json object. The indexer returns a JsonProperty that writes one key, adding
 * it when it is absent. Properties reads a value as text and converts it with TryParse to the
 * requested type.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using EvtaRen;

namespace Json
{
    /// <summary>
    /// JSON 对象：读写交给 System.Text.Json
    /// </summary>
    public class JsonObject
    {
        private readonly System.Text.Json.Nodes.JsonObject m_node;

        public JsonObject(string text)
        {
            // Text whose top level is not a JSON object throws here.
            m_node = JsonNode.Parse(text).AsObject();
        }

        public JsonProperty this[string key]
        {
            get { return new JsonProperty(m_node, key); }
        }

        //不存在的键读作空串
        public T Properties<T>(string key)
        {
            JsonNode node = m_node[key];
            object value = string.Empty;
            if (node != null)
            {
                // Strings are unwrapped, and other kinds become their JSON text, so 3 read as int
                // gives 3 and true read as string gives "true".
                value = node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
            }
            T result;
            // Conversion failure is not reported. A missing key read as int turns "" into 0.
            value.TryParse(out result);
            return result;
        }

        public override string ToString()
        {
            return m_node.ToJsonString(new JsonSerializerOptions { WriteIndented = true });
        }
    }

    /// <summary>
    /// 对象中的一个键，SetValue 写入（不存在则添加）
    /// </summary>
    public class JsonProperty
    {
        private readonly System.Text.Json.Nodes.JsonObject m_owner;
        private readonly string m_key;

        public JsonProperty(System.Text.Json.Nodes.JsonObject owner, string key)
        {
            m_owner = owner;
            m_key = key;
        }

        public void SetValue(string value)
        {
            m_owner[m_key] = value;
        }
    }
}
