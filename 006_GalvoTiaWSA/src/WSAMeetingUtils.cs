/*
 * Turns JSON meeting data from web service responses into ServerMeeting objects, and maps status
 * codes in both directions. GetMeetingsInfoFromServerDetails walks an array of changes, sends
 * deleted entries to a list of ids and passes the rest to GetMeetingFromServerDetails. That method
 * reads the scalar fields, builds the confirmed slot and calls GetAttendeesInfoAndCalendarId.
 * GetAttendeesInfoAndCalendarId runs GetContact on each attendee to build contacts and sorts them
 * into organizer, required and optional. It also takes the calendar id and confirmed slot from the
 * entry whose email matches the current user. The string constants are the JSON keys and
 * one-letter status codes these methods share.
 */
using System;
using System.Collections;
using Jayrock.Json;
using GalvoTia.Utilities.Logger;
using GalvoTia.Interfaces.Items;
using GalvoTia.Utilities.Other;
using GalvoTia.BasicElements.Items;
using GalvoTia.BasicElements.Collections;
using GalvoTia.Interfaces.Collections;

namespace GalvoTia.WSA
{
	internal class WSAMeetingUtils
	{
		#region *** ATTRIBUTES ***
		
		#region General
		/// <summary>
		/// Source name passed to every Logger call in this class.
		/// </summary>
		private static readonly ClassName _className = new ClassName("WSA.WSAMeetingUtils");

		/// <summary>
		/// Key names for the service's JSON objects; the methods below check Contains before
		/// indexing, so an absent key yields a default value rather than a failed lookup.
		/// </summary>
		protected internal const string FULL = "full";
		protected internal const string REPLYTYPE = "replytype";
		protected internal const string MEETINGS = "meetings";
		protected internal const string BOOKMARK = "bookmark";
		protected internal const string SYNCTIME = "firsttime";
		/// <summary>
		/// Private key whose value classifies an entry in a change list; only the deleted code is
		/// tested for.
		/// </summary>
		private const string CHANGE_TYPE = "changetype";
		#endregion General

		#region Meetings
		protected internal const string DESCRIPTION = "description";
		protected internal const string DURATION = "duration";
		protected internal const string ORGANIZER = "organizer";
		protected internal const string ORGANIZER_NAME = "organizername";
		protected internal const string ATTENDEES = "attendees";
		protected internal const string MEETINGID = "meetingid";
		protected internal const string ID = "id";
		protected internal const string TITLE = "title";
		protected internal const string SUBJECT = "subject";
		protected internal const string LOCATION = "location";
		protected internal const string CONFIRMEDTIME = "confirmedtime";
		protected internal const string CREATETIME = "createtime";
		protected internal const string TIMES = "times";
		protected internal const string GROUPID = "groupid";
		protected internal const string STATUS = "status";
		protected internal const string CANCELLED = "cancelled";
		protected internal const string PASSWORD = "password";
		protected internal const string FQLINK = "fqlink";
		protected internal const string CHANGECOUNT = "changecount";
		protected internal const string CALENDARID = "calendarid";
		protected internal const string CALENDAROWNERNAME = "calendarownername";
		#endregion Meetings
		
		#region User Info
		/// <summary>
		/// Declared protected rather than protected internal, so these are visible to subclasses
		/// but not to the rest of the assembly.
		/// </summary>
		protected const string USERID = "userid";
		protected const string FIRSTNAME = "firstname";
		protected const string LASTNAME = "lastname";
		protected const string EMAIL = "email";
		protected const string AVAILABILITY = "availability";
		protected const string PHONES = "phones";
		protected internal const string ATTENDEE = "attendee";
		protected internal const string AUTHORIZATION = "authorization";
		protected internal const string EMAILADDRESSES = "emailaddresses";
		#endregion User Info

		#region Meeting Statuses
		
		/// <summary>
		/// One-letter status codes: MeetingStatusFromServerString compares them after trimming and
		/// lowercasing its input, and GetMeetingsInfoFromServerDetails reuses MEETING_DELETED as
		/// the change-type value for removals.
		/// </summary>
		protected internal const string MEETING_DELETED = "d";
		protected internal const string MEETING_PROPOSED = "p";
		protected internal const string MEETING_CONFIRMED = "v";
		protected internal const string MEETING_COMPLETED = "c";
		protected internal const string MEETING_DEADLOCKED = "#";
		protected internal const string MEETING_EXPIRED = "e";
		protected internal const string MEETING_NEEDS_CONFIRMATION = "n";
		protected internal const string MEETING_NEEDS_RSVP = "r";
		protected internal const string MEETING_CANCELED = "x";
		
