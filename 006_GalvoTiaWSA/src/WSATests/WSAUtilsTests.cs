/*
 * Parses inline JSON text with the Jayrock reader and hands its meetings array, with the current
 * user's e-mail addresses, to WSAMeetingUtils.GetMeetingsInfoFromServerDetails. The tests then
 * check the meetings, attendees and removed ids it builds. Other tests check WSAUtils: how it
 * turns server time strings into DateTime, and how it maps GeneralServerException codes and
 * WebExceptions to the client's exception types. First and Statuses read collections that are only
 * enumerable.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using NUnit.Framework;
using GalvoTia.BasicElements.Items;
using GalvoTia.Interfaces.Collections;
using GalvoTia.Interfaces.Items;
using GalvoTia.Utilities.Exceptions;
using GalvoTia.Utilities.Other;
using Jayrock.Json;

namespace GalvoTia.WSA.WSATests
{
    /// <summary>
    /// Tests of the translation from server replies to the client's objects; they need no server.
    /// </summary>
    [TestFixture]
    public class WSAUtilsTests
    {
        /// <summary>
        /// A get_changed_meetings reply: one meeting, one removed meeting and one entry with no
        /// meeting id, which is skipped. Single quotes stand for double quotes.
        /// </summary>
        private const string CHANGED_MEETINGS_REPLY = @"{'replytype': 'full', 'bookmark': 'b1', 'firsttime': '201003010000',
            'meetings': [
                {'meetingid': 'm1', 'title': 'Review', 'status': 'v', 'duration': 60, 'changecount': 3,
                 'createtime': '201002201000', 'confirmedtime': '201003041500',
                 'times': [['201003041500', 60], ['201003051500', 60]],
                 'location': {'comment': 'Room 1', 'city': 'Haifa', 'country': 'IL'},
                 'attendees': [
                    {'userid': 'u1', 'firstname': 'Olga', 'lastname': 'Org', 'email': 'olga@example.com',
                     'authorization': 'o', 'attendee': 'r', 'availability': [['201003041500', 'v'], ['201003051500', 'v']]},
                    {'userid': 'u2', 'firstname': 'Bob', 'lastname': 'Req', 'email': 'Bob@Example.com', 'calendarid': 'cal-bob',
                     'authorization': '-', 'attendee': 'r', 'availability': [['201003041500', 'v'], ['201003051500', 'x']]},
                    {'userid': 'u3', 'firstname': 'Ann', 'email': 'ann@example.com',
                     'authorization': '-', 'attendee': 'o', 'availability': [['201003041500', 'p']]}]},
                {'changetype': 'd', 'id': 'm2'},
                {'title': 'no id'}]}";

        [Test]
        public void GetMeetingsInfoFromServerDetails()
        {
            JsonObject reply = new JsonObject();
            // Replace turns the single quotes into the double quotes that JSON requires.
            reply.Import(new JsonTextReader(new StringReader(CHANGED_MEETINGS_REPLY.Replace('\'', '"'))));
            ArrayList removedMeetingIds;
            IServerMeetingsCollection meetings = WSAMeetingUtils.GetMeetingsInfoFromServerDetails(
                reply["meetings"] as JsonArray, new string[] { "bob@example.com" }, out removedMeetingIds);

            // Of the three entries only m1 becomes a meeting. The entry with changetype d adds
            // only its id here.
            Assert.AreEqual(new object[] { "m2" }, removedMeetingIds.ToArray());
            Assert.AreEqual(1, meetings.Count);
            ServerMeeting meeting = (ServerMeeting) meetings.ToArray()[0];
            Assert.AreEqual("m1", meeting.Id);
            Assert.AreEqual("Review", meeting.Title);
            Assert.AreEqual(eMeetingStatus.Confirmed, meeting.Status);
            Assert.AreEqual(3, meeting.ChangeCount);
            // Server times are yyyyMMddHHmm in UTC, so 201002201000 is 20 February 2010, 10:00.
            Assert.AreEqual(new UTCDateTime(2010, 2, 20, 10, 0, 0, 0), meeting.Creation);
            Assert.AreEqual(new TimeSlot(new UTCDateTime(2010, 3, 4, 15, 0, 0, 0), TimeSpan.FromMinutes(60)), meeting.ConfirmedTimeSlot);
            // Each [start, minutes] pair in times becomes one slot, in reply order.
            Assert.AreEqual(new TimeSlot[] { new TimeSlot(new UTCDateTime(2010, 3, 4, 15, 0, 0, 0), TimeSpan.FromMinutes(60)),
                                             new TimeSlot(new UTCDateTime(2010, 3, 5, 15, 0, 0, 0), TimeSpan.FromMinutes(60)) }, meeting.TimeSlots);
            // The current user's attendee entry gives the calendar id, and the confirmed slot the user's status.
            Assert.AreEqual("cal-bob", meeting.CalendarId);
            // The status comes from u2's availability at 201003041500, which is 'v', expected as
            // Available.
            Assert.AreEqual(eMeetingTimeSlotStatus.Available, ((MeetingTimeSlot) meeting.ConfirmedTimeSlot).Status);
            // The location's comment becomes its name.
            Assert.AreEqual("Room 1", meeting.Location.Name);
            Assert.AreEqual("Haifa", meeting.Location.City);

            // u1 has authorization 'o', and its name is firstname and lastname joined by a space.
            Assert.AreEqual("Olga Org", meeting.Organizer.Name);
            Assert.AreEqual(eAuthorizationLevel.Organizer, meeting.Organizer.AuthLevel);
            // u1's entry also has attendee 'r', yet only u2 is counted here, so the organizer is
            // kept apart from the required attendees.
            Assert.AreEqual(1, meeting.RequiredAttendees.Count);
            MeetingContact bob = (MeetingContact) First(meeting.RequiredAttendees);
            Assert.AreEqual("u2", bob.Id);
            Assert.AreEqual("Bob@Example.com", bob.EmailAddresses.DefaultEmailAddress.Address);
            // Statuses follow the meeting's times: 'v' gives Available and 'x' gives Busy.
            Assert.AreEqual(new eMeetingTimeSlotStatus[] { eMeetingTimeSlotStatus.Available, eMeetingTimeSlotStatus.Busy }, Statuses(bob));
            Assert.AreEqual(1, meeting.OptionalAttendees.Count);
            MeetingContact ann = (MeetingContact) First(meeting.OptionalAttendees);
            // With no lastname, the name is the first name alone, with no trailing space.
            Assert.AreEqual("Ann", ann.Name);
            // A time the attendee gave no status for stays Unknown.
            Assert.AreEqual(new eMeetingTimeSlotStatus[] { eMeetingTimeSlotStatus.Tentative, eMeetingTimeSlotStatus.Unknown }, Statuses(ann));
            // Bob's and Ann's first slots have the same time but not the same status.
            Assert.AreNotEqual(First(bob.MeetingTimeSlotsCollection), First(ann.MeetingTimeSlotsCollection));
        }

        /// <summary>
        /// The current user attends both meetings: the first has no times, the second gives no
        /// availability for the user. Neither is dropped.
        /// </summary>
        [Test]
        public void GetMeetingsInfoFromServerDetailsWithoutTimesOrAvailability()
        {
            JsonObject reply = new JsonObject();
            reply.Import(new JsonTextReader(new StringReader(@"{'meetings': [
                {'meetingid': 'm3', 'attendees': [{'email': 'bob@example.com', 'attendee': 'r', 'availability': [['201003041500', 'v']]}]},
                {'meetingid': 'm4', 'duration': 60, 'confirmedtime': '201003041500', 'times': [['201003041500', 60]],
                 'attendees': [{'email': 'bob@example.com', 'attendee': 'r'}]}]}".Replace('\'', '"'))));
            ArrayList removedMeetingIds;
            // These attendee entries carry only email, attendee and sometimes availability, with
            // no userid, names or authorization.
            IServerMeetingsCollection meetings = WSAMeetingUtils.GetMeetingsInfoFromServerDetails(
                reply["meetings"] as JsonArray, new string[] { "bob@example.com" }, out removedMeetingIds);

            // The ids are compared as an ordered array, so the meetings must also keep the reply's
            // order.
            Assert.AreEqual(new string[] { "m3", "m4" }, Array.ConvertAll(meetings.ToArray(), delegate(object m) { return ((ServerMeeting) m).Id; }));
        }

        [Test]
        public void ConvertServerTimeToDateTime()
        {
            // Twelve digits are read as yyyyMMddHHmm, and fourteen add seconds. DateTime equality
            // ignores Kind, so only the time is checked.
            Assert.AreEqual(new DateTime(2010, 3, 4, 15, 30, 0), WSAUtils.ConvertServerTimeToDateTime("201003041530"));
            Assert.AreEqual(new DateTime(2010, 3, 4, 15, 30, 45), WSAUtils.ConvertServerTimeToDateTime("20100304153045"));
        }

        /// <summary>
        /// Empty, too short and out-of-range strings all give DateTime.MinValue.
        /// </summary>
        [Test]
        public void ConvertServerTimeToDateTimeWithBadStrings()
        {
            Assert.AreEqual(DateTime.MinValue, WSAUtils.ConvertServerTimeToDateTime(""));
            // Ten digits are too few to include the minutes.
            Assert.AreEqual(DateTime.MinValue, WSAUtils.ConvertServerTimeToDateTime("2010030415"));
            // Month 13 is out of range.
            Assert.AreEqual(DateTime.MinValue, WSAUtils.ConvertServerTimeToDateTime("201013041530"));
        }

        [Test]
        public void GetAssociatedExceptionMapsServerCodes()
        {
            // IsInstanceOf also passes when the object is of a type derived from the named one.
            Assert.IsInstanceOf<LoginFailedException>(WSAUtils.GetAssociatedException(new GeneralServerException(313, "login failed")));
            Assert.IsInstanceOf<InvalidParametersException>(WSAUtils.GetAssociatedException(new GeneralServerException(101, "malformed parameter")));
            Assert.IsInstanceOf<NotExistsException>(WSAUtils.GetAssociatedException(new GeneralServerException(312, "unknown meeting")));
        }

        [Test]
        public void GetAssociatedExceptionKeepsUnhandledCode()
        {
            GeneralServerException e = new GeneralServerException(209, "should not happen");
            // AreSame requires the very same object back when a code has no mapping.
            Assert.AreSame(e, WSAUtils.GetAssociatedException(e));
        }

        [Test]
        public void GetAssociatedExceptionMapsWebExceptions()
        {
            // The two WebExceptions differ only in their message, so the 407 must be recognised
            // from the message text.
            Assert.IsInstanceOf<ProxyAuthenticationException>(WSAUtils.GetAssociatedException(new WebException("(407) Proxy Authentication Required")));
            Assert.IsInstanceOf<CommunicationException>(WSAUtils.GetAssociatedException(new WebException("Connection refused")));
        }

        /// <summary>
        /// Returns the first item the enumeration yields, or null if it yields none.
        /// </summary>
        private static object First(IEnumerable items)
        {
            foreach (object item in items)
                return item;
            return null;
        }

        private static eMeetingTimeSlotStatus[] Statuses(MeetingContact contact)
        {
            ArrayList statuses = new ArrayList();
            foreach (MeetingTimeSlot slot in contact.MeetingTimeSlotsCollection)
                statuses.Add(slot.Status);
            // ToArray with the enum type builds an eMeetingTimeSlotStatus[] rather than an
            // object[], which the cast needs. The typed array lets AreEqual compare item by item.
            return (eMeetingTimeSlotStatus[]) statuses.ToArray(typeof(eMeetingTimeSlotStatus));
        }
    }
}
