// Stand-in for Jayrock.Json's JsonObject: only the members GalvoTiaWSA calls.
using System.Collections.Specialized;
using System.IO;

namespace Jayrock.Json
{
    /// <summary>
    /// A JSON object: members by name, in the order they were added. A missing name reads as null.
    /// </summary>
    public class JsonObject : OrderedDictionary
    {
        /// <summary>
        /// Reads one JSON object from the reader and adds its members to this one.
        /// </summary>
        public void Import(JsonTextReader reader)
        {
            JsonObject read = reader.ReadValue() as JsonObject;
            if (read == null)
                throw new InvalidDataException("JSON text does not hold an object");
            foreach (string name in read.Keys)
                this[name] = read[name];
        }

        public void Export(JsonTextWriter writer)
        {
            writer.WriteValue(this);
        }

        /// <summary>
        /// The object as JSON text.
        /// </summary>
        public override string ToString()
        {
            StringWriter text = new StringWriter();
            Export(new JsonTextWriter(text));
            return text.ToString();
        }
    }
}
