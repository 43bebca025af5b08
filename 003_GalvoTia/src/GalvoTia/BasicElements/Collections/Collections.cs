using System.Collections;
using GalvoTia.BasicElements.Items;
using GalvoTia.Interfaces.Collections;
using GalvoTia.Interfaces.Items;

namespace GalvoTia.BasicElements.Collections
{
    public class TimeSlotsCollection : CollectionBase
    {
        public void Add(TimeSlot timeSlot)
        {
            List.Add(timeSlot);
        }

        /// <summary>
        /// True when a slot with the same start and duration is in the collection.
        /// </summary>
        public bool Contains(ITimeSlot timeSlot)
        {
            return List.Contains(timeSlot);
        }
    }

    public class MeetingTimeSlotsCollection : CollectionBase, IMeetingTimeSlotsCollection
    {
        /// <summary>
        /// One slot of status Unknown for each of the given times.
        /// </summary>
        public MeetingTimeSlotsCollection(TimeSlotsCollection times)
        {
            foreach (TimeSlot time in times)
                List.Add(new MeetingTimeSlot(time.Start, time.Duration));
        }

        /// <summary>
        /// The slot with the same start and duration, or null; a meeting time slot given is looked
        /// up by its time alone.
        /// </summary>
        public MeetingTimeSlot Get(ITimeSlot timeSlot)
        {
            TimeSlot time = (TimeSlot) timeSlot;
            int index = List.IndexOf(new TimeSlot(time.Start, time.Duration));
            return index < 0 ? null : (MeetingTimeSlot) List[index];
        }
    }

    public class MeetingContactsCollection : CollectionBase
    {
        public void Add(MeetingContact contact)
        {
            List.Add(contact);
        }
    }

    public class ServerMeetingsCollection : CollectionBase, IServerMeetingsCollection
    {
        public void Add(IBaseMeeting meeting)
        {
            List.Add(meeting);
        }

        public object[] ToArray()
        {
            return InnerList.ToArray();
        }
    }

    public class EmailAddressesCollection : CollectionBase
    {
        private EmailAddress _defaultEmailAddress;

        public void Add(EmailAddress emailAddress, bool isDefault)
        {
            List.Add(emailAddress);
            if (isDefault)
                _defaultEmailAddress = emailAddress;
        }

        public EmailAddress DefaultEmailAddress
        {
            get { return _defaultEmailAddress; }
        }
    }
}
