/*
 * Calls a JSON-over-HTTP server through one lazily created client whose URL, proxy and credentials
 * come from local machine settings. Each typed wrapper passes a function name and its arguments to
 * Invoke. Invoke forces http or https, posts them as a JSON object and parses the reply. It throws
 * GeneralServerException on a nonzero error code and otherwise returns the value under the result
 * key or the whole reply. get_availability_for_user instead sends a plain GET to a second server
 * and maps the status inside its reply to exceptions. Creating the client also replaces the
 * certificate policy for the whole process.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;
using Jayrock.Json;
using GalvoTia.Utilities.Communication;
using GalvoTia.Utilities.Configuration;
using GalvoTia.Utilities.Exceptions;
using GalvoTia.Utilities.Logger;

namespace GalvoTia.WSA
{
    internal class JsonClient : HttpWebClientProtocol
    {
        /// <summary>
        /// Private, so the class itself decides when an instance is built, through Instance. Only
        /// ExternalException is logged here before being rethrown; any other failure propagates
        /// unlogged. Setting ServicePointManager.CertificatePolicy affects every WebRequest in the
        /// process, not just this client.
        /// </summary>
        private JsonClient()
        {
            try
            {
                Logger.LogInfo(_className,"JsonClient() called.");
                // Every RPC wrapper posts to this fixed endpoint; Invoke later changes only its
                // scheme.
                Url = CurrentLocalMachineSettings.Instance.LocalMachineSettings.TBServerURL + "/soap/zapmain.py";

                ServicePointManager.CertificatePolicy = new AcceptAllCertificatePolicy();

                // Requests built by GetWebRequest go through this proxy, and the proxy's
                // credentials are reused as the credentials sent to the server itself.
                Proxy = new ProxySettingsProvider().GetProxy;
                Credentials = Proxy.Credentials;
            } catch(ExternalException e)
            {
                Logger.LogException(_className, eLogLevel.ERROR, e);
                throw;
            }            
        }

        /// <summary>
        /// Holds the single client. It stays null until first access, and again after a constructor
        /// failure, so a later access retries the construction.
        /// </summary>
        private static JsonClient _instance;
        internal static JsonClient Instance
        {
            get
            {
                // Double-checked: the unlocked test skips locking once the client exists, and the
                // second test inside the lock stops two threads that both saw null from building
                // two clients.
                if (null == _instance)
                {
                    lock (typeof(JsonClient))
                    {
                        if (null == _instance)
                        {
                            _instance = new JsonClient();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Runs Invoke on a thread-pool thread through the delegate's BeginInvoke and returns at
        /// once; the result or any exception comes back through EndInvoke on that delegate. The
        /// array of session id and pairs becomes the "p" list of the request body.
        /// </summary>
        internal IAsyncResult Beginuserprops_secure_put(string sessionID, object nameValPairs, AsyncCallback callback, object asyncState)
        {
            return new BeginInvokeDel(Invoke).BeginInvoke(Url, true, "userprops_secure_put", TBS_RESULT_KEY, TBS_ERROR_KEY, TBS_ERROR_MESSAGE_KEY, new[] { sessionID, nameValPairs }, callback, asyncState);
        }

        internal string get_API_version()
        {
            // Unsecured call: Invoke rewrites the URL to http. If the reply has no "r" key the
            // whole object is returned, and the as-cast then yields null.
            return Invoke(Url, false, "get_API_version", TBS_RESULT_KEY, TBS_ERROR_KEY, TBS_ERROR_MESSAGE_KEY) as string;
        }

        internal JsonArray login_5(string browserIP, string email_or_userID, string pwdSha, string clientVer)
        {
            // Sent over https as {"f":"login_5","p":[browserIP, email_or_userID, pwdSha,
            // clientVer]}.
            return Invoke(Url, true, "login_5", TBS_RESULT_KEY, TBS_ERROR_KEY, TBS_ERROR_MESSAGE_KEY, browserIP, email_or_userID, pwdSha, clientVer) as JsonArray;
        }

        internal void logout(string sessionID)
        {
            // The returned value is discarded, so apart from transport errors only a nonzero error
            // code, which Invoke turns into an exception, makes this call fail.
            Invoke(Url, true, "logout", TBS_RESULT_KEY, TBS_ERROR_KEY, TBS_ERROR_MESSAGE_KEY, sessionID);
        }

        internal JsonObject meeting_get_info_3(string sessionID, string meetingID, int changeCount, int getInfoMask)
        {
            return Invoke(Url, true, "meeting_get_info_3", TBS_RESULT_KEY, TBS_ERROR_KEY, TBS_ERROR_MESSAGE_KEY, sessionID, meetingID, changeCount, getInfoMask) as JsonObject;
        }

        internal JsonNumber verify_session_id(string sessionID, string email_or_userID)
        {
            // Direct cast, unlike the other wrappers' as-casts: a result that is not a JsonNumber,
            // such as a whole reply lacking "r", throws InvalidCastException instead of yielding
            // null.
            return (JsonNumber) Invoke(Url, true, "verify_session_id", TBS_RESULT_KEY, TBS_ERROR_KEY, TBS_ERROR_MESSAGE_KEY, sessionID, email_or_userID);
        }

        internal string log_addin_uninstall(string user_IP, string userID, string addin_version, string reason, string feedback)
        {
            return Invoke(Url, false, "log_addin_uninstall", TBS_RESULT_KEY, TBS_ERROR_KEY, TBS_ERROR_MESSAGE_KEY, user_IP, userID, addin_version, reason, feedback) as string;
        }

        internal JsonObject get_changed_meetings(string sessionID, string sinceBookmark, int infoMask)
        {
            return Invoke(Url, true, "get_changed_meetings", TBS_RESULT_KEY, TBS_ERROR_KEY, TBS_ERROR_MESSAGE_KEY, sessionID, sinceBookmark, infoMask) as JsonObject;
        }

        internal string times_statuses_modify_3(string sessionID, string meetingID, string attendee, object time_status_pairs, bool getStatus)
        {
            return Invoke(Url, true, "times_statuses_modify_3", TBS_RESULT_KEY, TBS_ERROR_KEY, TBS_ERROR_MESSAGE_KEY, sessionID, meetingID, attendee, time_status_pairs, getStatus) as string;
        }

        internal JsonArray ufb_publish_get_info_2(string sessionID)
        {
            return Invoke(Url, true, "ufb_publish_get_info_2", TBS_RESULT_KEY, TBS_ERROR_KEY, TBS_ERROR_MESSAGE_KEY, sessionID) as JsonArray;
        }

        internal JsonArray user_get_info(string sessionID, string email_or_userID)
        {
            return Invoke(Url, true, "user_get_info", TBS_RESULT_KEY, TBS_ERROR_KEY, TBS_ERROR_MESSAGE_KEY, sessionID, email_or_userID) as JsonArray;
        }

        internal JsonObject get_availability_for_user(string nickName, string userIP, string clientVersion)
        {
            // Query values are URL-encoded; for example a nick of "a b&c" is sent as a+b%26c.
            var ufbUrl = string.Format(CurrentLocalMachineSettings.Instance.LocalMachineSettings.UFBServerURL + "/v0/isbusy?nick={0}&user_ip={1}&client_version={2}", WebUtility.UrlEncode(nickName), WebUtility.UrlEncode(userIP), WebUtility.UrlEncode(clientVersion));
            // With method and args both null, Invoke takes its GET branch, and with null keys it
            // skips the error check and returns the whole reply. The lone null binds to args
            // itself in normal form, so args is null rather than a one-element array.
            var jsonObject = Invoke(ufbUrl, false, null, null, null, null, null) as JsonObject;
            if (jsonObject.Contains("status"))
            {
                var statusObject = jsonObject["status"] as JsonObject;
                if (statusObject.Contains("result"))
                {
                    var result = statusObject["result"] as string;
                    var message = "No additional message was given";
                    if (statusObject.Contains("message"))
                        message = statusObject["message"] as string;
                    // Result codes arrive as strings. "200" returns the fb_info object, "404" and
                    // "504" map to dedicated exceptions, and any other code, e.g. "500", becomes
                    // GeneralServerException(500, message). A non-numeric code makes int.Parse
                    // throw FormatException instead.
                    switch (result)
                    {
                        case "200":
                            return jsonObject["fb_info"] as JsonObject;
                        case "404":
                            throw new NotExistsException(message);
                        case "504":
                            throw new NotAvailableException(message);
                        default:
                            throw new GeneralServerException(int.Parse(result), message);
                    }
                }
                // Reached when status exists but lacks result; the error code is the WscFault
                // value of UfbErrorCodes.
                throw new GeneralServerException((int)UfbErrorCodes.WscFault, "Invalid return value from UFB server. result is missing");
            }
            throw new GeneralServerException((int)UfbErrorCodes.WscFault, "Invalid return value from UFB server. status is missing");
        }

        private object Invoke(string customUrl, bool securedSession, string method, string resultKey, string errorKey, string errorMessageKey, params object[] args)
        {
            // The flag selects the scheme. The scheme is matched in any case; the path and query
            // keep theirs.
            customUrl = securedSession ? Regex.Replace(customUrl, "http://", "https://", RegexOptions.IgnoreCase) : Regex.Replace(customUrl, "https://", "http://", RegexOptions.IgnoreCase);
            WebRequest request;
            // GET only when both method and args are null. A call with just one of them still
            // posts a body that omits the missing field.
            if (null == method && null == args)
            {
                request = GetWebRequest(new Uri(customUrl));
            } else
            {
                request = GetWebRequest(new Uri(customUrl));
                request.Method = "POST";
                // The writer and stream must be disposed before GetWebResponse below: disposal
                // flushes the JSON and closes the request stream, which completes the POST body.
                using (var dataStream = request.GetRequestStream())
                {
                    using (var writer = new StreamWriter(dataStream))
                    {
                        // For example logout("abc") produces {"f":"logout","p":["abc"]}.
                        var body = new JsonObject();
                        if (null != method)
                            body["f"] = method;
                        if (null != args)
                            body["p"] = args;
                        body.Export(new JsonTextWriter(writer));
                    }
                }
            }
            
            using (var response = GetWebResponse(request))
            {
                using (var stream = response.GetResponseStream())
                {
                    using (var responseReader = new StreamReader(stream, Encoding.UTF8))
                    {
                        var jsonObj = new JsonObject();
                        var jsonReader = new JsonTextReader(responseReader);
                        jsonObj.Import(jsonReader);

                        // A null errorKey, as from get_availability_for_user, skips the check. A
                        // present error entry must hold a number or the cast throws
                        // InvalidCastException; zero means success.
                        if (null != errorKey)
                        {
                            if (jsonObj.Contains(errorKey))
                            {
                                var answer = (JsonNumber) jsonObj[errorKey];
                                if (0 != answer.ToInt32())
                                	OnError(jsonObj, errorKey, errorMessageKey);
                            }
                        }
                        // For example {"e":0,"r":[1,2]} returns the array [1,2]. {"e":0} with no
                        // "r" returns the whole object, leaving the typed wrapper's cast to
                        // decide.
                        return null != resultKey && jsonObj.Contains(resultKey) ? jsonObj[resultKey] : jsonObj;
                    }
                }
            }
        }

        /// <summary>
        /// Never returns normally: it always throws a GeneralServerException built from the error
        /// code and message. The catch logs whatever was thrown, including an InvalidCastException
        /// from a non-numeric code, together with the full reply, and then rethrows it.
        /// </summary>
        private void OnError(JsonObject answer, string errorKey, string errorMessageKey)
        {
            const string ERROR_DISPLAY_FORMAT = "answer: {0}";
            try
            {
                var errorCode = (JsonNumber) answer[errorKey];
                var errorMessage = answer[errorMessageKey] as string;
                // A null or non-string message falls back to a fixed text.
                if (null == errorMessage)
                    errorMessage = "No additional details";

                throw new GeneralServerException(errorCode.ToInt32(), errorMessage);
            } catch (Exception e)
            {
                Logger.LogException(_className, eLogLevel.ERROR, e, ERROR_DISPLAY_FORMAT, answer);
                throw;
            }
        }

        private readonly static ClassName _className = new ClassName("WSA.galvotia.JsonClient");
        /// <summary>
        /// Reply keys used by the main server: "r" holds the result, "e" the error code and "m" the
        /// error message.
        /// </summary>
        private const string TBS_RESULT_KEY = "r";
        private const string TBS_ERROR_KEY = "e";
        private const string TBS_ERROR_MESSAGE_KEY = "m";

        /// <summary>
        /// Matches Invoke's signature so Invoke can be bound to it and run asynchronously by
        /// Beginuserprops_secure_put.
        /// </summary>
        private delegate object BeginInvokeDel(string customUrl, bool securedSession, string method, string resultKey, string errorKey, string errorMessage, params object[] args);
    }
}
