/*
 * Queues analytics events, session records, login, registration and device-information requests,
 * then sends them one at a time as JSON over HTTP from a single coroutine. The public static
 * methods only build Request objects and push them onto one of five queues. ProcessRequestsLoop,
 * started from Start, handles the login queue first, then immediate requests, and, once logged in,
 * the critical, non-critical and spam queues. ProcessNextRequest builds the body and waits on
 * SendRequest, which leaves the response in the shared mHttpJsonResult; HandleRequestResult then
 * decides whether to call back, requeue or drop the request. Init must run before the singleton is
 * created, and the session record plus the three event queues round-trip through PersistentState
 * and Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

/// <summary>
/// All state is static, so the public calls can queue work before the MonoBehaviour instance
/// exists; the instance supplies Start and runs the coroutines.
/// </summary>
public class JujuBase : MonoSingleton<JujuBase>
{
	// a request types to be handled by the juju base services
	private enum RequestType
	{
		Login,
		Reset,
		DeviceInfo,
		Evnt,			// Event
		Session,
		Register,
		
		LeaderboardName
	};

	// the status of our connection with the juju base services
	private enum ConnectState
	{
		NotLoggedIn,
		LoggedIn,
		Failed
	};

	// an HTTP command type for juju base services
	private enum JujuHttpCmd
	{
		POST,
		PUT,
		GET,
		DELETE
	};

	// determines whether or not an analytical game event should allow or prohibit event overflow
	// i.e. Do NOT queue/pipeline delayed events when the pending queue gets bigger than MaxPendingRequests
	public enum EventQueue
	{
		Spam,				// ChestOpen, ChestCollectPoints, Loot, etc.
		NonCritical,		// PlayBattle, SecondsAdd, EnergyLimitReached, etc.
		/// <summary>
		/// PostEvent puts Critical events on their queue with no size check, while the other two
		/// queues drop their oldest entry when full.
		/// </summary>
		Critical,			// EnergyPurchase, ArcanaPurchase, AprilSaleStart, AprilSaleEnd, EssenceGain, 
	};
	
	// JujuBase Request DataType container
	private class Request
	{
		public RequestType requestType;					// type of Request -- Login, Reset, Evnt, Session, etc.
		/// <summary>
		/// Called with the response text on success or error, or with null on failure. It is not
		/// saved by SerializeRequest, so requests restored from saved state have no callback and
		/// are requeued on a null result.
		/// </summary>
		public Callback callback;
		public string sessionId = string.Empty;			// attributed to Evnt, Session types
		public int eventCount;							// sequence number of each event during a user session
		public string eventName = string.Empty;			// analytical event name like "shop", "login", "achievment", etc.
		public string eventStatus = string.Empty;		// analytical event status like "start", "finish", etc.
		public string eventDataJson = string.Empty;		// JSON string attributed to eventName and eventStatus
		/// <summary>
		/// Saved and restored with the request, but CreateEventJson sends the timestamp taken at
		/// send time as "date", not this value.
		/// </summary>
		public int eventTimeStamp;						// when this event was created

		// attributed to Session type. dates are in epoch time format from January 1 1970
		public uint sessionStart;
		/// <summary>
		/// ResetSession stamps this when it creates the session record.
		/// </summary>
		public uint sessionEnd;

		// attributed to Login type
		public string userId;
		public string userEmail;
		public string userName;
		public string userPassword;
		public string userBirthdate;
		/// <summary>
		/// When non-null, CreateLoginJson uses the access-token body ahead of any user name or
		/// password.
		/// </summary>
		public string userFBAccessTok;
	};

	// callback for when a server request completes
	public delegate void Callback(string jsonResult);

	static bool mWasEnabledAtPause;
	/// <summary>
	/// Session record for the current run. ResetSession moves the previous record onto the
	/// non-critical queue, and Serialize saves the current one so the next launch can send it.
	/// </summary>
	static Request mLastSessionReq;
	static bool mIsInitialized;
	static string mBaseURL;
	static string mApiKey;
	static string mTitleId;
	static string mTitleSKU;
	static string mTitleSKUId;
	/// <summary>
	/// Incremented by every PostEvent and copied into the request as its sequence number; neither
	/// ResetSession nor ResetAllInternal sets it back to zero.
	/// </summary>
	static int mEventCount = 0;
	static int mSessionStart;

	static string mAuthToken;
	static string mUserId;

	/// <summary>
	/// Created once when there is no saved state and restored from saved state otherwise; every
	/// request body derives its device id from it through GetDeviceId.
	/// </summary>
	static string mJujuBaseGUID = string.Empty;
	static string mSessionId;
	/// <summary>
	/// User id read from saved state; Start uses it to choose an id login over an anonymous one,
	/// then clears it.
	/// </summary>
	static string mLastSessionUserId = string.Empty;

	static string mUserEmail = string.Empty;
	static string mUserName = string.Empty;
	/// <summary>
	/// Set after a login whose response carries a non-empty email or username.
	/// </summary>
	static bool mHasRegisteredWithJujuBase;

	/// <summary>
	/// Only a successful login sets LoggedIn, and any request that gets a null result sets Failed.
	/// While the state is not LoggedIn, the loop sends no events and drops immediate requests.
	/// </summary>
	static ConnectState mConnectState;
	/// <summary>
	/// Output of SendRequest: null after a timeout or HTTP error, otherwise the response body.
	/// ProcessNextRequest reads it right after SendRequest finishes, which works because the loop
	/// handles only one request at a time.
	/// </summary>
	static string mHttpJsonResult;

	/// <summary>
	/// Set true at the end of Start. While it is false, the loop polls it every 0.5 seconds.
	/// </summary>
	static bool mProcessPendingRequests = false;

	/// <summary>
	/// Cap for the Spam and NonCritical queues; for example, when a 513th spam event arrives, the
	/// oldest one is dropped first.
	/// </summary>
	static int MaxPendingRequests = 512;
	static Queue<Request> mPendingRequestsSpam = new Queue<Request>();
	static Queue<Request> mPendingRequestsNonCritical = new Queue<Request>();
	static Queue<Request> mPendingRequestsCritical = new Queue<Request>();
	static Queue<Request> mPendingRequestsImmediate = new Queue<Request>();
	/// <summary>
	/// Holds Login and Reset requests, which the loop always serves before any other queue.
	/// </summary>
	static Queue<Request> mPendingRequestsLogin = new Queue<Request>();

	/// <summary>
	/// Reads the base URL, title id, API key and platform SKU settings, restores saved state or
	/// creates a new GUID, and then creates the singleton, whose Start begins processing. A second
	/// call only logs a warning.
	/// </summary>
	public static void Init(ConfigData jujubaseRoot, String persistentState)
	{
		if (MonoSingleton<JujuBase>.SingletonNotCreated)
		{
			mBaseURL = jujubaseRoot.GetString("baseURL");
			mTitleId = jujubaseRoot.GetString("titleId");
			mApiKey = jujubaseRoot.GetString("apiKey");

			// get platform-specific config settings
			ConfigData platformSettings = jujubaseRoot.GetPlatform();
			mTitleSKU = platformSettings.GetString("titleSKU");
			mTitleSKUId = platformSettings.GetString("titleSKUid");

			if (persistentState != null && persistentState != string.Empty)
			{
				Deserialize(persistentState);
			}
			else
			{
				// assign new JujuBase GUID
				mJujuBaseGUID = System.Guid.NewGuid().ToString();
			}

            MonoSingleton<JujuBase>.InitSingleton();
		}
		else
		{
			Debug.LogWarning("JujuBase: singleton already created!");
		}
	}

	public static void PostEvent(string eventName, string eventStatus, string eventDataJson, JujuBase.EventQueue queue)
	{
		// The parsed object is thrown away; in debug builds this parse only checks that the
		// payload is valid JSON.
		if(Debug.isDebugBuild)
		{
			JujuBaseUtils.JsonObj.Create(JujuBaseUtils.jsonQuotes(eventDataJson));	// validates if eventDataJson is in valid json format
		}

		JujuBase.Request eventReq = new JujuBase.Request();
		eventReq.requestType = RequestType.Evnt;
		// Takes the current session id, which ResetSession sets, so events posted before Start
		// carry whatever session id is set at that moment.
		eventReq.sessionId = mSessionId;
		eventReq.eventCount = mEventCount++;
		eventReq.eventName = eventName;
		eventReq.eventStatus = eventStatus != string.Empty ? eventStatus : "none";
		eventReq.eventDataJson = eventDataJson;
		eventReq.eventTimeStamp = JujuBaseUtils.GetTimeStamp();

		if(queue == JujuBase.EventQueue.Critical)
		{
			mPendingRequestsCritical.Enqueue(eventReq);
		}
		else if(queue == JujuBase.EventQueue.NonCritical)
		{
			// Dropping the oldest entry keeps the queue at MaxPendingRequests: with 512 queued,
			// one is removed and the new event brings the count back to 512.
			if(mPendingRequestsNonCritical.Count >= MaxPendingRequests)
			{ mPendingRequestsNonCritical.Dequeue(); }
			mPendingRequestsNonCritical.Enqueue(eventReq);
		}
		else		// EventQueue.Spam
		{
			if(mPendingRequestsSpam.Count >= MaxPendingRequests)
			{ mPendingRequestsSpam.Dequeue(); }
			mPendingRequestsSpam.Enqueue(eventReq);
		}
	}

	public static string PersistentState
	{
		// Saves the session record, current user id, GUID and the three event queues; the login
		// and immediate queues are not saved.
		get { return Serialize();}
	}
	
	/// <summary>
	/// No callback is set, so if the request times out, HandleRequestResult requeues it rather than
	/// dropping it.
	/// </summary>
	public static void SetFacebookLogin(string accessToken)
	{
		JujuBase.Request loginReq = new JujuBase.Request();
		loginReq.requestType = RequestType.Login;
		loginReq.userFBAccessTok = accessToken;
		mPendingRequestsLogin.Enqueue(loginReq);
	}

	/// <summary>
	/// A null id falls back to the current mUserId. Null email, name or password become empty
	/// strings, so both name and password are non-null and CreateLoginJson picks the id login body
	/// rather than the anonymous one.
	/// </summary>
	public static void SetJujuBaseLogin(string newUserId, string email, string username, string password, JujuBase.Callback loginCallback)
	{
		JujuBase.Request loginReq = new JujuBase.Request();
		loginReq.callback = loginCallback;
		loginReq.requestType = RequestType.Login;
		loginReq.userId = newUserId != null ? newUserId : mUserId;
		loginReq.userEmail = email != null ? email : string.Empty;
		loginReq.userName = username != null ? username : string.Empty;
		loginReq.userPassword = password != null ? password : string.Empty;
		mPendingRequestsLogin.Enqueue(loginReq);
	}

	/// <summary>
	/// All user fields stay null, so CreateLoginJson falls through to the anonymous body.
	/// </summary>
	public static void SetAnonymousLogin(JujuBase.Callback callback)
	{
		JujuBase.Request loginReq = new JujuBase.Request();
		loginReq.requestType = RequestType.Login;
		loginReq.callback = callback;
		mPendingRequestsLogin.Enqueue(loginReq);
	}

	/// <summary>
	/// The immediate queue is served only while logged in; if this request is reached while logged
	/// out, the loop drops it and calls the callback with null.
	/// </summary>
	public static void PostJujubaseRegistration(string email, string username, string password, string birthdate, JujuBase.Callback callback)
	{
		JujuBase.Request regReq = new JujuBase.Request();
		regReq.requestType = RequestType.Register;
		regReq.callback = callback;
		regReq.sessionId = mSessionId;
		regReq.userEmail = email;
		regReq.userName = username;
		regReq.userPassword = password;
		regReq.userBirthdate = birthdate;
		mPendingRequestsImmediate.Enqueue(regReq);
	}

	/// <summary>
	/// Sends no callback, so a null result puts it back on the queue until a send gets any
	/// response.
	/// </summary>
	public static void PostDeviceInformation()
	{
		JujuBase.Request deviceInfoReq = new JujuBase.Request();
		deviceInfoReq.requestType = RequestType.DeviceInfo;
		mPendingRequestsImmediate.Enqueue(deviceInfoReq);
	}

	public static bool IsInitialized
	{
		get { return mIsInitialized; }
	}

	public static bool IsLoggedIn
	{
		get { return mConnectState == ConnectState.LoggedIn; }
	}
	
	public static bool IsRegisteredWithJujuBase
	{
		get { return mHasRegisteredWithJujuBase; }
	}

	public static string UserName
	{
		get { return mUserName; }
	}

	/// <summary>
	/// Setting this false pauses the loop between requests; queued requests stay in place.
	/// </summary>
	public static bool JujuBaseProcessingEnabled
	{
		get { return mProcessPendingRequests; }
		set { mProcessPendingRequests = value; }
	}

	/// <summary>
	/// Queued with the logins so it runs before pending events. When processed, it clears the
	/// credentials and replaces every queue, discarding whatever is still waiting.
	/// </summary>
	public static void ResetAll(JujuBase.Callback callback)
	{
		JujuBase.Request resetRequest = new JujuBase.Request();
		resetRequest.requestType = RequestType.Reset;
		resetRequest.callback = callback;
		mPendingRequestsLogin.Enqueue(resetRequest);
	}

	void Start()
	{
		// Runs first so the saved session record is queued and a fresh session id exists before
		// the first login.
		ResetSession();
		// Cleared so that retried logins stay anonymous until a login response supplies an id.
		mUserId = string.Empty;

		// temporarily set this to automatically log in when we start up
		if (mLastSessionUserId == string.Empty)
		{
			SetAnonymousLogin(null);
		}
		else
		{
			SetJujuBaseLogin(mLastSessionUserId, null, null, null, null);
		}
		mLastSessionUserId = string.Empty;					// reset for usage throughout the current session

		PostDeviceInformation();

		StartCoroutine(ProcessRequestsLoop());

		JujuBaseProcessingEnabled = true;

		mIsInitialized = true;
	}

	/// <summary>
	/// Each pass handles at most one login, then either one immediate request or, when that queue
	/// is empty and the state is logged in, one request from the highest-priority non-empty event
	/// queue. Each handled request is awaited to completion before the next.
	/// </summary>
	IEnumerator ProcessRequestsLoop()
	{
		while(true)
		{
			if (mProcessPendingRequests)
			{
				if (mPendingRequestsLogin.Count > 0)
				{
					yield return StartCoroutine(ProcessNextRequest(mPendingRequestsLogin));
				}
				if (mPendingRequestsImmediate.Count > 0)
				{
					// Immediate requests need an auth token, so they are sent only while logged
					// in.
					if (mConnectState == ConnectState.LoggedIn)
					{
						yield return StartCoroutine(ProcessNextRequest(mPendingRequestsImmediate));
					}
					else
					{
						// if we cant process the immediate request due to login failed, then notify callback and drop it
						Request req = mPendingRequestsImmediate.Dequeue();
						if(req.callback != null)
						{
							req.callback(null);		// invoke a null result to indicate failure
						}
					}
				}

				// always process login requests before others
				else if (mConnectState == ConnectState.LoggedIn)
				{
					if (mPendingRequestsCritical.Count > 0)					// Critical
					{
						yield return StartCoroutine(ProcessNextRequest(mPendingRequestsCritical));
					}
					else if (mPendingRequestsNonCritical.Count > 0)	// NonCritical 
					{
						yield return StartCoroutine(ProcessNextRequest(mPendingRequestsNonCritical));
					}
					else if (mPendingRequestsSpam.Count > 0)		// Spam
					{
						yield return StartCoroutine(ProcessNextRequest(mPendingRequestsSpam));
					}
					else
					{
						yield return new WaitForSeconds(1.0f);	  // wait for more requests
					}
				}
				else
				{
					// While logged out with no immediate work, it waits five seconds and then
					// queues a new login if none is pending.
					yield return new WaitForSeconds(5.0f);

					// if we still havent logged in and no attempts are queued, then we need to login and try again
					if (mConnectState != ConnectState.LoggedIn && mPendingRequestsLogin.Count == 0)
					{
						// Empty after Start or ResetAllInternal; a successful login sets it, so
						// retries reuse that identity.
						if (mUserId == string.Empty)
						{
							SetAnonymousLogin(null);
						}
						else
						{
							SetJujuBaseLogin(mUserId, null, null, null, null);
						}
					}
				}
			}
			else
			{
				yield return new WaitForSeconds(0.5f);	// check for request processing activation
			}
		}
	}

	/// <summary>
	/// The request leaves the queue before sending. On a retry, HandleRequestResult puts it at the
	/// back, behind the others in the same queue.
	/// </summary>
	IEnumerator ProcessNextRequest(Queue<Request> queue)
	{
		Request req = queue.Dequeue();
		switch(req.requestType)
		{
			case RequestType.Login:
			{
				string loginJson = CreateLoginJson(req);
				yield return StartCoroutine(SendRequest(JujuHttpCmd.POST, "account/login", loginJson, null));
	
				// processCallback is false because the login branch calls the callback itself once
				// it has updated the login state.
				if(HandleRequestResult(mHttpJsonResult, req, queue, false))
				{
					// Takes the token and identity from the response; the token goes into every
					// later request except logins.
					JujuBaseUtils.JsonObj loginJsonObj = JujuBaseUtils.JsonObj.Create(mHttpJsonResult);
					mAuthToken = loginJsonObj.GetString("auth_token");
					mUserId = loginJsonObj.GetString("id");
					mUserEmail = loginJsonObj.GetString("email");
					mUserName = loginJsonObj.GetString("username");
					mConnectState = ConnectState.LoggedIn;

					if(mUserEmail != string.Empty || mUserName != string.Empty)
					{
						mHasRegisteredWithJujuBase = true;
					}
					if (req.callback != null)
					{
						req.callback(mHttpJsonResult);
					}
				}
				else if(mHttpJsonResult == null || mHttpJsonResult.Length > 0)
				{
					// Reached for a null result or an error body, and the callback receives that
					// value. An empty body was already requeued by HandleRequestResult, so only a
					// warning is logged.
					if (req.callback != null)
					{
						req.callback(mHttpJsonResult);
					}
				}
				else
				{
					Debug.LogWarning("JujuBase: resubmitting login...");
				}
			}
			break;

			case RequestType.Reset:
			{
				// Replaces every queue, including the one this request came from; the callback
				// receives an empty string.
				ResetAllInternal();
				if (req.callback != null)
				{
					req.callback(string.Empty);
				}
			}
			break;

			case RequestType.DeviceInfo:
			{
				// Uses the user id current at send time, which can be empty if the request is sent
				// before a login supplies one.
				string deviceInfoJson = CreateDeviceInfoJson(mUserId);
				yield return StartCoroutine(SendRequest(JujuHttpCmd.PUT, "users/devices", deviceInfoJson, mAuthToken));

				HandleRequestResult(mHttpJsonResult, req, queue, true);
			}
			break;
	
			case RequestType.Evnt:
			{
				string event_Json = CreateEventJson(req, mUserId);
				yield return StartCoroutine(SendRequest(JujuHttpCmd.POST, "analytics/events", event_Json, mAuthToken));

				HandleRequestResult(mHttpJsonResult, req, queue, true);
			}
			break;

			case RequestType.Session:
			{
				string newsession_Json = CreateSessionJson(req);
				yield return StartCoroutine(SendRequest(JujuHttpCmd.POST, "analytics/sessions", newsession_Json, mAuthToken));

				HandleRequestResult(mHttpJsonResult, req, queue, true);
			}
			break;

			case RequestType.Register:
			{
				string newreg_Json = CreateJujuBaseRegisterJson(req);
				yield return StartCoroutine(SendRequest(JujuHttpCmd.POST, "account/register", newreg_Json, mAuthToken));

				HandleRequestResult(mHttpJsonResult, req, queue, true);
			}
			break;
		}

		yield return null;
	}

	/// <summary>
	/// Returns true only for a non-null, non-empty, non-error result. On null, it calls back with
	/// null if allowed, requeues the request if it has no callback, and marks the connection
	/// Failed. An empty body is always requeued without changing the state. An error body goes to
	/// the callback if allowed.
	/// </summary>
	bool HandleRequestResult(string result, Request req, Queue<Request> queue, bool processCallback)
	{
		bool success = true;

		if (result == null)
		{
			// if we do not have a callback to handle a null result, then resubmit the request. Otherwise drop the request
			if (req.callback != null)
			{
				if (processCallback)
				{
					req.callback(null);		// invoke a null result to indicate failure
				}
			}
			else
			{
				queue.Enqueue(req);
			}
			mConnectState = ConnectState.Failed;
			success = false;
		}
		else if (result == string.Empty)
		{
			queue.Enqueue(req);
			success = false;
		}
		else if (JujuBaseUtils.IsErrorJson(result))
		{
			if (req.callback != null && processCallback)
			{
				req.callback(result);
			}
			success = false;
		}
		else if (req.callback != null && processCallback)
		{
			req.callback(result);
		}

		return success;
	}

	/// <summary>
	/// Clears the identity, token and session id and swaps in empty queues; the GUID, event counter
	/// and stored session record are kept.
	/// </summary>
	void ResetAllInternal()
	{
		mSessionStart = 0;
		mAuthToken = string.Empty;
		mUserId = string.Empty;
		mSessionId = string.Empty;
		mUserEmail = string.Empty;
		mUserName = string.Empty;
		mHasRegisteredWithJujuBase = false;
		mConnectState = ConnectState.NotLoggedIn;
		mPendingRequestsSpam = new Queue<Request>();
		mPendingRequestsNonCritical = new Queue<Request>();
		mPendingRequestsCritical = new Queue<Request>();
		mPendingRequestsImmediate = new Queue<Request>();
		mPendingRequestsLogin = new Queue<Request>();
		mHttpJsonResult = null;
	}

	/// <summary>
	/// Order of choice: access token, then user name plus password, then anonymous.
	/// </summary>
	static string CreateLoginJson(JujuBase.Request eventReq)
	{
		if (eventReq.userFBAccessTok != null)
		{
			return CreateFbLoginJson(eventReq.userFBAccessTok);
		}
		else if (eventReq.userName != null && eventReq.userPassword != null)
		{
			return CreateJbLoginJson(eventReq);
		}
		else
		{
			return CreateAnonymousLoginJson();
		}
	}

	/// <summary>
	/// Assembled as key:value text and passed through JujuBaseUtils.jsonQuotes; only the values
	/// wrapped with Quotes get quotes here.
	/// </summary>
	static string CreateAnonymousLoginJson()
	{
		string str =
			  "{ type:anonymous,"
			+ " data : "
			+ "{"
			+ " deviceId:" + JujuBaseUtils.GetDeviceId(mJujuBaseGUID) + ","
			+ " titleSKU:" + Quotes(mTitleSKU)
			+ "}" +
			" }";

		return JujuBaseUtils.jsonQuotes(str);
	}

	/// <summary>
	/// Includes userId only when an earlier login has set it.
	/// </summary>
	static string CreateFbLoginJson(string accessToken)
	{
		string str =
			  "{ type:facebook,"
			+ " data : "
			+ "{"
			+ " access_token:" + accessToken + ""
			+ ((mUserId != string.Empty) ? ", userId:" + mUserId : string.Empty)
			+ ", deviceId:" + JujuBaseUtils.GetDeviceId(mJujuBaseGUID) + ","
			+ " titleSKU:" + Quotes(mTitleSKU)
			+ "}" +
			" }";

		return JujuBaseUtils.jsonQuotes(str);
	}
	
	/// <summary>
	/// Escapes the email, name and password before quoting them; userId goes in bare.
	/// </summary>
	static string CreateJbLoginJson(JujuBase.Request eventReq)
	{
		string str =
			  "{ type:jb,"
			+ " data : "
			+ "{"
			+ " userId:" + eventReq.userId + ","
			+ " email:" + Quotes(JSONGF.EscapeString(eventReq.userEmail)) + ","
			+ " username:" + Quotes(JSONGF.EscapeString(eventReq.userName)) + ","
			+ " password:" + Quotes(JSONGF.EscapeString(eventReq.userPassword)) + ","
			+ " deviceId:" + JujuBaseUtils.GetDeviceId(mJujuBaseGUID) + ","
			+ " titleSKU:" + Quotes(mTitleSKU)
			+ "}" +
			" }";

		return JujuBaseUtils.jsonQuotes(str);
	}
	
	/// <summary>
	/// Takes the user id as a parameter so the caller decides which id to report.
	/// </summary>
	static string CreateDeviceInfoJson(string userId)
	{
		string str =
			  "{ userId:" + userId + ","
			+ "deviceId:" + JujuBaseUtils.GetDeviceId(mJujuBaseGUID) + ","
			+ "platform:" + JujuBaseUtils.GetPlatform() + ","
			+ "softwareVersion:" + Quotes(NordeniaSystemUtils.GetOSVersion()) + ","
			+ "manufacturer:" + Quotes(NordeniaSystemUtils.GetManufacturer()) + ","
			+ "model_major:" + Quotes(NordeniaSystemUtils.GetModelMajor()) + ","
			+ "model_minor:" + Quotes(NordeniaSystemUtils.GetModelMinor()) + ","
			+ "resolution:" + JujuBaseUtils.GetResolution() + ","
			+ "graphicsAPI:" + Quotes(JujuBaseUtils.GetGraphicsAPI()) + ","
			+ "graphicsAPIVersion:" + Quotes(NordeniaSystemUtils.GetOpenGLVersion()) + "}"
			;

		return JujuBaseUtils.jsonQuotes(str);
	}

	/// <summary>
	/// The payload goes in raw as nested JSON. sessionId already carries its quotes from
	/// ResetSession.
	/// </summary>
	static string CreateEventJson(JujuBase.Request eventReq, string userId)
	{
		string str =  "{ userId:" +  userId
					+ ",sessionId:" + eventReq.sessionId
					+ ",sessionEventCount:" + eventReq.eventCount
					+ ",name:" + eventReq.eventName
					+ ",status:" + eventReq.eventStatus
					+ ",platform:" + JujuBaseUtils.GetPlatform()
					+ ",titleId:" + Quotes(mTitleId)
					+ ",date:" + JujuBaseUtils.GetTimeStamp()
					+ ",payload:" + eventReq.eventDataJson + "}";

		return JujuBaseUtils.jsonQuotes(str);
	}

	/// <summary>
	/// The start and end times are written as unsigned numbers.
	/// </summary>
	static string CreateSessionJson(JujuBase.Request eventReq)
	{
		string str = "{sessionId:" + eventReq.sessionId
					+ ",userId:" + mUserId
					+ ",platform:" + JujuBaseUtils.GetPlatform()
					+ ",deviceType:" + Quotes(JujuBaseUtils.GetDeviceType())
					+ ",deviceId:" + JujuBaseUtils.GetDeviceId(mJujuBaseGUID) 
					+ ",titleId:" + Quotes(mTitleId)
					+ ",titleSKUId:" + Quotes(mTitleSKUId)
					+ ",dateStarted:" + eventReq.sessionStart
					+ ",dateEnded:" + eventReq.sessionEnd + "}";

		return JujuBaseUtils.jsonQuotes(str);
	}

	static string CreateJujuBaseRegisterJson(JujuBase.Request eventReq)
	{
		string str =
			  "{type:jb,"
			+ " user:"
			+ "{id:" + mUserId + ","
			+ "username:" + Quotes(JSONGF.EscapeString(eventReq.userName)) + ","
			+ "email:" + Quotes(JSONGF.EscapeString(eventReq.userEmail)) + ","
			+ "password:" + Quotes(JSONGF.EscapeString(eventReq.userPassword)) + ","
			+ "birthDate:" + Quotes(JSONGF.EscapeString(eventReq.userBirthdate)) + "},"
			+ " device:"
			+ "{deviceId:" + JujuBaseUtils.GetDeviceId(mJujuBaseGUID) + ","
			+ " titleSKU:" + Quotes(mTitleSKU) + "}}";

		return JujuBaseUtils.jsonQuotes(str);
	}

	/// <summary>
	/// Queues the previous session record, subject to the same cap as PostEvent, and then starts a
	/// new session.
	/// </summary>
	static void ResetSession()
	{
		if (mLastSessionReq != null)
		{
			// update the stored request into the queue and it will be sent at a later time
            if(mPendingRequestsNonCritical.Count >= MaxPendingRequests)
            {
                mPendingRequestsNonCritical.Dequeue();
            }
			mPendingRequestsNonCritical.Enqueue(mLastSessionReq);
			mLastSessionReq = null;
		}

		// reset session
		mSessionStart = JujuBaseUtils.GetTimeStamp();
		// The session id is the device id followed by the current timestamp, wrapped in quotes so
		// it can go straight into a JSON body.
		mSessionId = Quotes(JujuBaseUtils.GetDeviceId(mJujuBaseGUID) + JujuBaseUtils.GetTimeStamp());
		mLastSessionReq = new JujuBase.Request();
		mLastSessionReq.requestType = RequestType.Session;
		mLastSessionReq.sessionId = mSessionId;
		mLastSessionReq.sessionStart = (uint)mSessionStart;
		// Stamped when the record is created, so end and start are only moments apart here.
		mLastSessionReq.sessionEnd = (uint)JujuBaseUtils.GetTimeStamp();
	}

	/// <summary>
	/// Always sends an HTTP POST and carries the real verb in X_JB_HTTP_METHOD. The auth header is
	/// added only for a non-empty token, and the signature is computed over the body and title id.
	/// </summary>
	IEnumerator SendRequest(JujuHttpCmd cmd, string name, string json, string authToken)
	{
		mHttpJsonResult = null;

		string urlstr = mBaseURL + "/" + name +  ".json";
		NordeniaDebug.Log("jujubase","JujuBase HTTP url: " + urlstr);
		byte[] content = JujuBaseUtils.strToBytes(json);
		HTTPLite http = new HTTPLite("POST", urlstr, "application/json", content);
		http.addHeader("X_JB_HTTP_METHOD", cmd.ToString());
		if (authToken != null && authToken != string.Empty)
		{
			http.addHeader("X_JB_AUTH_TOKEN", authToken);
		}
		http.addHeader("X_JB_API_KEY", mApiKey);
		http.addHeader("X_JB_SIGNATURE", JujuBaseUtils.GenerateSignature(json, mTitleId));
		http.Send();

		// Allows 30 seconds, checked once per second, so a finished response may be noticed up to
		// a second late.
		float stopTime = Time.time + 30.0f;
		while (!http.IsDone && Time.time < stopTime)
		{
			yield return new WaitForSeconds(1.0f);
		}

		// A timeout or an HTTP error leaves mHttpJsonResult null, which HandleRequestResult treats
		// as a failure.
		if (!http.IsDone)
		{
			http.Abort();
			NordeniaDebug.LogWarning("jujubase","ElteRo HTTP was aborted");
			yield break;
		}
		else if (http.HasError)
		{
			NordeniaDebug.Log("jujubase","ElteRo HTTP error: " + http.Error);
		}
		else
		{
			mHttpJsonResult = http.Message;
			NordeniaDebug.Log("jujubase","ElteRo HTTP got a response");
		}
	}

	static string Serialize()
	{
		SerializeUtil ser = new SerializeUtil();

		ser.SetString("lastSessionRequest", SerializeRequest(mLastSessionReq));
		ser.SetString("lastSessionUserId", mUserId);
		ser.SetString("guid", mJujuBaseGUID);
		ser.SetString("requestsCritical", SerializeRequests(mPendingRequestsCritical));
		ser.SetString("requestsNonCritical", SerializeRequests(mPendingRequestsNonCritical));
		ser.SetString("requestsSpam", SerializeRequests(mPendingRequestsSpam));

		return ser.SerializedState;
	}

	/// <summary>
	/// The Critical queue is restored whole, while the other two are trimmed from the front down to
	/// MaxPendingRequests.
	/// </summary>
	static void Deserialize(string serializedState)
	{
		if (serializedState == null || serializedState == string.Empty)
		{
			return;
		}

		SerializeUtil ser = new SerializeUtil(serializedState);

		mLastSessionReq = DeSerializeRequest(ser.GetString("lastSessionRequest"));
		mLastSessionUserId = ser.GetString("lastSessionUserId");
		mJujuBaseGUID = ser.GetString("guid");
		mPendingRequestsCritical = DeSerializeRequests(ser.GetString("requestsCritical"));
		mPendingRequestsNonCritical = DeSerializeRequests(ser.GetString("requestsNonCritical"));
		mPendingRequestsSpam = DeSerializeRequests(ser.GetString("requestsSpam"));

		while(mPendingRequestsNonCritical.Count > MaxPendingRequests)
		{
            mPendingRequestsNonCritical.Dequeue();
		}
		while(mPendingRequestsSpam.Count > MaxPendingRequests)
		{
            mPendingRequestsSpam.Dequeue();
		}
	}

	/// <summary>
	/// Copies the queue into an array in dequeue order and saves each request as one string.
	/// </summary>
	static string SerializeRequests(Queue<Request> reqs)
	{
		SerializeUtil ser = new SerializeUtil();

		string[] reqArray = new string[reqs.Count];
		Request[] reqsToArray = new Request[reqs.Count];
		reqs.CopyTo(reqsToArray, 0);
		for (int i = 0; i < reqsToArray.Length; i++)
		{
			reqArray[i] = SerializeRequest(reqsToArray[i]);
		}
		ser.SetArray("requests", reqArray);

		return ser.SerializedState;
	}

	static Queue<Request> DeSerializeRequests(string serializedState)
	{
		SerializeUtil ser = new SerializeUtil(serializedState);

		Queue<Request> reqs = new Queue<Request>();
		string[] reqArray = ser.GetArray("requests");
		foreach (string str in reqArray)
		{
			reqs.Enqueue(DeSerializeRequest(str));
		}

		return reqs;
	}

	/// <summary>
	/// Nine tab-separated fields. The callback and login fields are left out, and
	/// DeSerializeRequest reads the fields back by fixed position, so each field must be free of
	/// tabs.
	/// </summary>
	static string SerializeRequest(Request req)
	{
		StringBuilder sb = new StringBuilder(256);
		sb.Append(req.requestType.ToString());
		sb.Append('\t');
		sb.Append(req.sessionId);
		sb.Append('\t');
		sb.Append(req.eventCount);
		sb.Append('\t');
		sb.Append(req.eventName);
		sb.Append('\t');
		sb.Append(req.eventStatus);
		sb.Append('\t');
		sb.Append(req.eventDataJson);
		sb.Append('\t');
		sb.Append(req.eventTimeStamp);
		sb.Append('\t');
		sb.Append(req.sessionStart);
		sb.Append('\t');
		sb.Append(req.sessionEnd);
		return sb.ToString();
	}

	/// <summary>
	/// Expects all nine fields; Parse throws if a numeric field is missing or not a number.
	/// </summary>
	static Request DeSerializeRequest(string str)
	{
		char[] delimiterChars = {'\t'};
		string[] words = str.Split(delimiterChars);

		JujuBase.Request req = new JujuBase.Request();
		req.requestType = ConvertType(words[0]);
		req.sessionId = words[1];
		req.eventCount = Int32.Parse(words[2]);
		req.eventName = words[3];
		req.eventStatus = words[4];
		req.eventDataJson = words[5];
		req.eventTimeStamp = Int32.Parse(words[6]);
		req.sessionStart = UInt32.Parse(words[7]);
		req.sessionEnd = UInt32.Parse(words[8]);

		return req;
	}

	/// <summary>
	/// Only Evnt and Session requests are ever saved, so only these two names are mapped; any other
	/// string becomes Evnt.
	/// </summary>
	static RequestType ConvertType(string str)
	{
		RequestType type = RequestType.Evnt;
		if (String.Compare(str, "Evnt") == 0)
			type = RequestType.Evnt;
		else if (String.Compare(str, "Session") == 0)
			type = RequestType.Session;
		else
			type = RequestType.Evnt;		// default

		return type;
	}

	void Update()
	{
	}

	/// <summary>
	/// Adds quotes without escaping, so callers escape user text with JSONGF.EscapeString first.
	/// </summary>
	public static string Quotes(string str)
	{
		return "\"" + str + "\"";		
	}
}