		#endregion Meeting Statuses

		#region Bit Masks
		/// <summary>
		/// BITMASK_REQUIRED_DATA_FOR_MM should always include BITMASK_BASIC_DATA.	
		/// </summary>
		protected internal const int BITMASK_REQUIRED_DATA_FOR_MM = 913;

		protected internal const int BITMASK_BASIC_DATA = 1;

		protected internal const int BITMASK_ALL_INFO = 16383;

		protected internal const int BITMASK_REQUIRED_FOR_SYNC = 3035;
		#endregion Bit Masks

		#endregion *******************
		
		#region *** PUBLIC METHODS ***

		#region Translations

		protected internal static WSAUtils.eUserAttendanceType GetContact(JsonObject details, TimeSlotsCollection times, out MeetingContact user, out string calendarId) 
		{
			// Attendance defaults to Organizer when the entry has no attendee key.
			WSAUtils.eUserAttendanceType res = (details.Contains(WSAMeetingUtils.ATTENDEE)) ? WSAUtils.TranslateAttendenceFromServerString(details[WSAMeetingUtils.ATTENDEE] as string) : WSAUtils.eUserAttendanceType.Organizer;
			try 
			{
				MeetingTimeSlotsCollection timeSlotsCollection = null;
				JsonArray array;
				// The contact's slots have three outcomes: an absent key leaves the collection
				// null, an empty or non-array value gives a fresh collection built from the
				// meeting times, and a non-empty array is parsed together with its per-slot
				// statuses.
				if (details.Contains(WSAMeetingUtils.AVAILABILITY))
				{
					array = details[WSAMeetingUtils.AVAILABILITY] as JsonArray;
					if ( (array != null) && (array.Length > 0) )
					{
						timeSlotsCollection = WSAUtils.ExtractTimeSlotsWithStatusFromServerFormat(array, times);
					}
					else
					{
						timeSlotsCollection = new MeetingTimeSlotsCollection(times);
					}
				}
				
				// Missing keys become empty strings, but a present key whose value is not a string
				// becomes null through the as cast.
				string firstName = (details.Contains(WSAMeetingUtils.FIRSTNAME)) ? details[WSAMeetingUtils.FIRSTNAME] as string : string.Empty;
				string lastName = (details.Contains(WSAMeetingUtils.LASTNAME)) ? details[WSAMeetingUtils.LASTNAME] as string : string.Empty;
				string id = (details.Contains(WSAMeetingUtils.USERID)) ? details[WSAMeetingUtils.USERID] as string : string.Empty;
				string email = (details.Contains(WSAMeetingUtils.EMAIL)) ? details[WSAMeetingUtils.EMAIL] as string : string.Empty;
				eAuthorizationLevel authLevel = (details.Contains(WSAMeetingUtils.AUTHORIZATION)) ? WSAUtils.TranslateAuthorizationLevelFromServerString(details[WSAMeetingUtils.AUTHORIZATION] as string) : eAuthorizationLevel.None;
				string calendarOwner = (details.Contains(WSAMeetingUtils.CALENDAROWNERNAME)) ? details[WSAMeetingUtils.CALENDAROWNERNAME] as string : string.Empty;
				calendarId = (details.Contains(WSAMeetingUtils.CALENDARID)) ? details[WSAMeetingUtils.CALENDARID] as string : string.Empty;
				user = new MeetingContact(id, timeSlotsCollection);
				user.AuthLevel = authLevel;
				user.IsServerItem = true;
				user.FirstName = firstName;
				user.LastName = lastName;
				// Trim removes the joining space when one part is empty, e.g. first "Ann" and last
				// "" give "Ann".
				user.Name = (firstName + " " + lastName).Trim();
				// Of these values, only the owner name is guarded against null.
				user.Owner = calendarOwner == null ? String.Empty : calendarOwner;
				user.EmailAddresses.Add(new EmailAddress(email, eEmailAddressType.Business), true);
			}
			catch (Exception e) 
			{
				// The error is logged and rethrown, so one failing entry aborts the whole attendee
				// pass in the caller.
				Logger.LogException(_className, eLogLevel.ERROR, e);
				throw;
			}
			return res;
		}

