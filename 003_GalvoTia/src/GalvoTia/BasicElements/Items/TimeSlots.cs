using System;
using GalvoTia.Interfaces.Items;
using GalvoTia.Utilities.Other;

namespace GalvoTia.BasicElements.Items
{
    /// <summary>
    /// A start time and a duration. Two time slots are equal when both are equal, so a newly built
    /// slot finds its match in a collection; two meeting time slots also need the same status.
    /// </summary>
    public class TimeSlot : ITimeSlot
    {
        public TimeSlot(UTCDateTime start, TimeSpan duration)
        {
            Start = start;
            Duration = duration;
        }

        public UTCDateTime Start { get; set; }

        public TimeSpan Duration { get; private set; }

        public override bool Equals(object obj)
        {
            TimeSlot other = obj as TimeSlot;
            return other != null && Equals(Start, other.Start) && Duration == other.Duration;
        }

        public override int GetHashCode()
        {
            return (Start == null ? 0 : Start.GetHashCode()) ^ Duration.GetHashCode();
        }
    }

    /// <summary>
    /// A time slot with an attendee's status for it.
    /// </summary>
    public class MeetingTimeSlot : TimeSlot
    {
        public MeetingTimeSlot(UTCDateTime start, TimeSpan duration) : base(start, duration)
        {
        }

        public eMeetingTimeSlotStatus Status { get; set; }

        public override bool Equals(object obj)
        {
            MeetingTimeSlot other = obj as MeetingTimeSlot;
            return base.Equals(obj) && (other == null || Status == other.Status);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The server's status letter as a status: "v" Available, "p" Tentative, "x" Busy, anything
        /// else Unknown.
        /// </summary>
        public static eMeetingTimeSlotStatus ConvertStatusFromServerString(string status)
        {
            switch (status)
            {
                case "v": return eMeetingTimeSlotStatus.Available;
                case "p": return eMeetingTimeSlotStatus.Tentative;
                case "x": return eMeetingTimeSlotStatus.Busy;
            }
            return eMeetingTimeSlotStatus.Unknown;
        }
    }
}
