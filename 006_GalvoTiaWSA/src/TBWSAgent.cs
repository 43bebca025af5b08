/*
 * Wraps the JSON web service calls a client makes against the scheduling server behind one lazily
 * created TBWSAgent singleton. Because it derives from MarshalByRefObject, other application
 * domains reach it through a proxy. Callers log in to get a session id and hand it back through
 * SessionId; most later calls pass that stored id to the shared JsonClient.Instance. Meeting sync
 * keeps the server's bookmark in _bookMark between calls so GetChangedMeetings can ask only for
 * changes, and keeps the server's sync day in _syncDate for IsTimeInSyncTimeRange. Most failures
 * pass through WSAUtils.GetAssociatedException before they leave, and a few user values are copied
 * to the registry as a side effect.
 */
namespace GalvoTia.WSA
{
    using System;
    using System.Collections;
    using GalvoTia.BasicElements.Collections;
    using GalvoTia.BasicElements.Items;
    using GalvoTia.Interfaces.Collections;
    using GalvoTia.Utilities.ArgumentValidators;
    using GalvoTia.Utilities.Communication;
    using GalvoTia.Utilities.Configuration;
    using GalvoTia.Utilities.Exceptions;
    using GalvoTia.Utilities.DataStructures;
    using GalvoTia.Utilities.Logger;
    using GalvoTia.Utilities.Other;
    using Jayrock.Json;
    using System.Runtime.InteropServices;

    /// <summary>
    /// This class holds all the api methods of Web service agant
    /// </summary>
    public class TBWSAgent : MarshalByRefObject
    {
        /************************************************************************/
        /* private methods & members                                            */
        /************************************************************************/
        #region member variables

        private const int NUM_SESSIONIDS_TO_KEEP = 10;

        /// <summary>
        /// Tag passed to every Logger and ArgumentValidator call, so their output names this class.
        /// </summary>
        private static readonly ClassName _className = new ClassName("WSA.TBWSAgent");

        /// <summary>
        /// Contains the sessionId
        /// </summary>
        protected string _sessionID;

        /// <summary>
        /// WSA singleton
        /// </summary>
        private static TBWSAgent _wsa;

        /// <summary>
        /// cache open date, used to decide which information should be returned when getting meetings.
        /// </summary>
        private DateTime _syncDate = DateTime.Now.Add(TimeSpan.FromDays(CurrentUserSettings.Instance.CurrentUserSettingsData.ConnectorCacheDays));

        /// <summary>
        /// Bookmark
        /// </summary>
        protected string _bookMark = "";

        /// <summary>
        /// list of sessionIds that we know are valid
        /// </summary>
        private LimitedList _validSessionIds = new LimitedList(NUM_SESSIONIDS_TO_KEEP);

        #endregion member variables

        /// <summary>
        /// Constructor
        /// </summary>
        private TBWSAgent()
        {
            // Field initializers have already run here, so _syncDate is set from
            // ConnectorCacheDays and the session-id list is empty, while _sessionID stays null
            // until SessionId is assigned.
            Logger.LogInfo(_className, "TBWSAgent() called.");
        }

        /// <summary>
        /// Gets the singleton
        /// </summary>
        public static TBWSAgent Instance
        {
            get
            {
                // Double-checked creation: the unlocked test skips the lock once the agent exists,
                // and the second test inside the lock stops two threads that both saw null from
                // creating two agents.
                if (_wsa == null)
                {
                    lock (typeof(TBWSAgent))
                    {
                        if (_wsa == null)
                        {
                            // Creating the agent reads CurrentUserSettings through the _syncDate
                            // initializer, so user settings must be loadable the first time
                            // Instance is touched.
                            _wsa = new TBWSAgent();
                        }
                    }
                }

                return _wsa;
            }
        }

        /************************************************************************/
        /* Properties                                                           */
        /************************************************************************/
        #region Properties

        /// <summary>
        /// Update a server for the web service agent
        /// </summary>
        public string ServerURL
        {
            set
            {
                // The URL is held only by the shared JsonClient, not by this agent, so setting it
                // redirects every later call this class makes through JsonClient.Instance.
                JsonClient.Instance.Url = value;
            }
            get
            {
                return JsonClient.Instance.Url;
            }
        }

        /// <summary>
        /// Sets the session Id. Client code need to use this method only when using the singleton instance.
        /// </summary>
        public string SessionId
        {
            set
            {
                // There is no getter; the id is read only inside this class. Logout and the sync
                // and meeting calls check it for null, while the publish, user-info and property
                // calls pass it as is.
                _sessionID = value;
            }
        }

        #endregion Properties

        /// <summary>
        /// Sets proxy
        /// </summary>
        public void SetProxySettings()
        {
            System.Net.WebProxy proxy = new ProxySettingsProvider().GetProxy;
            JsonClient.Instance.Proxy = proxy;
            // The proxy's own credentials are copied to the client too, so requests through the
            // proxy can authenticate with them.
            JsonClient.Instance.Credentials = proxy.Credentials;
        }