		protected internal static void GetAttendeesInfoAndCalendarId (	JsonArray attendeesArray,
																																		TimeSlotsCollection times,
																																		ref ITimeSlot confirmedTimeSlot, 
																																		out MeetingContact organizer,
																																		out MeetingContactsCollection requiredAttendees,
																																		string[] currentUserEmails,
																																		out MeetingContactsCollection optionalAttendees,
																																		out string calendarId) 
		{
			// Outputs get their defaults first, so an empty array gives empty lists and a null
			// organizer, and calendarId stays empty when no attendee matches the current user.
			organizer = null;
			requiredAttendees = new MeetingContactsCollection();
			optionalAttendees = new MeetingContactsCollection();
			calendarId = string.Empty;
			try 
			{
				for (int i = 0; i < attendeesArray.Length; i++)
				{
					JsonObject attendee = attendeesArray[i] as JsonObject;
					MeetingContact user;
					string owner;
					// The out value named owner receives the attendee's calendar id key, not the
					// owner name stored on user.Owner.
					WSAUtils.eUserAttendanceType userAttType = GetContact(attendee, times, out user, out owner);
					foreach (IEmailAddress email in user.EmailAddresses) 
					{
						foreach (string e in currentUserEmails) 
						{
							// Emails match case-insensitively through ToLower; when several
							// attendees match, the last match's calendar id wins.
							if (email.Address.ToLower().Equals(e.ToLower())) 
							{
								calendarId = owner;
								// The confirmed slot is replaced by the matching user's own slot
								// object only when that user has a slot collection and the slot is
								// among the meeting times; the break leaves only the loop over
								// currentUserEmails, so the user's later addresses are still
								// checked.
								if (user.MeetingTimeSlotsCollection != null && times.Contains(confirmedTimeSlot))
								{
									confirmedTimeSlot = user.MeetingTimeSlotsCollection.Get(confirmedTimeSlot);
									// assumes that the meeting is on it's own calendar and not on another one
									break;
								}
							}
						}
					}

					// Organizer authorization wins over attendance type, so the organizer never
					// also lands in a list. An attendee typed Organizer without that authorization
					// is dropped. With several organizers, the last one is kept.
					if (user.AuthLevel == eAuthorizationLevel.Organizer)
					{
						organizer = user;
					}
					else if (userAttType == WSAUtils.eUserAttendanceType.Required)
					{
						requiredAttendees.Add(user);
					}
					else if (userAttType == WSAUtils.eUserAttendanceType.Optional) 
					{
						optionalAttendees.Add(user);
					}
				}
			}
			catch (Exception e) 
			{
				Logger.LogException(_className, eLogLevel.ERROR, e);
				throw;
			}

		}

