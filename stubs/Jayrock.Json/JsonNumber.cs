// Stand-in for Jayrock.Json's JsonNumber: only the members GalvoTiaWSA calls.
using System.Globalization;

namespace Jayrock.Json
{
    /// <summary>
    /// A JSON number, kept as the text it was read from.
    /// </summary>
    public class JsonNumber
    {
        private readonly string _text;

        public JsonNumber(string text)
        {
            _text = text;
        }

        public int ToInt32()
        {
            return int.Parse(_text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
