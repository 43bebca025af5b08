using System;
using System.Collections.Specialized;

using GalvoTia.Utilities.Other;
using GalvoTia.Utilities.Logger;
using GalvoTia.Utilities.Exceptions;
using GalvoTia.BasicElements.Items;
using GalvoTia.BasicElements.Collections;

using Jayrock.Json;

namespace GalvoTia.WSA
{
	/// <summary>
	/// Helper class that translate values from the objects model in the client to objects from 
	/// the server.
	/// </summary>
	internal class WSAUtils
	{
		/// <summary>
		/// The null string that identifies an emty TimeSlot or a void value.
		/// </summary>
		public const string NULL_STRING = @"000000000000";

		/// <summary>
		/// The required string that identifies a required attendee.
		/// </summary>
		public const string ATTENDENCE_REQUIRED = @"r";

		/// <summary>
		/// The optional string that identifies an optional attendee.
		/// </summary>
		public const string ATTENDENCE_OPTIONAL = @"o";

		/// <summary>
		/// The string that identifies a user who is not an attendee.
		/// </summary>
		public const string ATTENDENCE_NOT_ATTENDEE = @"-";

		/// <summary>
		/// The string indicating a normal session"
		/// </summary>
		internal protected const string USER_SESSION_NORMAL = @"a";

		/// <summary>
		/// The string indicating a limited session
		/// </summary>
		internal protected const string USER_SESSION_LIMITED = @"e";

		/// <summary>
		/// The index of the session string in the data returned from the server
		/// </summary>
		internal protected const int USER_SESSION_ARRAY_INDEX = 2;

		/// <summary>
		/// The login authorized attendee string
		/// </summary>
		public const string ATTENDEE_AUTHORIZATION_AUTHORIZED = "a";

		/// <summary>
		/// The login authorized organizer string
		/// </summary>
		public const string ATTENDEE_AUTHORIZATION_ORGANIZER = "o";

		/// <summary>
		/// The login non-authorized string
		/// </summary>
		public const string ATTENDEE_AUTHORIZATION_REGULAR = "-";

		/// <summary>
		/// The keyword for the location's comment in the server response format
		/// </summary>
		internal protected const string LOCATION_COMMENT = "comment";

		/// <summary>
		/// The keyword for the location's name in the server response format
		/// </summary>
		internal protected const string LOCATION_NAME = "name";

		/// <summary>
		/// The keyword for the location's city in the server response format
		/// </summary>
		internal protected const string LOCATION_CITY = "city";

		/// <summary>
		/// The keyword for the location's zip code in the server response format
		/// </summary>
		internal protected const string LOCATION_ZIP = "zip";

		/// <summary>
		/// The keyword for the location's state in the server response format
		/// </summary>
		internal protected const string LOCATION_STATE = "state";

		/// <summary>
		/// The keyword for the location's address in the server response format
		/// </summary>
		internal protected const string LOCATION_ADDRESS = "address";

		/// <summary>
		/// The keyword for the location's country in the server response format
		/// </summary>
		internal protected const string LOCATION_COUNTRY = "country";

		private static readonly ClassName _className = new ClassName("WSA.WSAUtils");

		/// <summary>
		/// Every member is static, so this private constructor keeps the class from being
		/// instantiated.
		/// </summary>
		private WSAUtils()
		{ }

		/// <summary>
		/// convert the server response object to a string. The value of the object sent to us from
		/// the server must be a boxed string
		/// </summary>
		/// <param name="value">the boxed server response</param>
		/// <returns>The string representing the server's response value, null otherwise</returns>
		public static string GetString(object value)
		{
			// The null object is considered valid in the server response
			if (value == null)
			{
				return null;
			}

			return value.ToString();
		}

		/// <summary>
		/// convert the server response object to a boolean success value. 
		/// The value of the object sent to us from
		/// the server must be a boxed int or null
		/// </summary>
		/// <param name="value">the boxed server response</param>
		/// <returns>The bool representing the server's response value, false otherwise</returns>
		public static bool GetBool(object value)
		{
			// The null object is considered valid in the server response as false
			if (value == null)
			{
				return false;
			}

			// Only a value that parses to exactly 1, boxed or as the string "1", counts as true.
			// 0, 2, -1 and unparsable text are all false.
			return (WSAUtils.GetInt(value) == 1);
		}