		/// <summary>
		/// Converts a JsonObject (recieved from WS response) to a ServerMeeting object.
		/// </summary>
		/// <param name="details"></param>
		/// <returns></returns>
		protected internal static ServerMeeting GetMeetingFromServerDetails(JsonObject details, string[] currentUserEmails) 
		{
			// Returns null when the meeting id is missing or blank, or when building the meeting
			// throws; the field reads before the try sit outside its catch, so failures there
			// reach the caller.
			ServerMeeting m = null;

			string meetingId = (details.Contains(WSAMeetingUtils.MEETINGID)) ? details[WSAMeetingUtils.MEETINGID] as string : string.Empty;
			// These values are cast to JsonNumber, so the keys must hold numbers; absent keys give
			// 0.
			int duration = (details.Contains(WSAMeetingUtils.DURATION)) ? ((JsonNumber)details[WSAMeetingUtils.DURATION]).ToInt32() : 0;
			int changeCount = (details.Contains(WSAMeetingUtils.CHANGECOUNT)) ? ((JsonNumber)details[WSAMeetingUtils.CHANGECOUNT]).ToInt32() : 0;
			string title = (details.Contains(WSAMeetingUtils.TITLE)) ? details[WSAMeetingUtils.TITLE] as string : string.Empty;
			string description = (details.Contains(WSAMeetingUtils.DESCRIPTION)) ? details[WSAMeetingUtils.DESCRIPTION] as string : string.Empty;
			string link = (details.Contains(WSAMeetingUtils.FQLINK)) ? details[WSAMeetingUtils.FQLINK] as string : string.Empty;
			// A missing status becomes the enum's default value; a present one goes through
			// MeetingStatusFromServerString.
			eMeetingStatus status = (details.Contains(WSAMeetingUtils.STATUS)) ? WSAMeetingUtils.MeetingStatusFromServerString(details[WSAMeetingUtils.STATUS] as string) : default(eMeetingStatus);
			// Times are empty if the key is absent, since the attendee parsing later relies on this
			// collection.
			TimeSlotsCollection meetTimesColl = (details.Contains(WSAMeetingUtils.TIMES)) ? WSAUtils.GetMeetingTimesFromServerDetails(details[WSAMeetingUtils.TIMES] as JsonArray) : new TimeSlotsCollection(); // it is imperative that calendarId is known, else default will be used
			string calendarId;
			
			Location loc = (details.Contains(WSAMeetingUtils.LOCATION)) ? WSAUtils.GetLocationFromServerDetails(details[WSAMeetingUtils.LOCATION] as JsonObject) : null;
			
			UTCDateTime confirmTime = (details.Contains(WSAMeetingUtils.CONFIRMEDTIME)) ? WSAUtils.GetServerUTCDateTime(details[WSAMeetingUtils.CONFIRMEDTIME]) : null;
			// A missing confirmed time stays null, which later prevents a confirmed slot; a
			// missing creation time becomes UTCDateTime.MinValue.
			UTCDateTime creationTime = (details.Contains(WSAMeetingUtils.CREATETIME)) ? WSAUtils.GetServerUTCDateTime(details[WSAMeetingUtils.CREATETIME]) : UTCDateTime.MinValue;
			JsonArray attendees = (details.Contains(WSAMeetingUtils.ATTENDEES)) ? details[WSAMeetingUtils.ATTENDEES] as JsonArray : new JsonArray();
			try 
			{
				if ( (meetingId != null) && !meetingId.Trim().Equals(string.Empty) )
				{
					MeetingContact orgr;
					MeetingContactsCollection atts, optAtts;
					ITimeSlot confTS = null;
					//handle the confitrmed time slot
					if (confirmTime != null && duration > 0) 
					{	
						// Duration counts minutes: a duration of 45 gives TimeSpan(0, 45, 0), a
						// slot 45 minutes long starting at the confirmed time.
						confTS = new TimeSlot(confirmTime, new TimeSpan(0, duration, 0));
					}
					// get the meeting attendees
					GetAttendeesInfoAndCalendarId(attendees, meetTimesColl, ref confTS, out orgr, out atts, currentUserEmails, out optAtts, out calendarId);
					// create the actuial meeting object
					m = new ServerMeeting(meetingId, orgr);
					m.Creation = creationTime;
					// A confirmed status with no usable time leaves ConfirmedTimeSlot unset and
					// only logs an error.
					if (confTS != null)
						m.ConfirmedTimeSlot = confTS;
					else if (status == eMeetingStatus.Confirmed)
						// just for debugging
						Logger.LogError(_className, "Meeting is confirmed with illegal confirm parameters"); 
					foreach (MeetingContact attendee in atts) 
					{
						m.RequiredAttendees.Add(attendee);
					}
					foreach (MeetingContact optAtt in optAtts) 
					{
						m.OptionalAttendees.Add(optAtt);
					}
					if (loc != null)
					{
						m.Location = loc;
					}
					m.Duration = duration;
					m.Description = description;
					m.ChangeCount = changeCount;
					m.Status = status;
					m.Title = title;
					m.FullyQualifiedLink = link;
					if (meetTimesColl != null)
						foreach (TimeSlot time in meetTimesColl)
							m.TimeSlots.Add(time);
					// When no attendee email matched the current user, calendarId is still empty
					// and falls back to the literal "default".
					if (calendarId.Equals(string.Empty))
					{
						calendarId = "default";
					}
					m.CalendarId = calendarId;
					Logger.LogDebug(_className, "meeting created for meeting: {0} of calendar {1}", meetingId, calendarId);
				}
				else 
				{
					Logger.LogWarning(_className, "can not create meeting object without a valid meeting id - skipping");
				}
			}
			catch (Exception e) 
			{
				// Errors after the id check are logged and turned into null, which
				// GetMeetingsInfoFromServerDetails skips.
				Logger.LogException(_className, eLogLevel.ERROR, e);
				return null;
			}
			return m;
		}

