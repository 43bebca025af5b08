using System;

namespace GalvoTia.Utilities.Other
{
    /// <summary>
    /// A point in time in UTC. Two instances are equal when they hold the same time.
    /// </summary>
    [Serializable]
    public class UTCDateTime
    {
        public static readonly UTCDateTime MinValue = new UTCDateTime(1, 1, 1, 0, 0, 0, 0);

        private readonly DateTime _dateTime;

        public UTCDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond)
        {
            _dateTime = new DateTime(year, month, day, hour, minute, second, millisecond, DateTimeKind.Utc);
        }

        public int Year
        {
            get { return _dateTime.Year; }
        }

        public int Month
        {
            get { return _dateTime.Month; }
        }

        public int Day
        {
            get { return _dateTime.Day; }
        }

        public int Hour
        {
            get { return _dateTime.Hour; }
        }

        public int Minute
        {
            get { return _dateTime.Minute; }
        }

        public int Second
        {
            get { return _dateTime.Second; }
        }

        public int Millisecond
        {
            get { return _dateTime.Millisecond; }
        }

        /// <summary>
        /// The same time in the machine's time zone.
        /// </summary>
        public DateTime ToLocal
        {
            get { return _dateTime.ToLocalTime(); }
        }

        /// <summary>
        /// Formats the time as DateTime.ToString(format) does.
        /// </summary>
        public string ToString(string format)
        {
            return _dateTime.ToString(format);
        }

        public override bool Equals(object obj)
        {
            UTCDateTime other = obj as UTCDateTime;
            return other != null && _dateTime == other._dateTime;
        }

        public override int GetHashCode()
        {
            return _dateTime.GetHashCode();
        }
    }
}