		/// <summary>
		/// convert the server response object to an integer value. 
		/// The value of the object sent to us from
		/// the server must be a boxed int
		/// </summary>
		/// <param name="value">the boxed server response</param>
		/// <returns>The Integer representing the server's response value, 0 otherwise</returns>
		public static int GetInt(object value)
		{
			int intResult = 0;
			try
			{
				// int.Parse(null) throws ArgumentNullException, which leaves the result at 0. A
				// value outside the int range throws OverflowException, which is not caught here
				// and reaches the caller.
				intResult = int.Parse(value != null ? value.ToString() : null);
			}
			catch (ArgumentNullException)
			{
				// It is possible that TBS returns null
				// by intialization intResult = 0
			}
			catch (FormatException e)
			{
				Logger.LogException(_className, eLogLevel.ERROR, e);
			}

			return intResult;
		}

		/// <summary>
		/// Convert a StringCollection to an array of objects, for call to the server
		/// </summary>
		/// <param name="TBObjects">The StringCollection to convert</param>
		/// <returns>The values in the StringCollection, as objects in an object array</returns>
		public static object[] GetStringCollectionAsObjectArray(StringCollection TBObjects)
		{
			object[] TBServerObjects = new object[TBObjects.Count];

			for (int i = 0; i < TBObjects.Count; i++)
			{
				// Null entries stay null in the output at the same index, so the array keeps the
				// length and order of the input.
				TBServerObjects[i] = (TBObjects[i] != null) ? TBObjects[i].ToString() : null;

				if (TBServerObjects[i] == null)
				{
					Logger.LogError(_className, "GetStringCollectionAsObjectArray: There was a problem creating this array. index = " + i);
				}
			}

			return TBServerObjects;
		}

		/// <summary>
		/// Create a Location object from the data we received from the server.
		/// </summary>
		/// <param name="details">The data returned from the server</param>
		/// <returns>The Location object</returns>
		protected internal static Location GetLocationFromServerDetails(JsonObject details)
		{
			Location location = null;

			// Get data from the server response
			string comment = details.Contains(WSAUtils.LOCATION_COMMENT) ? details[WSAUtils.LOCATION_COMMENT] as string : string.Empty;
			string address = details.Contains(WSAUtils.LOCATION_ADDRESS) ? details[WSAUtils.LOCATION_ADDRESS] as string : string.Empty;
			string city = details.Contains(WSAUtils.LOCATION_CITY) ? details[WSAUtils.LOCATION_CITY] as string : string.Empty;
			string country = details.Contains(WSAUtils.LOCATION_COUNTRY) ? details[WSAUtils.LOCATION_COUNTRY] as string : string.Empty;
			string zip = details.Contains(WSAUtils.LOCATION_ZIP) ? details[WSAUtils.LOCATION_ZIP] as string : string.Empty;
			string state = details.Contains(WSAUtils.LOCATION_STATE) ? details[WSAUtils.LOCATION_STATE] as string : string.Empty;

			// Create the location object
			try
			{
				// The comment doubles as the location's identifier and its name. A missing, empty
				// or non-string comment yields null even when other fields are present.
				if (comment != null && !comment.Equals(string.Empty))
				{
					location = new Location(comment);
					location.Name = comment;
					location.City = city;
					location.Country = country;
					location.PostalCode = zip;
					location.State = state;
					location.StreetAddress = address;
				}
			}
			catch (Exception)
			{
				Logger.LogError(_className, "GetLocationFromServerDetails: there was a problem creating the location");
			}

			// location comment will be null in case of empty location
			return location;
		}

		/// <summary>
		/// Convert the given array of times received from the server into the client object
		/// </summary>
		/// <param name="timesArray">The data returned from the server</param>
		/// <returns>a TimeSlotsCollection</returns>
		public static TimeSlotsCollection GetMeetingTimesFromServerDetails(JsonArray timesArray)
		{
			TimeSlotsCollection collection = new TimeSlotsCollection();

			for (int i = 0; i < timesArray.Length; i++)
			{
				try
				{
					// Get data from the server response and
					// create the time slot object using this data
					JsonArray timeSlotArray = timesArray[i] as JsonArray;
					UTCDateTime start = GetServerUTCDateTime(timeSlotArray[0]);
					int duration = GetInt(timeSlotArray[1]);
					// A zero, negative or unparsable duration (GetInt gives 0) drops the slot. A
					// duration of 90 gives a TimeSpan of 1 hour 30 minutes.
					if (duration > 0)
					{
						TimeSlot timeSlot = new TimeSlot(start, new TimeSpan(0, duration, 0)); // duration is in minutes - (hours, minutes, seconds)

						// Add the times slot the meeting object
						collection.Add(timeSlot);
					}
					else
					{
						// Timeslot contained illegal value for duration
						Logger.LogError(_className, "GetMeetingTimesFromServerDetails: meeting time slot contains illegal values");
					}
				}
				catch (Exception e)
				{
					Logger.LogException(_className, eLogLevel.ERROR, e);
				}
			}

			return collection;
		}