		/// <summary>
		/// Converts a JsonArray (recieved from WS response) to a collection of server meetings
		/// and collects the ids of the meetings that were removed.
		/// </summary>
		/// <param name="meetings"></param>
		/// <returns></returns>
		protected internal static IServerMeetingsCollection GetMeetingsInfoFromServerDetails(JsonArray meetings, string[] currentUserEmails, out ArrayList removedMeetingIds)
		{
			// Deleted entries add only their raw id value to removedMeetingIds; other entries are
			// parsed and added unless parsing returns null.
			Logger.LogInfo(_className, "WSAMeetingUtils.GetMeetingsInfoFromServerDetails called.");
			Logger.LogFull(_className, " meetings: {0}", meetings);
			IServerMeetingsCollection m = new ServerMeetingsCollection();
			removedMeetingIds = new ArrayList();
			try 
			{
				for (int i = 0; i < meetings.Length; i++) 
				{
					JsonObject meeting = meetings[i] as JsonObject;
					// The change type must equal "d" exactly, with no trimming or case folding,
					// unlike status codes; a deleted entry without an id is logged and skipped.
					if (meeting.Contains(CHANGE_TYPE) && MEETING_DELETED.Equals(meeting[CHANGE_TYPE]))
					{
						if (meeting.Contains(ID))
						{
							removedMeetingIds.Add(meeting[ID]);
						}
						else
						{
							Logger.LogError(_className, "Meeting dues not contain ID.");
						}
					}
					else
					{
						ServerMeeting meet = WSAMeetingUtils.GetMeetingFromServerDetails(meeting, currentUserEmails);
						if (meet != null) 
						{
							Logger.LogDebug(_className, "Changed or added meeting id {0}", meet.Id);
							m.Add(meet);
						}
					}
				}
			}
			catch (Exception e) 
			{
				// On failure the meetings parsed so far are returned rather than an empty
				// collection, and removedMeetingIds keeps the ids already gathered.
				Logger.LogException(_className, eLogLevel.ERROR, e, "There was a problem creating the meetings from the server. Returning {0} meetings", m.Count);
				return m;
			}
			Logger.LogInfo(_className, "Returning {0} meetings.", m.Count);
			return m;
		}
		
		/// <summary>
		/// Translates the server to a local Meeting Status.
		/// </summary>
		protected internal static eMeetingStatus MeetingStatusFromServerString(string serverStatus) 
		{
			eMeetingStatus res;
			
			// serverStatus must not be null because Trim is called on it; for example " V "
			// becomes "v" and maps to Confirmed.
			string resServer = serverStatus.Trim().ToLower();
			
			if (resServer.Equals(WSAMeetingUtils.MEETING_CANCELED))
			{
				res = eMeetingStatus.Canceled;
			}
			else if (resServer.Equals(WSAMeetingUtils.MEETING_CONFIRMED))
			{
				res = eMeetingStatus.Confirmed;
			}
			else if (resServer.Equals(WSAMeetingUtils.MEETING_COMPLETED))
			{
				// Completed maps to Confirmed, and deadlocked, needs-confirmation, needs-RSVP and
				// expired all map to Proposed, so several server states collapse into one local
				// state.
				res = eMeetingStatus.Confirmed;
			}
			else if (resServer.Equals(WSAMeetingUtils.MEETING_PROPOSED))
			{
				res = eMeetingStatus.Proposed;
			}
			else if (resServer.Equals(WSAMeetingUtils.MEETING_DEADLOCKED))
			{
				res = eMeetingStatus.Proposed;
			}
			else if (resServer.Equals(WSAMeetingUtils.MEETING_NEEDS_CONFIRMATION))
			{
				res = eMeetingStatus.Proposed;
			}
			else if (resServer.Equals(WSAMeetingUtils.MEETING_NEEDS_RSVP))
			{
				res = eMeetingStatus.Proposed;
			}
			else if (resServer.Equals(WSAMeetingUtils.MEETING_EXPIRED))
			{
				res = eMeetingStatus.Proposed;
			}
			else
			{
				// Any other code, including the deleted code "d", is logged and treated as
				// Proposed.
				Logger.LogError(_className, "MeetingStatusFromServerString: unrecognizable server status - setting status to be proposed");
				res = eMeetingStatus.Proposed;
			}
			return res;
		}

		/// <summary>
		/// Translates a time slot status to the server's status string.
		/// </summary>
		/// <param name="status"></param>
		/// <returns></returns>
		public static string GetStatusAsServerString(eMeetingTimeSlotStatus status)
		{
			// Starting at "-" means statuses that reach the default branch also return "-" after
			// logging; Available, Tentative and Busy reuse the meeting codes "v", "p" and "x".
			string res = "-";
			switch ( status )
			{
				case eMeetingTimeSlotStatus.Available:
					res = WSAMeetingUtils.MEETING_CONFIRMED;
					break;
				case eMeetingTimeSlotStatus.Tentative:
					res = WSAMeetingUtils.MEETING_PROPOSED;
					break;
				case eMeetingTimeSlotStatus.Busy:
					res = WSAMeetingUtils.MEETING_CANCELED;
					break;
				case eMeetingTimeSlotStatus.Unknown:
					res = "-";
					break;
				default:
					Logger.LogError(_className, "GetStatusAsServerString: no translation for this status: " + status);
					break;
			}
			return res;
		}
		
		#endregion

		#endregion **********************
	}
}
