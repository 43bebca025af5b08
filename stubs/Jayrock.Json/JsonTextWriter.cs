// Stand-in for Jayrock.Json's JsonTextWriter; Newtonsoft.Json does the writing.
using System.Collections;
using System.IO;

namespace Jayrock.Json
{
    /// <summary>
    /// Writes JsonObject and any other dictionary as a JSON object, JsonNumber as a number, any
    /// other list (an object[] too) as an array, and strings, numbers, booleans and null as
    /// themselves.
    /// </summary>
    public class JsonTextWriter
    {
        private readonly Newtonsoft.Json.JsonTextWriter _writer;

        public JsonTextWriter(TextWriter writer)
        {
            _writer = new Newtonsoft.Json.JsonTextWriter(writer);
        }

        internal void WriteValue(object value)
        {
            Write(value);
            _writer.Flush();
        }

        private void Write(object value)
        {
            if (value is IDictionary)
            {
                _writer.WriteStartObject();
                foreach (DictionaryEntry member in (IDictionary) value)
                {
                    _writer.WritePropertyName(member.Key.ToString());
                    Write(member.Value);
                }
                _writer.WriteEndObject();
            }
            else if (value is JsonNumber)
            {
                _writer.WriteRawValue(value.ToString());
            }
            else if (value is IEnumerable && !(value is string))
            {
                _writer.WriteStartArray();
                foreach (object item in (IEnumerable) value)
                    Write(item);
                _writer.WriteEndArray();
            }
            else
            {
                _writer.WriteValue(value);
            }
        }
    }
}