		/// <summary>
		/// Get a UTCDateTime class given a date time string from the server
		/// </summary>
		/// <param name="timeStamp">a time string received from the server</param>
		/// <returns>null if failed to convert string
		/// <code>UTCDateTime</code> if everything was okay</returns>
		public static UTCDateTime GetServerUTCDateTime(object timeStamp)
		{
			UTCDateTime UTCDate = null;
			try
			{
				string timeString;

				if (timeStamp == null)
				{
					timeString = string.Empty;
				}
				else if (timeStamp is string)
				{
					timeString = timeStamp.ToString();
				}
				else
				{
					// Any value that is neither null, a string nor a JsonArray makes this cast
					// yield null. The dereference then throws, and the catch returns null.
					timeString = (timeStamp as JsonArray)[0] as string;
				}

				DateTime dateTimeServer = WSAUtils.ConvertServerTimeToDateTime(timeString);

				// DateTime.MinValue is the failure value of ConvertServerTimeToDateTime. Empty or
				// unparsable input therefore returns null here instead of a date.
				if (dateTimeServer != DateTime.MinValue)
				{
					UTCDate = new UTCDateTime(dateTimeServer.Year, dateTimeServer.Month,
						dateTimeServer.Day, dateTimeServer.Hour, dateTimeServer.Minute,
						dateTimeServer.Second, dateTimeServer.Millisecond);
				}
			}
			catch (Exception exc)
			{
				Logger.LogException(_className, eLogLevel.ERROR, exc);
				return UTCDate;
			}

			return UTCDate;
		}

		/// <summary>
		/// Converts exceptions from the WebService to business exceptions
		/// that the client should expect and known by.
		/// </summary>
		/// <param name="e">Original exception</param>
		/// <returns>Business exception</returns>
		public static Exception GetAssociatedException(Exception e)
		{
			Logger.LogInfo(_className, "Entered WSAUtils.GetAssociatedException. e.GetType(): {0}, e: {1}", (e != null) ? e.GetType().ToString() : "NULL", (e != null) ? e.ToString() : "NULL"); 

			if (e is System.Net.WebException)
			{
				System.Net.WebException webExc = e as System.Net.WebException;
				// The text of the message is searched for "407" or "Proxy" to detect a proxy
				// authentication failure. Every other WebException becomes a
				// CommunicationException.
				if (webExc.Message.IndexOf("407") > -1 || webExc.Message.IndexOf("Proxy") > -1)
				{
					return new ProxyAuthenticationException(webExc.Message); 
				}
				else
				{
					return new CommunicationException("WebException", e);
				}
			}
			else if (e is GeneralServerException)
			{
				GeneralServerException WSAException = e as GeneralServerException;
				switch (WSAException.ErrorCode)
				{
					case 201:
						return new CommunicationException(WSAException.Message, WSAException);
					case 101:
					case 206:
					case 207:
					case 208:
						return new InvalidParametersException(WSAException.Message);
					case 312:
						return new NotExistsException(WSAException.Message);
					case 313:
					case 314:
					case 317:
						return new LoginFailedException(WSAException.Message);
					case 404:
						return new CommunicationException(WSAException.Message, WSAException);
					case 405:
					case 210:
						return new VersionNotSupported(WSAException.Message);
					case 406:
						return new UnsupportedCalendarException(WSAException.Message);
					case 209:
					case 315:
					case 316:
						// pass - should not happen.
						// pass to Logger and return the raw error
						break;
				}
				// Codes 209, 315 and 316 and any code not listed reach this point. They are logged
				// and the server exception is returned unchanged.
				Logger.LogException(_className, eLogLevel.ERROR, WSAException,
					"Error code was unhandled. It's better if you handle this error code " +
					"so we map all possible error codes from the TBS for future usage.");
				return WSAException;
			}

			Logger.LogException(_className, eLogLevel.ERROR, e);
			// Exceptions of any other type are logged and returned unchanged.
			return e;
		}