        /// <summary>
        /// Logs in to a server and get returns sessionId and userId
        /// </summary>
        /// <param name="email">The email</param>
        /// <param name="passwordSha">The password sha signature</param>
        /// <param name="clientVersion">Version of the client</param>
        /// <param name="sessionID">Returns the sessionId</param>
        /// <param name="userID">Returns the userId</param>
        public void Login(string email, string passwordSha, string clientVersion, out string sessionID, out string userID)
        {
            // Set inside the inner try but acted on only after it, so the
            // EmailNotVerifiedException reaches the caller as is instead of being remapped by the
            // catch-all below.
            bool throwEmailNotVerifiedException = false;
            try
            {
                try
                {
                    Logger.LogInfo(_className, "Login() called. email: {0}, clientVersion: {1}", email, clientVersion);
                    ArgumentValidatorNotNull.Validate(_className, email);
                    ArgumentValidatorNotNull.Validate(_className, passwordSha);

                    // The target is the machine's configured server address with a fixed service
                    // path appended, and it is written to ServerURL before the call so login goes
                    // to that server.
                    string URL = CurrentLocalMachineSettings.Instance.LocalMachineSettings.TBServerURL + @"/soap/zapmain.py";

                    if ((URL != null) && (!URL.Equals(String.Empty)))
                    {
                        this.ServerURL = URL;
                    }

                    Logger.LogDebug(_className, "Before JsonClient.Instance.login_5");
                    JsonArray results = JsonClient.Instance.login_5("", email, passwordSha, clientVersion);
                    Logger.LogDebug(_className, "After JsonClient.Instance.login_5.");
                    // A null reply or fewer than four elements counts as a failed login. Otherwise
                    // index 0 is the session id, index 1 the user id, and the session type sits at
                    // WSAUtils.USER_SESSION_ARRAY_INDEX.
                    if ((results != null) && (results.Length >= 4))
                    {
                        string sessionType = results[WSAUtils.USER_SESSION_ARRAY_INDEX] as string;
                        // A limited session still fills both out parameters before the email
                        // exception is thrown after the try. An unknown type is only logged, and
                        // login then proceeds as normal.
                        switch (sessionType)
                        {
                            case WSAUtils.USER_SESSION_NORMAL:
                                break;
                            case WSAUtils.USER_SESSION_LIMITED:
                                throwEmailNotVerifiedException = true;
                                break;
                            default:
                                Logger.LogError(_className, "WSA:login unknown session type");
                                break;
                        }

                        sessionID = results[0] as string;
                        userID = results[1] as string;
                    }
                    else
                    {
                        // This LoginFailedException is itself caught by the general handler below
                        // and passed through GetAssociatedException.
                        throw new LoginFailedException("WSA login wrong result");
                    }
                }
                catch (ExternalException) // handled another time
                {
                    // ExternalException and its subclasses, such as COMException, keep their
                    // original type and stack because the bare throw bypasses the mapping.
                    throw;
                }
                catch (Exception e)
                {
                    throw WSAUtils.GetAssociatedException(e);
                }

                if (throwEmailNotVerifiedException)
                {
                    throw new EmailNotVerifiedException();
                }
            }
            finally
            {
                // Runs whether login succeeded, failed or ended in the email exception.
                Logger.LogInfo(_className, "Login() finished. email: {0}, clientVersion: {1}", email, clientVersion);
            }
        }

        /// <summary>
        /// Report user characteristics to server
        /// </summary>
        /// <param name="osVersion">OS version (Win XP, Vista)</param>
        /// <param name="dotNetVersion">Dottnet version</param>
        /// <param name="olVersion">Outlook version</param>
        public void ReportUserProperties(string osVersion, string dotNetVersion, string olVersion,
            AsyncCallback callback, object asyncState)
        {
            // Each property is a two-element name/value pair, and the three pairs go out together
            // as one array.
            object[] props = new object[] { 
                    new object[] { "lgw_os_version", osVersion}, 
                    new object[] { "lgw_dotnet_version", dotNetVersion},
                    new object[] { "lgw_ol_version", olVersion}
                };
            // Returns as soon as the request starts, and the outcome reaches the caller only
            // through callback. The stored session id is sent without the null check that Logout
            // and the sync calls make.
            JsonClient.Instance.Beginuserprops_secure_put(this._sessionID, props, callback, asyncState);
        }

