/*
 * Exercises the web service agent against a live server with NUnit. The fixture setup fetches the
 * agent singleton, logs in a fixed test user with a SHA-1 hashed password and stores the session
 * id on the agent. Most tests then read or change that user's meetings through that session, and
 * the teardown logs out. Results therefore depend on the server's data, such as at least one
 * meeting existing and one being in New status.
 */
using System;
using System.Collections;
using NUnit.Framework;
using GalvoTia.BasicElements.Collections;
using GalvoTia.BasicElements.Items;
using GalvoTia.Interfaces.Collections;
using GalvoTia.Interfaces.Items;
using GalvoTia.Utilities.Configuration;
using GalvoTia.Utilities.Exceptions;
using GalvoTia.Utilities.Other;

namespace GalvoTia.WSA.WSATests
{
    [TestFixture]
    public class WSATests
    {
        private TBWSAgent wsa;
        private const string TEST_USER = "test@sample.example";
        private const string TEST_PSWD = "test";
        private string _shaPswd;

        [TestFixtureSetUp]
        public void TestFixtureSetUp()
        {
            wsa = TBWSAgent.Instance;
            _shaPswd = SecurityUtils.Sha1Encode(TEST_PSWD);
            string sessionId, userId;
            // The user id returned here is not used by any test.
            wsa.Login(TEST_USER, _shaPswd, "0", out sessionId, out userId);
            // Later tests call the agent without logging in, so they depend on this stored
            // session.
            wsa.SessionId = sessionId;
        }

        [Test]
        public void GetChangedMeetings()
        {
            ArrayList deletedMeetingIDsList;
            IServerMeetingsCollection changedMeetings;
            // Only checks that a collection comes back; the printed count and the deleted-ids list
            // are not asserted.
            wsa.GetChangedMeetings(false, out changedMeetings, wsa.UserEmails, out deletedMeetingIDsList);
            Console.WriteLine(((IBaseMeetingsCollection) changedMeetings).Count);
            Assert.IsNotNull(changedMeetings);
        }

        /// <summary>
        /// Passes only if Login throws LoginFailedException for the unknown account; the session
        /// assignment is reached only when it does not throw.
        /// </summary>
        [Test, ExpectedException(typeof(LoginFailedException))]
        public void LoginFailure()
        {
            wsa = TBWSAgent.Instance;
            string shaPswd = SecurityUtils.Sha1Encode("fakepassword");
            string sessionId, userId;
            wsa.Login("111@testdomain.example", shaPswd, "0", out sessionId, out userId);
            wsa.SessionId = sessionId;
        }

        /// <summary>
        /// Passes if any call in the body throws InvalidParametersException, whether the login with
        /// a fake account or the fetch with change count 33 and id "sdfs"; Logout runs only if
        /// nothing throws.
        /// </summary>
        [Test, ExpectedException(typeof(InvalidParametersException))]
        public void GetUpdatedMeetingWithBadId()
        {
            wsa = TBWSAgent.Instance;
            string sessionId, userId;
            string _shaPswd = SecurityUtils.Sha1Encode("fakepassword");
            wsa.Login("fakeuser@testdomain.example", _shaPswd, "0", out sessionId, out userId);
            wsa.SessionId = sessionId;
            ServerMeeting serverMeeting;
            wsa.GetUpdatedMeeting(33, "sdfs", wsa.UserEmails, out serverMeeting);
            wsa.Logout();
        }


        [Test]
        public void GetUpdatedMeeting()
        {
            IServerMeetingsCollection changedMeetings;
            wsa.GetAllMeetings(wsa.UserEmails, out changedMeetings);
            // Needs at least one meeting, otherwise indexing the empty array throws.
            string id = ((IBaseMeeting) changedMeetings.ToArray()[0]).Id;
            ServerMeeting serverMeeting;
            // The fetch with change count 0 returns the meeting. Fetching again with its
            // ChangeCount is expected to yield null, meaning nothing changed since that count.
            wsa.GetUpdatedMeeting(0, id, wsa.UserEmails, out serverMeeting);
            wsa.GetUpdatedMeeting(serverMeeting.ChangeCount, id, wsa.UserEmails, out serverMeeting);
            Assert.IsNull(serverMeeting);
        }

