// Stand-in for Jayrock.Json's JsonArray: only the members GalvoTiaWSA calls.
using System.Collections;

namespace Jayrock.Json
{
    public class JsonArray : ArrayList
    {
        public int Length
        {
            get { return Count; }
        }
    }
}