        /// <summary>
        /// Logout of a Server
        /// </summary>
        public void Logout()
        {
            try
            {
                Logger.LogInfo(_className, "Entered TBWSAgent:Logout");
                // A null session id fails here and is converted by the catch like any server
                // error.
                ArgumentValidatorNotNull.Validate(_className, this._sessionID);
                JsonClient.Instance.logout(this._sessionID);
            }
            catch (Exception e)
            {
                throw WSAUtils.GetAssociatedException(e);
            }
        }
        /// <summary>
        /// Get the current publish status of the user from Server
        /// </summary>
        /// <param name="publishURL">output param of publish URL</param>
        /// <returns>flag of the publish URL</returns>
        public int GetPublishInformation(out string publishURL)
        {
            publishURL = string.Empty;
            try
            {
                JsonArray results = JsonClient.Instance.ufb_publish_get_info_2(this._sessionID);
                // The reply is read by position: index 0 is a numeric flag word and index 1 the
                // URL. A shorter reply or a non-number at index 0 throws, and the catch maps it.
                JsonNumber publishFlags = (JsonNumber)results[0];
                string publishUrl = results[1] as string;

                Logger.LogInfo(_className, "In GetPublishURL getting publish information from Server: flag = {0}, Url = {1}",
                    publishFlags, publishUrl);

                // The URL is passed out only when some flag is set, so flags 0 with any URL yields
                // string.Empty. The flag word itself is returned unchanged (for example 3) for bit
                // tests such as the one in IsPublicSharingEnabled.
                if (publishFlags.ToInt32() != 0)
                {
                    publishURL = publishUrl;
                }
                return publishFlags.ToInt32();
            }
            catch (Exception e)
            {
                throw WSAUtils.GetAssociatedException(e);
            }
        }