        [Test]
        public void TestTimeStatusModify()
        {
            IServerMeetingsCollection meetings;
            wsa.GetAllMeetings(wsa.UserEmails, out meetings);
            ServerMeeting mtng = null;
            foreach (ServerMeeting meeting in meetings)
            {
                if (meeting.Status == eMeetingStatus.New)
                {
                    mtng = meeting;
                    break;
                }
            }

            // If no meeting is in New status, mtng is still null here and this loop throws
            // NullReferenceException.
            foreach (MeetingTimeSlot mtmslot in mtng.Organizer.MeetingTimeSlotsCollection)
            {
                // Flips the organizer's slots: Recommended becomes Interested, Interested and
                // Proposed become Recommended, and any other status stays as it is.
                if (mtmslot.Status == eMeetingTimeSlotStatus.Recommended)
                {
                    mtmslot.Status = eMeetingTimeSlotStatus.Interested;
                }
                else if (mtmslot.Status == eMeetingTimeSlotStatus.Interested)
                {
                    mtmslot.Status = eMeetingTimeSlotStatus.Recommended;
                }
                else if (mtmslot.Status == eMeetingTimeSlotStatus.Proposed)
                {
                    mtmslot.Status = eMeetingTimeSlotStatus.Recommended;
                }
            }
            // The cast makes no copy: expected is the collection just modified, so it holds the
            // new statuses that are sent and then compared with a fresh fetch.
            MeetingTimeSlotsCollection expected = (MeetingTimeSlotsCollection) mtng.Organizer.MeetingTimeSlotsCollection;
            wsa.TimesStatusModify(((IContact) mtng.Organizer).EmailAddresses.DefaultEmailAddress.Address, ((BaseMeeting) mtng).Id, mtng.Organizer.MeetingTimeSlotsCollection);
            ServerMeeting xMtng;
            wsa.GetUpdatedMeeting(0, ((BaseMeeting) mtng).Id, wsa.UserEmails, out xMtng);

            Assert.AreEqual(expected, xMtng.Organizer.MeetingTimeSlotsCollection);
        }

        [Test]
        public void TestZValidSessionId()
        {
            // Replaces the fixture's session with one for the credentials in the current user
            // settings; tests that run afterwards and the teardown use this session.
            wsa.Logout();
            string sessionId, userId;
            string _shaPswd = SecurityUtils.Sha1Encode(CurrentUserSettings.Instance.CurrentUserSettingsData.ServerPassword);
            wsa.Login(CurrentUserSettings.Instance.CurrentUserSettingsData.ServerUserName, _shaPswd, "0", out sessionId, out userId);
            wsa.SessionId = sessionId;
            Assert.IsTrue(wsa.IsSessionValid(sessionId));
        }

        [Test]
        public void TestInvalidSessionId()
        {
            // An arbitrary string must be reported as invalid; an exception here would fail the
            // test.
            Assert.IsFalse(wsa.IsSessionValid("stamstring"));
        }

        /// <summary>
        /// Ignored by NUnit. It shifts the start day of each slot of the first changed meeting by
        /// one, and expected aliases mtng.TimeSlots, so it holds the shifted times.
        /// </summary>
        [Test, Ignore]
        public void TestMeetingModifyTimes()
        {
            ArrayList deletedMeetingIDsList;
            IServerMeetingsCollection changedMeetings;
            ServerMeeting mtng = null;
            wsa.GetChangedMeetings(false, out changedMeetings, wsa.UserEmails, out deletedMeetingIDsList);
            foreach (ServerMeeting meeting in changedMeetings)
            {
                mtng = meeting;
                break;
            }
            ServerMeeting meetin;
            wsa.GetUpdatedMeeting(0, ((BaseMeeting) mtng).Id, wsa.UserEmails, out meetin);
            foreach (TimeSlot mtmslot in mtng.TimeSlots)
            {
                mtmslot.Start = new UTCDateTime(mtmslot.Start.Year, mtmslot.Start.Month,
                                                mtmslot.Start.Day + 1,
                                                mtmslot.Start.Hour, mtmslot.Start.Minute,
                                                mtmslot.Start.Second, mtmslot.Start.Millisecond);
            }

            TimeSlotsCollection expected = (TimeSlotsCollection) mtng.TimeSlots;

            ServerMeeting newMtng;
            wsa.GetUpdatedMeeting(0, ((BaseMeeting) mtng).Id, wsa.UserEmails, out newMtng);
            Assert.AreEqual(expected, newMtng.TimeSlots);
        }


        [TestFixtureTearDown]
        public void TestTearDown()
        {
            // Logs out whichever session the agent holds last, which may be the one set by
            // TestZValidSessionId.
            wsa.Logout();
        }
    }
}
