using System.Collections;

namespace GalvoTia.Utilities.DataStructures
{
    /// <summary>
    /// A list that keeps at most a given number of values, dropping the oldest first.
    /// </summary>
    public class LimitedList
    {
        private readonly int _limit;
        private readonly ArrayList _values = new ArrayList();

        public LimitedList(int limit)
        {
            _limit = limit;
        }

        public bool Contains(object value)
        {
            return _values.Contains(value);
        }

        public void AddValueToList(object value)
        {
            _values.Add(value);
            if (_values.Count > _limit)
                _values.RemoveAt(0);
        }

        public void RemoveValueFromList(object value)
        {
            _values.Remove(value);
        }
    }
}
