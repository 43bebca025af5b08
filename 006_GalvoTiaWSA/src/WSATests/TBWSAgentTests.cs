using System;
using System.Collections;
using System.Threading;
using NUnit.Framework;
using GalvoTia.BasicElements.Items;
using GalvoTia.Interfaces.Collections;
using GalvoTia.Interfaces.Items;
using GalvoTia.Utilities.Configuration;
using GalvoTia.Utilities.Exceptions;
using GalvoTia.Utilities.Other;
using Jayrock.Json;

namespace GalvoTia.WSA.WSATests
{
    /// <summary>
    /// The TBWSAgent jobs WSATests leaves out, against the server stand-in (stubs/server and its
    /// data.json). Runs before WSATests, which logs in again for itself.
    /// </summary>
    [TestFixture]
    public class TBWSAgentTests
    {
        private TBWSAgent wsa;
        private string _sessionId;
        private const string TEST_USER = "test@sample.example";
        private const string TEST_PSWD = "test";

        /// <summary>
        /// With no cache days a newly built agent's sync window starts today, so only the
        /// server's firsttime can move it back.
        /// </summary>
        [TestFixtureSetUp]
        public void TestFixtureSetUp()
        {
            CurrentUserSettings.Instance.CurrentUserSettingsData.ConnectorCacheDays = 0;
            wsa = TBWSAgent.Instance;
        }

        [SetUp]
        public void SetUp()
        {
            Login(TEST_USER, TEST_PSWD);
        }

        private void Login(string email, string password)
        {
            string userId;
            wsa.Login(email, SecurityUtils.Sha1Encode(password), "0", out _sessionId, out userId);
            wsa.SessionId = _sessionId;
        }

        [Test]
        public void GetAPIVersion()
        {
            string apiVersion;
            wsa.GetAPIVersion(out apiVersion);
            Assert.AreEqual("5", apiVersion);
        }

        /// <summary>
        /// Nick "test" attends a meeting confirmed from 2000 to 2100; "fakeuser" has no confirmed
        /// meeting now.
        /// </summary>
        [Test]
        public void GetAvailabilityForUser()
        {
            eFreeBusyStatus status;
            int minutesUntilChange;
            wsa.GetAvailabilityForUser("test", "127.0.0.1", "0", out status, out minutesUntilChange);
            Assert.AreEqual(eFreeBusyStatus.Busy, status);
            wsa.GetAvailabilityForUser("fakeuser", "127.0.0.1", "0", out status, out minutesUntilChange);
            Assert.AreEqual(eFreeBusyStatus.Free, status);
        }

        [Test, ExpectedException(typeof(NotExistsException))]
        public void GetAvailabilityForUnknownNick()
        {
            eFreeBusyStatus status;
            int minutesUntilChange;
            wsa.GetAvailabilityForUser("nosuchnick", "127.0.0.1", "0", out status, out minutesUntilChange);
        }

        /// <summary>
        /// The test user's publish flags are 3 (public sharing on), fakeuser's are 1.
        /// </summary>
        [Test]
        public void PublishInformation()
        {
            string publishURL;
            Assert.AreEqual(3, wsa.GetPublishInformation(out publishURL));
            Assert.AreEqual("https://galvotia.example/free/test", publishURL);
            Assert.IsTrue(wsa.IsPublicSharingEnabled);
            Login("fakeuser@testdomain.example", "fakepassword");
            Assert.IsFalse(wsa.IsPublicSharingEnabled);
        }

        /// <summary>
        /// The properties are sent asynchronously; once the callback ran they are among the
        /// name/value pairs of the user's info.
        /// </summary>
        [Test]
        public void ReportUserProperties()
        {
            ManualResetEvent sent = new ManualResetEvent(false);
            wsa.ReportUserProperties("Debian", "4.8", "none", delegate { sent.Set(); }, null);
            Assert.IsTrue(sent.WaitOne(10000));

            Hashtable info = new Hashtable();
            foreach (JsonArray pair in JsonClient.Instance.user_get_info(_sessionId, TEST_USER))
            {
                info[pair[0]] = pair[1];
            }
            Assert.AreEqual("Debian", info["lgw_os_version"]);
            Assert.AreEqual("4.8", info["lgw_dotnet_version"]);
            Assert.AreEqual("none", info["lgw_ol_version"]);
        }

        [Test]
        public void LogUninstallQuestions()
        {
            Assert.AreEqual("ok", wsa.LogUninstallQuestions("127.0.0.1", "1", "0", "testing", "none"));
        }

        /// <summary>
        /// The stand-in's firsttime is 30 days back. Sending the test user's statuses for meeting
        /// 1002 unchanged still changes the meeting, so the next partial sync lists just it.
        /// </summary>
        [Test]
        public void PartialSyncAfterTimesStatusModify()
        {
            IServerMeetingsCollection meetings;
            ArrayList removedMeetingIds;
            string[] emails = wsa.UserEmails;
            Assert.IsFalse(wsa.GetChangedMeetings(true, out meetings, emails, out removedMeetingIds));
            Assert.IsTrue(wsa.IsTimeInSyncTimeRange(DateTime.Now.AddDays(-29)));
            Assert.IsFalse(wsa.IsTimeInSyncTimeRange(DateTime.Now.AddDays(-31)));

            foreach (ServerMeeting meeting in meetings)
            {
                if (meeting.Id == "1002")
                {
                    wsa.TimesStatusModify(TEST_USER, meeting.Id, meeting.Organizer.MeetingTimeSlotsCollection);
                }
            }

            Assert.IsTrue(wsa.GetChangedMeetings(false, out meetings, emails, out removedMeetingIds));
            Assert.AreEqual(1, meetings.Count);
            Assert.AreEqual("1002", ((IBaseMeeting) meetings.ToArray()[0]).Id);
            Assert.AreEqual(0, removedMeetingIds.Count);
        }

        [Test, ExpectedException(typeof(EmailNotVerifiedException))]
        public void LoginEmailNotVerified()
        {
            Login("unverified@sample.example", "unverified");
        }
    }
}
