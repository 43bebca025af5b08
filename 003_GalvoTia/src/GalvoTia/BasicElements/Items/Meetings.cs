/*
 * Describes meetings. BaseMeeting carries only an id, and ServerMeeting adds the organizer,
 * creation time, status, attendees, proposed times, location and text fields as the server reports
 * them. The attendee and time slot collections are created empty for each meeting and have no
 * setters, so code that builds a meeting fills them in place. Location is a plain set of address
 * fields keyed by its id.
 */
using GalvoTia.BasicElements.Collections;
using GalvoTia.Interfaces.Items;
using GalvoTia.Utilities.Other;

namespace GalvoTia.BasicElements.Items
{
    public class BaseMeeting : IBaseMeeting
    {
        public BaseMeeting(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }

    /// <summary>
    /// A meeting as the server describes it.
    /// </summary>
    public class ServerMeeting : BaseMeeting
    {
        private readonly MeetingContactsCollection _requiredAttendees = new MeetingContactsCollection();
        private readonly MeetingContactsCollection _optionalAttendees = new MeetingContactsCollection();
        private readonly TimeSlotsCollection _timeSlots = new TimeSlotsCollection();

        public ServerMeeting(string id, MeetingContact organizer) : base(id)
        {
            Organizer = organizer;
        }

        public MeetingContact Organizer { get; private set; }

        public UTCDateTime Creation { get; set; }

        /// <summary>
        /// Stays null until set; typed as the member-less ITimeSlot, so it accepts any implementing
        /// class, not only TimeSlot.
        /// </summary>
        public ITimeSlot ConfirmedTimeSlot { get; set; }

        /// <summary>
        /// Defaults to New, the enum's first member, until set.
        /// </summary>
        public eMeetingStatus Status { get; set; }

        public MeetingContactsCollection RequiredAttendees
        {
            get { return _requiredAttendees; }
        }

        public MeetingContactsCollection OptionalAttendees
        {
            get { return _optionalAttendees; }
        }

        public Location Location { get; set; }

        /// <summary>
        /// In minutes.
        /// </summary>
        public int Duration { get; set; }

        public string Description { get; set; }

        public int ChangeCount { get; set; }

        public string Title { get; set; }

        public string FullyQualifiedLink { get; set; }

        public string CalendarId { get; set; }

        /// <summary>
        /// Each slot keeps its own TimeSpan duration, separate from the int Duration in minutes
        /// above.
        /// </summary>
        public TimeSlotsCollection TimeSlots
        {
            get { return _timeSlots; }
        }
    }

    public class Location
    {
        public Location(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }

        public string Name { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string PostalCode { get; set; }

        public string State { get; set; }

        public string StreetAddress { get; set; }
    }
}
