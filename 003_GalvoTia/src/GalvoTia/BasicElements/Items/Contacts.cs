/*
 * Holds a meeting participant's identity, authorization level and e-mail addresses, together with
 * the time slot collection that records the statuses they gave. EmailAddress pairs an address with
 * its type. Id and time slots are fixed at construction, while the names, level and server flag
 * stay settable.
 */
using GalvoTia.BasicElements.Collections;
using GalvoTia.Interfaces.Items;

namespace GalvoTia.BasicElements.Items
{
    /// <summary>
    /// A meeting's attendee or organizer, with the statuses they gave the meeting's times.
    /// </summary>
    public class MeetingContact : IContact
    {
        /// <summary>
        /// Created empty for each contact and never replaced; addresses are added through
        /// EmailAddresses.Add, whose isDefault flag picks DefaultEmailAddress.
        /// </summary>
        private readonly EmailAddressesCollection _emailAddresses = new EmailAddressesCollection();

        public MeetingContact(string id, MeetingTimeSlotsCollection meetingTimeSlotsCollection)
        {
            Id = id;
            MeetingTimeSlotsCollection = meetingTimeSlotsCollection;
        }

        public string Id { get; private set; }

        public MeetingTimeSlotsCollection MeetingTimeSlotsCollection { get; private set; }

        public eAuthorizationLevel AuthLevel { get; set; }

        public bool IsServerItem { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Name { get; set; }

        public string Owner { get; set; }

        public EmailAddressesCollection EmailAddresses
        {
            get { return _emailAddresses; }
        }
    }

    public class EmailAddress : IEmailAddress
    {
        public EmailAddress(string address, eEmailAddressType type)
        {
            Address = address;
            Type = type;
        }

        public string Address { get; private set; }

        public eEmailAddressType Type { get; private set; }
    }
}