		/// <summary>
		/// Converts MeetingTimeSlotsCollection to the server time slot's format
		/// array of Server Time Slot, each of which is an array of 2 elements:
		/// 1. server time string
		/// 2. status string
		/// </summary>
		/// <param name="data"></param>
		/// <returns>Server Time Slot array</returns>
		public static object[] ConvertToServerTimeSlotFormat(MeetingTimeSlotsCollection data)
		{
			object[] serverTimeSlotArray = new object[data.Count];

			int i = 0;
			foreach (MeetingTimeSlot ts in data)
			{
				// Each entry is a two-element array of [start string, status string], in the order
				// the collection enumerates.
				object[] serverTimeSlot = new object[2];
				serverTimeSlot[0] = WSAUtils.UTCToServerString(ts.Start);
				serverTimeSlot[1] = WSAMeetingUtils.GetStatusAsServerString(ts.Status);

				serverTimeSlotArray[i] = serverTimeSlot;
				i++;
			}
			return serverTimeSlotArray;
		}

		/// <summary>
		/// Converts date time string from server to 'System.DateTime'
		/// </summary>
		/// <param name="dateTimeString">the date time string from server</param>
		/// <returns>The converted date time or DateTime.MinValue</returns>
		public static DateTime ConvertServerTimeToDateTime(string dateTimeString)
		{
			if (dateTimeString == null || dateTimeString.Trim().Equals(string.Empty))
			{
				return DateTime.MinValue;
			}
			try
			{
				if (dateTimeString.Length < 12)
				{
					throw new InvalidDateTimeException("ParseDateTimeString wrong date time string");
				}

				int year = int.Parse(dateTimeString.Substring(0, 4));
				int month = int.Parse(dateTimeString.Substring(4, 2));
				int day = int.Parse(dateTimeString.Substring(6, 2));
				int hour = int.Parse(dateTimeString.Substring(8, 2));
				int minute = int.Parse(dateTimeString.Substring(10, 2));
				int second = 0;

				if (dateTimeString.Length > 12)
				{
					second = int.Parse(dateTimeString.Substring(12, 2));
				}

				// Out-of-range parts, such as month 13 or minute 60, make this constructor throw,
				// so they also end as DateTime.MinValue rather than a rolled-over date.
				return new DateTime(year, month, day, hour, minute, second, 0);
			}
			catch (Exception exc)
			{
				Logger.LogException(_className, eLogLevel.ERROR, exc);
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Extracts single slot from server data and sets it
		/// in collection.
		/// </summary>
		/// <param name="meetingTSColl">collection to save data in</param>
		/// <param name="slotServerData">raw date received from server</param>
		public static void SetStatusFromServerData(MeetingTimeSlotsCollection meetingTSColl, JsonArray slotServerData)
		{
			try
			{
				if (slotServerData != null && slotServerData.Length != 0 && meetingTSColl != null)
				{
					UTCDateTime UTCStart = GetServerUTCDateTime(slotServerData[0]);

					// UTCStart is null when the server time could not be parsed. The call then
					// throws, and the catch at the end of this method logs it and leaves the
					// collection unchanged.
					if (!WSAUtils.UTCToServerString(UTCStart).Equals(WSAUtils.NULL_STRING))
					{
						string status = slotServerData[1] as string;
						Interfaces.Items.eMeetingTimeSlotStatus slotStatus = MeetingTimeSlot.ConvertStatusFromServerString(status);

						// Update the relevant time slot
						string tempStartTime = WSAUtils.UTCToServerString(UTCStart);
						// Matching is by the minute-level server string. Only the first slot with
						// that start is updated, and a server slot with no matching client slot is
						// ignored.
						foreach (MeetingTimeSlot meetingSlot in meetingTSColl)
						{
							if (WSAUtils.UTCToServerString(meetingSlot.Start).Equals(tempStartTime))
							{
								meetingSlot.Status = slotStatus;
								break;
							}
						}
					}
					else
					{
						Logger.LogError(_className, "ExtractSingleSlotFromServerData wrong value for slotServerData[0] " + slotServerData[0].ToString());
					}
				}
				else
				{
					Logger.LogError(_className, "ExtractSingleSlotFromServerData: Either slotServerData in null or empty or meetingTSColl is null");
				}
			}
			catch (Exception e)
			{
				Logger.LogException(_className, eLogLevel.ERROR, e);
				// don't rethrow, we want to move on on the other elements if they exist
			}
		}

		/// <summary>
		/// Converts UTCDateTimeText to string as it been represeted on the server
		/// </summary>
		/// <param name="data">UTCDateTimeText to convert</param>
		/// <returns>string value</returns>
		public static string UTCToServerString(UTCDateTime data)
		{
			// Year, month, day, hour and minute are zero-padded to 4+2+2+2+2 = 12 digits and
			// seconds are dropped. Two starts that differ only in seconds therefore give the same
			// string.
			string destinationFormatString = "{0,4:0000}{1,2:00}{2,2:00}{3,2:00}{4,2:00}";
			string destinationDateFormat =
				string.Format(destinationFormatString, data.Year, data.Month, data.Day, data.Hour, data.Minute);

			return data.ToString(destinationDateFormat);
		}

		/// <summary>
		/// Converts status arrays from server's format to MeetingTimeSlotsCollection
		/// </summary>
		/// <param name="details">array in followng format: [{"yyyyMMdd0000",'s'}, {"yyyyMMdd9999",'r'}...]</param>
		/// <param name="meetingTimes">meetingSlotsCollection to init all the time slots with</param>
		/// <returns>MeetingTimeSlotCollection</returns>
		public static MeetingTimeSlotsCollection ExtractTimeSlotsWithStatusFromServerFormat(JsonArray details, TimeSlotsCollection meetingTimes)
		{
			// Every slot from meetingTimes is present in the result. The server data below only
			// overwrites the statuses of slots it matches.
			MeetingTimeSlotsCollection meetingTSColl = new MeetingTimeSlotsCollection(meetingTimes);

			// If the server returned an empty array, this means that is no one is
			// free during anytime in the requested range
			if (details != null && details.Length != 0)
			{
				for (int i = 0; i < details.Length; i++)
				{
					try
					{
						JsonArray slotServerData = details[i] as JsonArray;
						// A bad element is logged and skipped so that the remaining slots still
						// get their status.
						WSAUtils.SetStatusFromServerData(meetingTSColl, slotServerData);
					}
					catch (Exception e)
					{
						Logger.LogException(_className, eLogLevel.ERROR, e);
						// don't rethrow, we want to move on on the other elements if they exist
					}
				}
			}
			else
			{
				Logger.LogWarning(_className, "in ExtractTimeSlotsFromServerFormat no details to extract data from");
			}

			return meetingTSColl;
		}
	
		public enum eUserAttendanceType
		{
			Required,
			Optional,
			NotAttendee,
			Organizer
		}

		/// <summary>
		/// Convert a user attendance from the server representation to the client's
		/// </summary>
		/// <param name="serverTypeString">A string defining the attendence</param>
		/// <returns>the client's attendance</returns>
		protected internal static eUserAttendanceType TranslateAttendenceFromServerString(string serverTypeString)
		{
			// Matching is exact and case-sensitive. Null or any unknown code maps to NotAttendee,
			// the same as "-".
			switch (serverTypeString)
			{
				case ATTENDENCE_REQUIRED: return eUserAttendanceType.Required;
				case ATTENDENCE_OPTIONAL: return eUserAttendanceType.Optional;
				case ATTENDENCE_NOT_ATTENDEE: return eUserAttendanceType.NotAttendee;
			}
			return eUserAttendanceType.NotAttendee;
		}

		/// <summary>
		/// Convert a user authorization level from the server representation to the client's
		/// </summary>
		/// <param name="serverTypeString">A string defining the authorization level</param>
		/// <returns>the client's authorization level</returns>
		protected internal static Interfaces.Items.eAuthorizationLevel TranslateAuthorizationLevelFromServerString(string serverTypeString)
		{
			// Unlike attendance, this is trimmed and lower-cased before matching. A null argument
			// throws here, and unknown codes map to Uninitialized.
			switch (serverTypeString.Trim().ToLower())
			{
				// The codes here overlap the attendance codes ("o" is Organizer here but Optional
				// there). The two tables must not be mixed.
				case ATTENDEE_AUTHORIZATION_AUTHORIZED: return Interfaces.Items.eAuthorizationLevel.Authorized;
				case ATTENDEE_AUTHORIZATION_ORGANIZER: return Interfaces.Items.eAuthorizationLevel.Organizer;
				case ATTENDEE_AUTHORIZATION_REGULAR: return Interfaces.Items.eAuthorizationLevel.Regular;
			}
			return GalvoTia.Interfaces.Items.eAuthorizationLevel.Uninitialized;
		}
	}
}
