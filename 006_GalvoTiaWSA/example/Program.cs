using System;
using GalvoTia.BasicElements.Items;
using GalvoTia.Interfaces.Collections;
using GalvoTia.Utilities.Other;

namespace GalvoTia.WSA.Example
{
    /// <summary>
    /// Example of the WSA library: logs in to the server named by the tb_server_url setting,
    /// prints what the server knows of the user and the availability of a nick, and logs out.
    /// </summary>
    public class Program
    {
        private const string TIME_FORMAT = "yyyy-MM-dd HH:mm";

        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: WSAExample.exe <email> <password> <nick>");
                return 1;
            }

            // UserEmails and MyLinkUrl ask about the user named by the server_user_name setting,
            // so it must name the user who logs in.
            RegistryManager.Instance.SetValue(RegistryManager.eCategory.CurrentUser,
                RegistryManager.REGISTRY_PATH_SOFTWARE_GALVOTIA, "server_user_name", args[0]);

            TBWSAgent wsa = TBWSAgent.Instance;
            string sessionId, userId;
            wsa.Login(args[0], SecurityUtils.Sha1Encode(args[1]), "0", out sessionId, out userId);
            wsa.SessionId = sessionId;

            string apiVersion;
            wsa.GetAPIVersion(out apiVersion);
            Console.WriteLine("API version: " + apiVersion);
            string[] emails = wsa.UserEmails;
            Console.WriteLine("E-mails: " + string.Join(", ", emails));
            Console.WriteLine("My link: " + wsa.MyLinkUrl);
            Console.WriteLine("Public sharing: " + (wsa.IsPublicSharingEnabled ? "on" : "off"));

            IServerMeetingsCollection meetings;
            wsa.GetAllMeetings(emails, out meetings);
            foreach (ServerMeeting meeting in meetings)
            {
                PrintMeeting(meeting);
            }

            eFreeBusyStatus freeBusyStatus;
            int minutesUntilChange;
            wsa.GetAvailabilityForUser(args[2], "127.0.0.1", "0", out freeBusyStatus, out minutesUntilChange);
            Console.WriteLine("{0} is {1} for the next {2} minute(s)", args[2], freeBusyStatus, minutesUntilChange);

            wsa.Logout();
            return 0;
        }

        /// <summary>
        /// Prints the meeting's title and status, its times (UTC) and each attendee's status for
        /// each time.
        /// </summary>
        private static void PrintMeeting(ServerMeeting meeting)
        {
            Console.WriteLine("Meeting {0}: {1} ({2}, {3} minutes)", meeting.Id, meeting.Title, meeting.Status, meeting.Duration);
            if (meeting.ConfirmedTimeSlot != null)
            {
                Console.WriteLine("  confirmed for " + ((TimeSlot) meeting.ConfirmedTimeSlot).Start.ToString(TIME_FORMAT));
            }
            Console.Write("  times:");
            foreach (TimeSlot slot in meeting.TimeSlots)
            {
                Console.Write(" " + slot.Start.ToString(TIME_FORMAT) + ";");
            }
            Console.WriteLine();

            PrintAttendee("organizer", meeting.Organizer);
            foreach (MeetingContact attendee in meeting.RequiredAttendees)
            {
                PrintAttendee("required", attendee);
            }
            foreach (MeetingContact attendee in meeting.OptionalAttendees)
            {
                PrintAttendee("optional", attendee);
            }
        }

        private static void PrintAttendee(string role, MeetingContact contact)
        {
            Console.Write("  {0} {1} <{2}>:", role, contact.Name, contact.EmailAddresses.DefaultEmailAddress.Address);
            foreach (MeetingTimeSlot slot in contact.MeetingTimeSlotsCollection)
            {
                Console.Write(" " + slot.Status);
            }
            Console.WriteLine();
        }
    }
}