        /// <summary>
        /// get all needed information about meetings in Server
        /// </summary>
        /// <param name="currentMeetings">
        /// hash of meetings ordered by MeetingId. On full sync should be empty.
        /// on partial sync holds all previously cached meetings.
        /// will be updated with updated meetings and recurrences
        /// </param>
        /// <param name="fullSync">indicates if requested sync is Full sync</param>
        /// <param name="currentUserEmails">user emails</param>
        /// <param name="removedMeetingIds">the ids of all the meetings that were removed</param>
        /// <returns>
        /// true if the returned sync is a partial sync, false if it is a full sync
        /// </returns>
        public bool GetChangedMeetings(bool fullSync, out IServerMeetingsCollection currentMeetings, string[] currentUserEmails, out ArrayList removedMeetingIds)
        {
            // Both outputs start null and stay null if the reply is null or lacks the meetings
            // key, so callers must check them.
            currentMeetings = null;
            removedMeetingIds = null;
            // Defaults to partial, so a reply without the reply-type key is still reported as
            // partial.
            bool isPartialSync = true;
            try
            {
                Logger.LogInfo(_className, "Entered GetChangedMeetings. fullSync: {0}, currentUserEmails: {1}", fullSync, currentUserEmails);

                // Clearing the bookmark makes the server answer from the start rather than from
                // the last recorded position.
                if (fullSync)
                {
                    this._bookMark = string.Empty;
                }

                ArgumentValidatorNotNull.Validate(_className, this._sessionID);

                Logger.LogInfo(_className, "Before get_changed_meetings_0. _bookMark: {0}, WSAMeetingUtils.BITMASK_REQUIRED_FOR_SYNC: {1}", this._bookMark, WSAMeetingUtils.BITMASK_REQUIRED_FOR_SYNC);

                // The bookmark from the previous successful call selects which changes come back,
                // and an empty one asks from the start.
                JsonObject detailsList = JsonClient.Instance.get_changed_meetings(this._sessionID, this._bookMark,
                    WSAMeetingUtils.BITMASK_REQUIRED_FOR_SYNC);

                Logger.LogInfo(_className, "After get_changed_meetings_0. _bookMark: {0}, WSAMeetingUtils.BITMASK_REQUIRED_FOR_SYNC: {1}", this._bookMark, WSAMeetingUtils.BITMASK_REQUIRED_FOR_SYNC);

                Logger.LogFull(_className, "detailsList: {0}, detailsList.Length: {1}",
                    detailsList, (detailsList != null) ? detailsList.Count.ToString() : "NULL");

                if (detailsList != null)
                {
                    // Missing keys are logged through HandleUnexpectedValuesFromServer rather than
                    // thrown, so each section below is applied on its own. A reply type that is
                    // not a string makes the Equals call throw, which lands in the catch and
                    // clears the bookmark.
                    if (!detailsList.Contains(WSAMeetingUtils.REPLYTYPE))
                    {
                        HandleUnexpectedValuesFromServer("get_changed_meetings_0", WSAMeetingUtils.REPLYTYPE, null, "Key could not be found.");
                    }
                    else if ((detailsList[WSAMeetingUtils.REPLYTYPE] as string).Equals(WSAMeetingUtils.FULL))
                    {
                        isPartialSync = false;
                        Logger.LogInfo(_className, "In GetChangedMeetings - returning Full info.");
                    }
                    else
                    {
                        Logger.LogInfo(_className, "In GetChangedMeetings - returning Partial info.");
                    }

                    if (!detailsList.Contains(WSAMeetingUtils.MEETINGS))
                    {
                        HandleUnexpectedValuesFromServer("get_changed_meetings_0", WSAMeetingUtils.MEETINGS, null, "Key could not be found.");
                    }
                    else
                    {
                        // The helper returns the meeting collection and fills removedMeetingIds
                        // through its own out argument, so both outputs come from this one call.
                        currentMeetings = WSAMeetingUtils.GetMeetingsInfoFromServerDetails(
                            detailsList[WSAMeetingUtils.MEETINGS] as JsonArray,
                            currentUserEmails, out removedMeetingIds);
                    }

                    if (!detailsList.Contains(WSAMeetingUtils.BOOKMARK))
                    {
                        HandleUnexpectedValuesFromServer("get_changed_meetings_0", WSAMeetingUtils.BOOKMARK, null, "Key could not be found.");
                        // Without a bookmark in the reply, the stored one is cleared so the next
                        // call starts over instead of reusing an old position.
                        this._bookMark = string.Empty;
                    }
                    else
                    {
                        // A bookmark value that is not a string becomes null through the as cast.
                        this._bookMark = detailsList[WSAMeetingUtils.BOOKMARK] as string;
                        Logger.LogInfo(_className, "Bookmark = " + this._bookMark);
                    }

                    if (!detailsList.Contains(WSAMeetingUtils.SYNCTIME))
                    {
                        HandleUnexpectedValuesFromServer("get_changed_meetings_0", WSAMeetingUtils.SYNCTIME, null, "Key could not be found.");
                    }
                    else
                    {
                        Logger.LogInfo(_className, "Checking if need to update syncDate");
                        string serverUTCDateTime = detailsList[WSAMeetingUtils.SYNCTIME] as string;
                        // The server's UTC string is converted to local time and cut to midnight,
                        // so only the calendar day is kept and compared.
                        DateTime serverLocalTime = WSAUtils.GetServerUTCDateTime(serverUTCDateTime).ToLocal.Date;

                        // The initial _syncDate carries the time of day from DateTime.Now, so the
                        // first reply normally differs and triggers an update. Later replies
                        // update it only when the day changes.
                        if (this._syncDate != serverLocalTime)
                        {
                            Logger.LogInfo(_className, "updating syncDate to " + serverLocalTime);
                            this._syncDate = serverLocalTime;

                            // Stores the window as whole days from now, truncated toward zero; a
                            // firsttime 30.5 days in the past gives -30, and the initial _syncDate
                            // adds that many days back to Now.
                            CurrentUserSettings.Instance.CurrentUserSettingsData.ConnectorCacheDays = (serverLocalTime - DateTime.Now).Days;
                        }
                    }
                }
                else
                {
                    Logger.LogError(_className, "Bad values returned from Server. Method: {0}, Key: {1}, Value: {2}, Additional detailed: {3}",
                        "get_changed_meetings_0", null, null, "Method returned null.");
                    // A null reply clears the bookmark so the next sync starts from scratch,
                    // leaves both outputs null and still returns true.
                    this._bookMark = string.Empty;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(_className, eLogLevel.LogError, e);
                // reset book mark so will do full next time
                this._bookMark = "";

                // The original exception was logged above, because the mapped one thrown here may
                // be a different type.
                throw WSAUtils.GetAssociatedException(e);
            }

            return isPartialSync;
        }

        /// <summary>
        /// Recieve returned from server information and report that there is unexpected value.
        /// </summary>
        /// <param name="methodName">method name for log</param>
        /// <param name="parameterKey">key of the parameter for log</param>
        /// <param name="parameterValue">value of the parameter for log</param>
        /// <param name="additionaInfo">additional information</param>
        private void HandleUnexpectedValuesFromServer(string methodName, string parameterKey, string parameterValue, string additionaInfo)
        {
            // Only logs, and each caller decides whether to change state, as GetChangedMeetings
            // does for a missing bookmark.
            Logger.LogError(_className, "Bad values returned from Server. Method: {0}, Key: {1}, Value: {2}, Additional detailed: {3}",
                methodName, parameterKey, parameterValue, additionaInfo);
        }

        /// <summary>
        /// get needed information about a single meeting from Server
        /// </summary>
        /// <param name="timeStamp">last known time stamp of the cached version of the meeting</param>
        /// <param name="meetingID">ID of the meeting</param>
        /// <param name="currentUserEmails">user emails</param>
        /// <param name="meeting">the updated meeting</param>
        public void GetUpdatedMeeting(int timeStamp, string meetingID, 
            string[] currentUserEmails, out ServerMeeting meeting)
        {
            try
            {
                Logger.LogInfo(_className, "Entered GetUpdatedMeeting for meetingID {0}", meetingID);

                ArgumentValidatorNotNull.Validate(_className, this._sessionID);
                ArgumentValidatorNotNull.Validate(_className, meetingID);

                // Passing the cached timeStamp lets the server answer with an empty object when
                // the meeting hasn't changed since that version.
                JsonObject detailsList = JsonClient.Instance.meeting_get_info_3(this._sessionID, meetingID, timeStamp,
                    WSAMeetingUtils.BITMASK_REQUIRED_FOR_SYNC);

                // An empty reply sets meeting to null, which the log treats as unchanged, so null
                // here means keep the cached copy.
                if (detailsList.Count == 0)
                {
                    meeting = null;

                    Logger.LogInfo(_className,
                        "In GetUpdatedMeeting for meetingID {0}. Meeting wasnt changed.",
                        meetingID);
                }
                else
                {
                    meeting = WSAMeetingUtils.GetMeetingFromServerDetails(detailsList, currentUserEmails);

                    Logger.LogInfo(_className,
                        "In GetUpdatedMeeting for meetingID {0}. Returning updated meeting.",
                        meetingID);
                }
            }
           catch (Exception e)
            {
                throw WSAUtils.GetAssociatedException(e);
            }
        }

        /// <summary>
        /// update statuses of times of a attendee in a meeting
        /// </summary>
        /// <param name="attendeeUserId">ID of anattendee to update</param>
        /// <param name="meetingID">ID of the meeting</param>
        /// <param name="userParticipationTimes">times for user participation to send</param>
        public void TimesStatusModify(
            string attendeeUserId, string meetingID,
            IMeetingTimeSlotsCollection userParticipationTimes)
        {
            // These checks sit before the try, so their exceptions reach the caller without
            // passing through GetAssociatedException.
            ArgumentValidatorNotNull.Validate(_className, this._sessionID);
            ArgumentValidatorNotNull.Validate(_className, meetingID);
            ArgumentValidatorNotNull.Validate(_className, attendeeUserId);

            try
            {
                Logger.LogInfo(_className, "Entered TimesStatusModify for meetingID {0} and userId {1}",
                    meetingID, attendeeUserId);

                // if the list is not empty
                if (userParticipationTimes != null && userParticipationTimes.Count != 0)
                {
                    // convert to a server friendly format.
                    object[] userTimesHash = WSAUtils.ConvertToServerTimeSlotFormat((MeetingTimeSlotsCollection)userParticipationTimes);

                    // Reached only with at least one slot. The slots were converted above after a
                    // cast to the concrete MeetingTimeSlotsCollection, so any other implementation
                    // throws InvalidCastException, which the catch maps.
                    JsonClient.Instance.times_statuses_modify_3(this._sessionID, meetingID, attendeeUserId, userTimesHash, true);
                }
                else
                {
                    // An empty or null collection is not an error to the caller: it is logged and
                    // the method returns normally without contacting the server.
                    Logger.LogError(_className, " in timesStatusModify : times collection is empty or null");
                }
            }
            catch (Exception e)
            {
                throw WSAUtils.GetAssociatedException(e);
            }
        }

        /// <summary>
        /// Gets API version
        /// </summary>
        /// <param name="apiVersion">The API version</param>
        public void GetAPIVersion(out string apiVersion)
        {
            try
            {
                // Needs no session, and the version string comes straight from the server.
                apiVersion = JsonClient.Instance.get_API_version();
            }
            catch (Exception e)
            {
                throw WSAUtils.GetAssociatedException(e);
            }
        }

        /// <summary>
        /// checks to see if a meeting's time is within the range that connector cached.
        /// </summary>
        /// <param name="meetingTime">time of the meeting</param>
        /// <returns>true if time is in sync time range</returns>
        public bool IsTimeInSyncTimeRange(DateTime meetingTime)
        {
            Logger.LogInfo(_className, "TBWSAgent.IsTimeInSyncTimeRange called. meetingTime: {0} _syncDate: {1}",
                            meetingTime.ToShortDateString(), this._syncDate.ToShortDateString());

            // Only dates are compared, so any time on the sync day counts. With _syncDate on the
            // 10th, a meeting at 00:01 on the 10th is in range and one at 23:59 on the 9th is not.
            if (meetingTime.Date >= this._syncDate.Date)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if the given session id is the current session id.
        /// </summary>
        /// <param name="sessionIdToCheck">The session id to check</param>
        /// <returns>true if the sessions are equal</returns>
        public bool IsSessionValid(string sessionIdToCheck)
        {
            try
            {
                Logger.LogInfo(_className, "TBWSAgent.IsSessionValid called.");

                // A null or empty id fails here, and the exception goes through the catch, where
                // its mapped type decides whether false is returned or it is rethrown.
                ArgumentValidatorNotNull.Validate(_className, sessionIdToCheck);
                ArgumentValidatorNotEmptyString.Validate(_className, sessionIdToCheck);

                // The local list, capped at NUM_SESSIONIDS_TO_KEEP entries, answers repeat checks
                // without a server round trip, and only ids the server confirmed are added to it.
                if (_validSessionIds.Contains(sessionIdToCheck))
                {
                    Logger.LogInfo(_className, "_validSessionIds contains session.");
                    return true;
                }

                Logger.LogInfo(_className, "About to ask server whether it's a valid session id.");
                // The server checks the id against the configured user name, and a nonzero number
                // means valid.
                JsonNumber result = JsonClient.Instance.verify_session_id(sessionIdToCheck, CurrentUserSettings.Instance.CurrentUserSettingsData.ServerUserName);
                Logger.LogInfo(_className, "Answer from server: {0}.", result);

                if (result.ToInt32() != 0)
                {
                    _validSessionIds.AddValueToList(sessionIdToCheck);
                    return true;
                }
                else
                {
                    // An id the server rejects is dropped from the list so an old entry can't keep
                    // passing the local check.
                    _validSessionIds.RemoveValueFromList(sessionIdToCheck);
                    return false;
                }
            }
            catch (Exception e)
            {
                Exception ex = WSAUtils.GetAssociatedException(e);

                // After mapping, an InvalidParametersException means the id itself is bad, so the
                // answer is simply false.
                if (ex is InvalidParametersException)
                {
                    Logger.LogInfo(_className, "IsSessionValid: got InvalidParametersException - returning false");
                    return false;
                }

                if (ex is CommunicationException)
                {
                    Logger.LogException(_className, eLogLevel.LogError, e);
                    // The mapped exception is rethrown so callers can tell a network problem from
                    // an invalid session.
                    throw ex;
                }

                // log error and tell user to retry - otherwise, we would log him off...
                Logger.LogException(_className, eLogLevel.LogDebug, e);
                Logger.LogError(_className, "IsSessionValid - exception thrown when trying to validate sessionId");
                return false;
            }
        }

        /// <summary>
        /// returns public sharing URL
        /// </summary>
        public string PublicAvailabilityURL
        {
            get
            {
                string ret = string.Empty;
                // The user is looked up by the configured server user name together with the
                // stored session id.
                string userName = CurrentUserSettings.Instance.CurrentUserSettingsData.ServerUserName;
                try
                {
                    JsonArray userInfo = JsonClient.Instance.user_get_info(_sessionID, userName);
                    // user_get_info returns a list of key/value pairs whose keys are trimmed and
                    // lowercased before matching, so " MyTimeURL" matches. If several entries
                    // match the last wins, and with none the result stays string.Empty.
                    for (int i = 0; i < userInfo.Length; i++)
                    {
                        JsonArray entry = userInfo[i] as JsonArray;
                        string key = entry[0] as string;
                        key = (key != null) ? key.Trim().ToLower() : null;
                        switch (key)
                        {
                            case "mytimeurl":
                                ret = entry[1] as string;
                                break;
                            default:
                                break;
                        }
                    }
                    return ret;
                }
                catch (Exception e)
                {
                    throw WSAUtils.GetAssociatedException(e);
                }
            }
        }

        /// <summary>
        /// returns whether the user enabled public sharing on the server
        /// </summary>
        public bool IsPublicSharingEnabled
        {
            get
            {
                Logger.LogInfo(_className, "IsPublicSharingEnabled called.");
                bool ret = false;
                try
                {
                    string publishURL;
                    int publishFlag = GetPublishInformation(out publishURL);
                    // Bit value 2 of the flag word marks sharing as enabled: flags 3 gives 3 & 2 =
                    // 2, so true, while flags 1 gives 0, so false.
                    if ((publishFlag & 2) == 2)
                    {
                        ret = true;
                    }
                    // The result is written to the user's registry key on every read, true or
                    // false. A registry failure is caught below and mapped like a server error.
                    RegistryManager.Instance.SetValue(RegistryManager.eCategory.CurrentUser, RegistryManager.REGISTRY_PATH_SOFTWARE_GALVOTIA,
                        "is_sharing_enabled", ret);
                    return ret;
                }
                catch (Exception e)
                {
                    throw WSAUtils.GetAssociatedException(e);
                }
            }
        }

        /// <summary>
        /// return the user's private URL
        /// </summary>
        public string MyLinkUrl
        {
            get
            {
                string userName = CurrentUserSettings.Instance.CurrentUserSettingsData.ServerUserName;
                Logger.LogInfo(_className, "MyLinkUrl called. userID: {0}", userName);
                // Starts null rather than empty, so unlike PublicAvailabilityURL this returns null
                // when no mytimeurl entry exists.
                string ret = null;
                try
                {
                    JsonArray userInfo = JsonClient.Instance.user_get_info(_sessionID, userName);
                    for (int i = 0; i < userInfo.Length; i++)
                    {
                        JsonArray entry = userInfo[i] as JsonArray;
                        string key = entry[0] as string;
                        key = (key != null) ? key.Trim().ToLower() : null;
                        switch (key)
                        {
                            case "mytimeurl":
                                ret = entry[1] as string;
                                break;
                            default:
                                break;
                        }
                    }
                    // Caching the URL in the registry is best effort: only a non-empty value is
                    // written, and a failure is logged at debug level without changing the
                    // returned value.
                    try
                    {
                        if ((ret != null) && (!ret.Equals(String.Empty)))
                        {
                            RegistryManager.Instance.SetValue(RegistryManager.eCategory.CurrentUser, RegistryManager.REGISTRY_PATH_SOFTWARE_GALVOTIA,
                                "my_link_url", ret);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(_className, eLogLevel.LogDebug, e);
                    }
                    return ret;
                }
                catch (Exception e)
                {
                    throw WSAUtils.GetAssociatedException(e);
                }
            }
        }

        /// <summary>
        /// returns the user's email addresses as defined on the server
        /// </summary>
        public string[] UserEmails
        {
            get
            {
                string userName = CurrentUserSettings.Instance.CurrentUserSettingsData.ServerUserName;
                Logger.LogInfo(_className, "get_UserEmails called. userID: {0}", userName);
                // Stays null when the user info has no email-address entry.
                string[] ret = null;
                try
                {
                    JsonArray userInfo = JsonClient.Instance.user_get_info(_sessionID, userName);
                    for (int i = 0; i < userInfo.Length; i++)
                    {
                        JsonArray entry = userInfo[i] as JsonArray;
                        string key = entry[0] as string;
                        // Each entry's second element is read as an array before the key is
                        // checked; for values that aren't arrays it is null and goes unused.
                        JsonArray addresses = entry[1] as JsonArray;
                        key = (key != null) ? key.Trim().ToLower() : null;
                        switch (key)
                        {
                            // The key was lowercased above, so this case matches only if
                            // WSAMeetingUtils.EMAILADDRESSES is itself lowercase.
                            case WSAMeetingUtils.EMAILADDRESSES:
                                ret = new string[addresses.Length];
                                for (int j = 0; j < addresses.Length; j++)
                                {
                                    // Each address is an array whose first element is the address
                                    // string, and a later matching entry replaces the whole result
                                    // array.
                                    JsonArray address = addresses[j] as JsonArray;
                                    ret[j] = address[0] as string;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    return ret;
                }
                catch (Exception e)
                {
                    throw WSAUtils.GetAssociatedException(e);
                }
            }
        }

        /// <summary>
        /// get all needed information about all of the user's meetings from Server
        /// </summary>
        /// <param name="currentUserEmails">user emails</param>
        /// <param name="currentMeetings">the meetings</param>
        /// <returns>true if partial sync</returns>
        public bool GetAllMeetings(string[] currentUserEmails,
            out IServerMeetingsCollection currentMeetings)
        {
            // Always asks with an empty bookmark, so this syncs from scratch whatever _bookMark
            // holds. The reply's bookmark is still stored, so a later GetChangedMeetings continues
            // from here.
            currentMeetings = null;
            // The helper fills this, but removed ids are not returned from this method.
            ArrayList removedMeetingIds;
            bool isPartialSync = true;

            // Checked outside the try, so a null session id surfaces without mapping.
            ArgumentValidatorNotNull.Validate(_className, this._sessionID);

            try
            {
                //Run on all meetings
                JsonObject detailsList = JsonClient.Instance.get_changed_meetings(this._sessionID,
                    String.Empty,
                    WSAMeetingUtils.BITMASK_REQUIRED_FOR_SYNC);

                if (detailsList != null)
                {
                    if (!detailsList.Contains(WSAMeetingUtils.REPLYTYPE))
                    {
                        HandleUnexpectedValuesFromServer("get_changed_meetings_0", WSAMeetingUtils.REPLYTYPE, null, "Key could not be found.");
                    }
                    else if ((detailsList[WSAMeetingUtils.REPLYTYPE] as string).Equals(WSAMeetingUtils.FULL))
                    {
                        isPartialSync = false;
                        Logger.LogInfo(_className, "In GetChangedMeetings - returning Full info.");
                    }
                    else
                    {
                        Logger.LogInfo(_className, "In GetChangedMeetings - returning Partial info info.");
                    }

                    if (!detailsList.Contains(WSAMeetingUtils.MEETINGS))
                    {
                        HandleUnexpectedValuesFromServer("get_changed_meetings_0", WSAMeetingUtils.MEETINGS, null, "Key could not be found.");
                    }
                    else
                    {
                        currentMeetings = WSAMeetingUtils.GetMeetingsInfoFromServerDetails(
                            detailsList[WSAMeetingUtils.MEETINGS] as JsonArray,
                            currentUserEmails, out removedMeetingIds);
                    }

                    // Unlike GetChangedMeetings, this method does not touch _syncDate or
                    // ConnectorCacheDays, and an exception leaves _bookMark as it was.
                    if (!detailsList.Contains(WSAMeetingUtils.BOOKMARK))
                    {
                        HandleUnexpectedValuesFromServer("get_changed_meetings_0", WSAMeetingUtils.BOOKMARK, null, "Key could not be found.");
                        this._bookMark = string.Empty;
                    }
                    else
                    {
                        this._bookMark = detailsList[WSAMeetingUtils.BOOKMARK] as string;
                    }
                }
                else
                {
                    Logger.LogError(_className, "Bad values returned from Server. Method: {0}, Key: {1}, Value: {2}, Additional detailed: {3}",
                        "get_changed_meetings_0", null, null, "Method returned null.");
                    this._bookMark = string.Empty;
                }
            }
            catch (Exception e)
            {
                throw WSAUtils.GetAssociatedException(e);
            }

            return isPartialSync;
        }

        /// <summary>
        /// log the user response about why he uninstalled the add-in
        /// </summary>
        /// <param name="userIP">user IP address</param>
        /// <param name="userID">userID</param>
        /// <param name="clientVersion">add-in instance version</param>
        /// <param name="reason">reasons for uninstall</param>
        /// <param name="feedback">user's input</param>
        /// <returns>Server response</returns>
        public string LogUninstallQuestions(string userIP, string userID, string clientVersion, string reason, string feedback)
        {
            try
            {
                Logger.LogInfo(_className, "LogUninstallQuestions called. userIP: {0}, userID: {1}, clientVersion: {2}, reason: {3}, feedback: {4}",
                    userIP, userID, clientVersion, reason, feedback);
                // Sent without a session id, and the server's reply string is returned unchanged.
                return JsonClient.Instance.log_addin_uninstall(userIP, userID, clientVersion, reason, feedback);
            }
            catch (Exception e)
            {
                throw WSAUtils.GetAssociatedException(e);
            }
        }

        /// <summary>
        /// Return the user's availability (used by Outlook App-)
        /// </summary>
        /// <param name="userNickName">nick name of user whose availability to check</param>
        /// <param name="userIP">user's IP (source of query)</param>
        /// <param name="clientVersion">version of connector querying</param>
        /// <param name="freeBusyStatus">output param- free busy status</param>
        /// <param name="minutesUntilChange">output param- number of minutes until there will be a change in availability, used for expiration of cache</param>
        public void GetAvailabilityForUser(string userNickName, string userIP, string clientVersion, out eFreeBusyStatus freeBusyStatus, out int minutesUntilChange)
        {
            Logger.LogInfo(_className, "GetAvailabilityForUser called. userNickName: {0}, userIP: {1}, clientVersion: {2}",
                userNickName, userIP, clientVersion);
            // No session id is sent and this call sits outside any try, so its failures reach the
            // caller without mapping.
            JsonObject availabilityDetails = JsonClient.Instance.get_availability_for_user(userNickName, userIP, clientVersion);

            if (availabilityDetails.Contains(WSATokensDelimiters.RETURNED_FROM_SERVER_ISBUSY))
            {
                // The value is cast straight to bool, so a value that is not a boolean throws
                // InvalidCastException.
                if ((bool)availabilityDetails[WSATokensDelimiters.RETURNED_FROM_SERVER_ISBUSY])
                {
                    freeBusyStatus = eFreeBusyStatus.Busy;
                }
                else
                {
                    freeBusyStatus = eFreeBusyStatus.Free;
                }
            }
            else
            {
                // A reply without the busy flag is treated as a server fault, and the method
                // throws before minutesUntilChange is set.
                throw new GeneralServerException((int)UfbErrorCodes.WscFault, "Invalid return value from UFB server. " + WSATokensDelimiters.RETURNED_FROM_SERVER_ISBUSY + " is missing");
            }

            // 1 minute until change is default
            minutesUntilChange = 1;
            // The default of 1 survives a missing key or a value that fails to convert, because
            // the assignment happens only after ToInt32 succeeds. A reply with 15 gives 15, and
            // one without the key gives 1.
            try
            {
                if (availabilityDetails.Contains(WSATokensDelimiters.RETURNED_FROM_SERVER_MINUTES_UNTIL_CHANGE))
                {
                    minutesUntilChange = ((JsonNumber)availabilityDetails[WSATokensDelimiters.RETURNED_FROM_SERVER_MINUTES_UNTIL_CHANGE]).ToInt32();
                }
            }
            catch (Exception e)
            {
                // Conversion errors are only logged, and the busy status already chosen still
                // stands.
                Logger.LogException(_className, eLogLevel.LogError, e);
            }
        }
    }
}
