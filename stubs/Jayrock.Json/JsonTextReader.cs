// Stand-in for Jayrock.Json's JsonTextReader; Newtonsoft.Json does the parsing.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace Jayrock.Json
{
    /// <summary>
    /// Reads JSON values: strings as string, numbers as JsonNumber, true and false as bool, null as
    /// null, objects as JsonObject and arrays as JsonArray.
    /// </summary>
    public class JsonTextReader
    {
        private readonly Newtonsoft.Json.JsonTextReader _reader;

        public JsonTextReader(TextReader reader)
        {
            _reader = new Newtonsoft.Json.JsonTextReader(reader);
            _reader.DateParseHandling = DateParseHandling.None;
            _reader.FloatParseHandling = FloatParseHandling.Decimal;
        }

        internal object ReadValue()
        {
            if (!_reader.Read())
                throw new InvalidDataException("JSON text ends before a value");
            return ReadCurrent();
        }

        private object ReadCurrent()
        {
            switch (_reader.TokenType)
            {
                case JsonToken.StartObject:
                    JsonObject obj = new JsonObject();
                    while (_reader.Read() && _reader.TokenType == JsonToken.PropertyName)
                    {
                        string name = (string) _reader.Value;
                        obj[name] = ReadValue();
                    }
                    return obj;
                case JsonToken.StartArray:
                    JsonArray array = new JsonArray();
                    while (_reader.Read() && _reader.TokenType != JsonToken.EndArray)
                        array.Add(ReadCurrent());
                    return array;
                case JsonToken.Integer:
                case JsonToken.Float:
                    return new JsonNumber(Convert.ToString(_reader.Value, CultureInfo.InvariantCulture));
                case JsonToken.String:
                case JsonToken.Boolean:
                    return _reader.Value;
                case JsonToken.Null:
                    return null;
            }
            throw new InvalidDataException("Unexpected JSON token " + _reader.TokenType);
        }
    }
}
