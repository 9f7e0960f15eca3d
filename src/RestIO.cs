/*
 * Sends the game's HTTP calls to one server from a persistent MonoBehaviour singleton, runs each
 * as a coroutine over Unity's WWW, and reports results to arrays of callbacks taking (result,
 * error, userState). Request sends GET to GetMethod and every other verb to PostMethod. Both
 * attach a bearer token and map the response STATUS header to a result or to a BaseException
 * subclass carrying a numeric code. When the held token is within two minutes of expiry, the call
 * is saved as a RequestParams and either starts GetToken or waits in two paired queues. After a
 * refresh, RelaunchAfterTokenRefresh rebuilds Request<T> by reflection, and Update replays queued
 * calls one per frame while no refresh is running. Update also posts a periodic connection
 * heartbeat once a user id is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Reflection;
using Newtonsoft.Json;

/// <summary>
/// Lives on one GameObject kept across scene loads; other code reaches it through the static
/// instance set in Awake, and every coroutine it starts runs on that object.
/// </summary>
public class RestIO : MonoBehaviour, IDisposable {
    #region Enums and Structs
    /// <summary>
    /// Groups an HttpWebResponse, the HttpWebRequest that produced it and a callback taking a
    /// result and an error.
    /// </summary>
    public class Response
    {
        public HttpWebResponse httpResponse;
        public HttpWebRequest request;
        public Action<object, Exception> callback;
    }
	/// <summary>
	/// Snapshot of one Request call's arguments, taken when the token must be refreshed first. type
	/// holds the generic argument T so RelaunchAfterTokenRefresh can rebuild Request&lt;T&gt;
	/// through MakeGenericMethod. userState here is the caller's own state, separate from the
	/// RequestParams object that travels as GetToken's userState.
	/// </summary>
	public class RequestParams
	{
		public string controler;
		public string method;
		public object obj;
		public System.Action<object, Exception, object>[] callback;
		public object userState;
		public bool displayLoader = true;
		public bool jsonReturn = true;
		public RESTMethod verb;
		public Type type;
	}

    /// <summary>
    /// GET goes to GetMethod; POST, PUT and DELETE are all sent as a WWW POST whose
    /// X-HTTP-Method-Override header carries the verb name.
    /// </summary>
    public enum RESTMethod
    {
        GET, POST, PUT, DELETE
    }

    public enum ErrorCode
    {
        Notfound, Exist
    }

    #endregion

    #region Variables
    /// <summary>
    /// Set in Awake to the most recent RestIO to wake, and cleared by Dispose.
    /// </summary>
    public static RestIO instance;

    /// <summary>
    /// Base address; requests append "/controler/method" and the token call appends "/token". Being
    /// serialized, a value set in the Inspector overrides this default.
    /// </summary>
    [SerializeField] private string url = "https://www.game-server.example";
    
    /// <summary>
    /// Shown while a request or token call runs with displayLoader true; it must be assigned in
    /// that case, since SetActive is called on it directly.
    /// </summary>
    public GameObject loader;

    /// <summary>
    /// Seconds between heartbeat posts in Update; elapsedTime accumulates frame time toward it and
    /// resets to zero on each tick.
    /// </summary>
    public float connectedRequestInterval;
    public float elapsedTime;
    /// <summary>
    /// The heartbeat runs only while this is above zero.
    /// </summary>
    public int userId;
	public GameLauncher.Platform platform;

    /// <summary>
    /// Registration id sent with the heartbeat; while it is empty, a heartbeat tick fetches it from
    /// GCMRegister instead of posting, so the first post comes one interval later.
    /// </summary>
    public string gcmID = string.Empty;

    /// <summary>
    /// Last token from GetToken; its access_token becomes the bearer header. While null, requests
    /// are sent with no authorization header and no refresh is attempted.
    /// </summary>
    private Token _token;
    /// <summary>
    /// Local time after which the token is treated as expired: receipt time plus 300 minutes,
    /// ignoring Token.expires_in.
    /// </summary>
    private DateTime _tokenExpire;
    /// <summary>
    /// True from the start of GetToken until the refresh finishes; while set, new expired-token
    /// requests are queued instead of starting another GetToken, and Update replays nothing.
    /// GetToken clears it on success unless the callback is RelaunchAfterTokenRefresh, which clears
    /// it itself after reissuing its request.
    /// </summary>
    private bool _resquestingToken;
    /// <summary>
    /// Paired with _coroutineParams: both are enqueued together, so entry N of one matches entry N
    /// of the other, and Update dequeues from both at once.
    /// </summary>
    private Queue<Action<object, Exception, object>> _resendCoroutine = new Queue<Action<object, Exception, object>>();
	private Queue<RequestParams> _coroutineParams = new Queue<RequestParams>();
    /// <summary>
    /// Static, so shared by every RestIO instance; Update holds it while checking and dequeuing the
    /// replay queues.
    /// </summary>
    public static readonly object _lockStatement = new object();
    public HubClient hubClient;
    #endregion

    #region property 
    public Token Token { get { return _token; } }
    #endregion

    #region Init
    /// <summary>
    /// Registers this object as the singleton and keeps it across scene loads, so coroutines
    /// started on it keep running through scene changes.
    /// </summary>
    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        tag = "Destroy-Zone";
    }
    #endregion

    void Update()
    {
		// At most one queued request is replayed per frame, and only when both queues hold the
		// same non-zero count and no token fetch is running. The replay calls
		// RelaunchAfterTokenRefresh with no error, so it reissues the saved call.
		lock (_lockStatement) {
			if (_resendCoroutine.Count > 0 && _coroutineParams.Count == _resendCoroutine.Count && !_resquestingToken) {
				_resendCoroutine.Dequeue().Invoke(null, null, _coroutineParams.Dequeue());
			}
		}

		// Heartbeat: with connectedRequestInterval 30, elapsedTime crosses 30 after about 30
		// seconds of frames, resets to 0 and posts Connection/Connect with the user id, GCM id and
		// app version. The reply is parsed as ConnectionS and ConnectedCallback only logs it.
		if (userId > 0)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= connectedRequestInterval)
            {
                elapsedTime = 0;
                    if (!string.IsNullOrEmpty(gcmID))
                    {
                        StartCoroutine(PostMethod<ConnectionS>("Connection", "Connect", 
                            new ConnectionS { userId = userId, GmcId = gcmID, version = Application.version }, 
                            new Action<object, Exception, object>[] { ConnectedCallback }));
                    }
                    else {
                        gcmID = GCMRegister.instance.GetGCMID();
                    }
            }
        }
    }

    /// <summary>
    /// The heartbeat result only goes to the Unity log; a failed heartbeat is simply posted again
    /// at the next interval tick.
    /// </summary>
    void ConnectedCallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            Debug.Log("Connected request ok");
        }
        else
        {
            Debug.LogError("Connected request error " + error.Message);
        }
    }

    #region Handling Call

    /// <summary>
    /// Entry point for all calls. T is the type the response body is deserialized into, callback
    /// entries receive (result, error, userState) in array order, and verb only picks the route.
    /// RelaunchAfterTokenRefresh looks this method up by name, so adding another public method
    /// named Request would make that lookup ambiguous.
    /// </summary>
    public void Request<T>(string controler, string method, object obj, Action<object, Exception, object>[] callback, 
                            object userState = null, bool displayLoader = true, bool jsonReturn = true, 
                            RESTMethod verb = RESTMethod.POST)
    {
        switch (verb)
        {
            case RESTMethod.GET:
                StartCoroutine(GetMethod<T>(controler, method, obj, callback, userState, displayLoader, jsonReturn));
                break;

            case RESTMethod.POST:
                StartCoroutine(PostMethod<T>(controler, method, obj, callback, userState, displayLoader, jsonReturn, verb));
                break;

            default:
                StartCoroutine(PostMethod<T>(controler, method, obj, callback, userState, displayLoader, jsonReturn, verb));
                break;
        }
    }

    /// <summary>
    /// Callback given to GetToken for a request that hit an expired token, and the action Update
    /// replays for queued ones; userState is the saved RequestParams.
    /// </summary>
    private void RelaunchAfterTokenRefresh(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            var request = (RequestParams)userState;
            if (request != null)
            {
                // Invoke needs every parameter, optional ones included, so all eight saved values
                // are passed in Request's parameter order.
                var method = this.GetType().GetMethod("Request");
                MethodInfo generic = method.MakeGenericMethod(request.type);
                generic.Invoke(this, new object[]{  request.controler, request.method, request.obj, 
                                                    request.callback, request.userState, request.displayLoader, 
                                                    request.jsonReturn, request.verb });
                // Cleared only after the reissue. StartCoroutine runs the new coroutine's first
                // step synchronously, and with the fresh token that step sends directly without
                // reading the flag.
                _resquestingToken = false;
            }

        }
        else
        {
            // Refresh failed: shows a translated yes/no auth error popup and clears the flag so
            // Update may replay queued requests, which can start another refresh while the held
            // token is still expired. It then fails the original request's callbacks with the
            // refresh error.
            var newPopup = PopUpManager.Instance.Show(PopUpManager.PopUpType.YesNo, TranslationManager.GetTranslationStatic("AuthErrorMessage", "Errors") 
                                                                        + ". Error code : " + error.Message, TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors")) as PopUpInfo;
            _resquestingToken = false;
            var failedRequest = (RequestParams)userState;
            if (failedRequest != null)
            {
                for (int i = 0; i < failedRequest.callback.Length; i++)
                {
                    if (failedRequest.callback[i] != null)
                    {
                        failedRequest.callback[i].Invoke(null, error, failedRequest.userState);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends a GET and delivers its outcome to callback. When obj is not null, its ToString is
    /// added as ?id=, so controler "User", method "Get" and obj 42 request url + "/User/Get?id=42".
    /// The callback array must not be null, as its Length is read on every outcome.
    /// </summary>
    private IEnumerator GetMethod<T>(string controler, string method, object obj, Action<object, Exception, object>[] callback, object userState = null, bool displayLoader = true, bool jsonReturn = true)
    {
        if (displayLoader)
        {
            loader.SetActive(true);
        }

        WWW download = null;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Connection", "close");
        // Set when the token is close to expiry; the request is then not sent here but handed to
        // the refresh path.
        bool resetToken = false;
        if (_token != null)
        {
            // Uses the token only if it is still valid two minutes from now. A token fetched at
            // minute 0 expires at minute 300, so from minute 298 on the call goes through a
            // refresh.
            if (DateTime.Now.AddMinutes(2) < _tokenExpire)
            {
                headers.Add("authorization", "bearer " + _token.access_token);
            }
            else
            {
                resetToken = true;

				// The first expired call starts GetToken with its own parameters; calls arriving
				// while that fetch runs are queued and replayed by Update once it ends.
				if(!_resquestingToken)
				{
					RequestParams request = new RequestParams
					{
						callback = callback,
						controler = controler,
						displayLoader = displayLoader,
						jsonReturn = jsonReturn,
						method = method,
						obj = obj,
						userState = userState,
						verb = RESTMethod.GET,
						type = typeof(T)
					};

					StartCoroutine(GetToken(RelaunchAfterTokenRefresh, userState: request));
				}
				else
				{
					_resendCoroutine.Enqueue(RelaunchAfterTokenRefresh);
					_coroutineParams.Enqueue(new RequestParams
					{
						callback = callback,
						controler = controler,
						displayLoader = displayLoader,
						jsonReturn = jsonReturn,
						method = method,
						obj = obj,
						userState = userState,
						verb = RESTMethod.GET,
						type = typeof(T)
					});
				}

                // Waits one frame, then the coroutine ends without sending, because resetToken
                // skips the block below.
                yield return null;
            }
        }

        if (!resetToken) {
            if (obj != null) {
                download = new WWW(url + "/" + controler + "/" + method + "?id=" + obj, null, headers);

            }
            else {
                download = new WWW(url + "/" + controler + "/" + method, null, headers);
            }
        
            yield return download;

            // The outcome is chosen by substring match on the STATUS header line, in this order:
            // 409 SQLException (code 102), 406 ExistException with the body (105), 204
            // NotExistException (104), 401 AuthException with the body (106), 400 DoublonException
            // (103), 200 success, and anything else InternetException with download.error (101).
            // For example, "HTTP/1.1 406 Not Acceptable" yields an ExistException carrying the
            // response text.
            if (download.responseHeaders.Count > 0) {
                if (download.responseHeaders["STATUS"].Contains("409")) {
                    for (int i = 0; i < callback.Length; i++) {
                        if (callback[i] != null) {
                            callback[i].Invoke(null, new SQLException(), userState);
                        }
                    }
                }
                else if (download.responseHeaders["STATUS"].Contains("406")) {
                    for (int i = 0; i < callback.Length; i++) {
                        if (callback[i] != null) {
                            callback[i].Invoke(null, new ExistException(download.text), userState);
                        }
                    }
                }
                else if (download.responseHeaders["STATUS"].Contains("204")) {
                    for (int i = 0; i < callback.Length; i++) {
                        if (callback[i] != null) {
                            callback[i].Invoke(null, new NotExistException(), userState);
                        }
                    }
                }
                else if (download.responseHeaders["STATUS"].Contains("401")) {
                    for (int i = 0; i < callback.Length; i++) {
                        if (callback[i] != null) {
                            callback[i].Invoke(null, new AuthException(download.text), userState);
                        }
                    }
                }
                else if (download.responseHeaders["STATUS"].Contains("400"))
                {
                    for (int i = 0; i < callback.Length; i++)
                    {
                        if (callback[i] != null)
                        {
                            callback[i].Invoke(null, new DoublonException(), userState);
                        }
                    }
                }
                else if (download.responseHeaders["STATUS"].Contains("200")) {
                    // When jsonReturn is false, parsing is skipped and callbacks get a null
                    // result. The try also wraps the callback calls, so an exception thrown inside
                    // a callback is then passed as the error to every callback, including any
                    // already called with the result.
                    try
                    {
                        if (jsonReturn)
                        {
                            var obj1 = JsonConvert.DeserializeObject<T>(download.text);
                            for (int i = 0; i < callback.Length; i++)
                            {
                                if (callback[i] != null)
                                {
                                    callback[i].Invoke(obj1, null, userState);
                                }

                            }
                        }
                        else
                        {
                            for (int i = 0; i < callback.Length; i++)
                            {
                                if (callback[i] != null)
                                {
                                    callback[i].Invoke(null, null, userState);
                                }

                            }
                        }

                    }
                    catch (Exception e)
                    {
                        for (int i = 0; i < callback.Length; i++)
                        {
                            if (callback[i] != null)
                            {
                                callback[i].Invoke(null, e, userState);
                            }
                        }
                    }
                }
                else {
                    for (int i = 0; i < callback.Length; i++) {
                        if (callback[i] != null) {
                            callback[i].Invoke(null, new InternetException(download.error), userState);
                        }
                    }
                }
            }
            else if (!string.IsNullOrEmpty(download.error)) {
                for (int i = 0; i < callback.Length; i++)
                {
                    if (callback[i] != null)
                    {
                        callback[i].Invoke(null, new InternetException(download.error), userState);
                    }
                }
            }
            else
            {
                // No headers and no error is handled like a 200: the body is parsed, or ignored
                // when jsonReturn is false.
                try
                {
                    if (jsonReturn)
                    {
                        var obj1 = JsonConvert.DeserializeObject<T>(download.text);
                        for (int i = 0; i < callback.Length; i++)
                        {
                            if (callback[i] != null)
                            {
                                callback[i].Invoke(obj1, null, userState);
                            }

                        }
                    }
                    else
                    {
                        for (int i = 0; i < callback.Length; i++)
                        {
                            if (callback[i] != null)
                            {
                                callback[i].Invoke(null, null, userState);
                            }

                        }
                    }

                }
                catch (Exception e)
                {
                    for (int i = 0; i < callback.Length; i++)
                    {
                        if (callback[i] != null)
                        {
                            callback[i].Invoke(null, e, userState);
                        }
                    }
                }
            }

            // Reached only on the sending path; on the refresh path the loader is left as it was.
            if (displayLoader) {
                loader.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Sends obj as a JSON body with a WWW POST, with verb in X-HTTP-Method-Override, so PUT and
    /// DELETE reach the server as POST plus that header. Token handling, refresh queuing and status
    /// mapping match GetMethod. The saved RequestParams keeps the caller's verb, so the relaunch
    /// returns here with it.
    /// </summary>
    private IEnumerator PostMethod<T>(string controler, string method, object obj, Action<object, Exception, object>[] callback, 
                                        object userState = null, bool displayLoader = true, 
                                        bool jsonReturn = true, RESTMethod verb = RESTMethod.POST)
    {
        if (displayLoader)
        {
            loader.SetActive(true);
        }


        //Serialise and send the body
        string json = JsonConvert.SerializeObject(obj);
        // The body is built before the token check, so it is serialized even when the call is
        // deferred; the relaunch serializes RequestParams.obj again.
        byte[] body = System.Text.Encoding.UTF8.GetBytes(json);
        Dictionary<string, string> headers = new Dictionary<string, string>();
        //Content type json
        WWW download = null;

        headers.Add("Content-Type", "application/json");
        headers.Add("Connection", "close");
        headers.Add("X-HTTP-Method-Override", verb.ToString());
        bool resetToken = false;
        if (_token != null)
        {
            if (DateTime.Now.AddMinutes(2) < _tokenExpire)
            {
                headers.Add("authorization", "bearer " + _token.access_token);
            }
            else
            {
                resetToken = true;
			
				if(!_resquestingToken)
				{
					RequestParams request = new RequestParams
					{
						callback = callback,
						controler = controler,
						displayLoader = displayLoader,
						jsonReturn = jsonReturn,
						method = method,
						obj = obj,
						userState = userState,
						verb = verb,
						type = typeof(T)
					};
					StartCoroutine(GetToken(RelaunchAfterTokenRefresh, userState: request));
				}
				else
				{
					_resendCoroutine.Enqueue(RelaunchAfterTokenRefresh);
					_coroutineParams.Enqueue(new RequestParams
					{
						callback = callback,
						controler = controler,
						displayLoader = displayLoader,
						jsonReturn = jsonReturn,
						method = method,
						obj = obj,
						userState = userState,
						verb = verb,
						type = typeof(T)
					});
				}

                yield return null;
            }
        }
        
        if (!resetToken) {
            // Unlike GET, obj never goes in the URL; the address is url + "/" + controler + "/" +
            // method.
            download = new WWW(url + "/" + controler + "/" + method, body, headers);

            yield return download;

            // Same STATUS mapping, callback order and wrapping try as in GetMethod.
            if (download.responseHeaders.Count > 0) {
                if (download.responseHeaders["STATUS"].Contains("409")) {
                    for (int i = 0; i < callback.Length; i++) {
                        if (callback[i] != null) {
                            callback[i].Invoke(null, new SQLException(), userState);
                        }
                    }
                }
                else if (download.responseHeaders["STATUS"].Contains("406")) {
                    for (int i = 0; i < callback.Length; i++) {
                        if (callback[i] != null) {
                            callback[i].Invoke(null, new ExistException(download.text), userState);
                        }
                    }
                }
                else if (download.responseHeaders["STATUS"].Contains("204")) {
                    for (int i = 0; i < callback.Length; i++) {
                        if (callback[i] != null) {
                            callback[i].Invoke(null, new NotExistException(), userState);
                        }
                    }
                }
                else if (download.responseHeaders["STATUS"].Contains("401")) {
                    for (int i = 0; i < callback.Length; i++) {
                        if (callback[i] != null) {
                            callback[i].Invoke(null, new AuthException(download.text), userState);
                        }
                    }
                }
                else if (download.responseHeaders["STATUS"].Contains("400"))
                {
                    for (int i = 0; i < callback.Length; i++)
                    {
                        if (callback[i] != null)
                        {
                            callback[i].Invoke(null, new DoublonException(), userState);
                        }
                    }
                }
                else if (download.responseHeaders["STATUS"].Contains("200")) {
                    try
                    {
                        if (jsonReturn)
                        {
                            var obj1 = JsonConvert.DeserializeObject<T>(download.text);
                            for (int i = 0; i < callback.Length; i++)
                            {
                                if (callback[i] != null)
                                {
                                    callback[i].Invoke(obj1, null, userState);
                                }

                            }
                        }
                        else
                        {
                            for (int i = 0; i < callback.Length; i++)
                            {
                                if (callback[i] != null)
                                {
                                    callback[i].Invoke(null, null, userState);
                                }

                            }
                        }

                    }
                    catch (Exception e)
                    {
                        for (int i = 0; i < callback.Length; i++)
                        {
                            if (callback[i] != null)
                            {
                                callback[i].Invoke(null, e, userState);
                            }
                        }
                    }
                }
                else {
                    for (int i = 0; i < callback.Length; i++) {
                        if (callback[i] != null) {
                            callback[i].Invoke(null, new InternetException(download.error), userState);
                        }
                    }
                }
            }
            else if (!string.IsNullOrEmpty(download.error)) {
                for (int i = 0; i < callback.Length; i++)
                {
                    if (callback[i] != null)
                    {
                        callback[i].Invoke(null, new InternetException(download.error), userState);
                    }
                }
            }
            else
            {
                try
                {
                    if (jsonReturn)
                    {
                        var obj1 = JsonConvert.DeserializeObject<T>(download.text);
                        for (int i = 0; i < callback.Length; i++)
                        {
                            if (callback[i] != null)
                            {
                                callback[i].Invoke(obj1, null, userState);
                            }

                        }
                    }
                    else
                    {
                        for (int i = 0; i < callback.Length; i++)
                        {
                            if (callback[i] != null)
                            {
                                callback[i].Invoke(null, null, userState);
                            }

                        }
                    }

                }
                catch (Exception e)
                {
                    for (int i = 0; i < callback.Length; i++)
                    {
                        if (callback[i] != null)
                        {
                            callback[i].Invoke(null, e, userState);
                        }
                    }
                }
            }

            if (displayLoader) {
                loader.SetActive(false);
            }
        }

    }

    public bool NeedToken()
    {
        return _token == null || DateTime.Now < _tokenExpire;
    }

    /// <summary>
    /// Fetches a token with a password grant, stores it in _token, then calls callback with
    /// (_token, error, userState). On failure, _token keeps its previous value and that value is
    /// still passed. The flag is set first, so other requests queue until it is cleared.
    /// </summary>
    public IEnumerator GetToken(Action<object, Exception, object> callback, string email = "", string pwd = "", bool displayLoader = true, object userState = null)
    {
        _resquestingToken = true;
        if (displayLoader)
        {
            loader.SetActive(true);
        }
        // Falls back to the credentials saved in PlayerPrefs under "email" and "pwd" only when
        // both arguments are empty; passing just one leaves the other empty.
        if (email == string.Empty && pwd == string.Empty)
        {
            email = PlayerPrefs.GetString("email");
            pwd = PlayerPrefs.GetString("pwd");
        }
        // Form-encoded body. Each value is URI-escaped so characters such as & or = in a password
        // do not split fields, and null becomes empty.
        string bodyString = "username=" + Uri.EscapeDataString(email ?? string.Empty) + "&password=" + Uri.EscapeDataString(pwd ?? string.Empty) + "&grant_type=password";
        byte[] body = System.Text.Encoding.UTF8.GetBytes(bodyString);
        Dictionary<string, string> headers = new Dictionary<string, string>();
        WWW download = null;
        headers.Add("Connection", "close");
        headers.Add("X-HTTP-Method-Override", RESTMethod.POST.ToString());

        download = new WWW(url + "/token", body, headers);
        yield return download;
        if (download.responseHeaders.Count > 0)
        {
            // A 400 is treated as bad credentials and reported as AuthException with
            // download.error.
            if (download.responseHeaders["STATUS"].Contains("400"))
            {
                Debug.Log("bad auth " + download.error);
                callback(_token, new AuthException(download.error), userState);
            }
            else if (download.responseHeaders["STATUS"].Contains("200"))
            {
                try
                {
                    _token = JsonConvert.DeserializeObject<Token>(download.text);
                    if (_token != null)
                    {
                        // Fixed lifetime of 300 minutes from receipt; the server's expires_in is
                        // not used.
                        _tokenExpire = DateTime.Now.AddMinutes(300);
                        // Delegate equality compares target and method, so a callback built from
                        // RelaunchAfterTokenRefresh on this instance matches here. That callback
                        // clears the flag itself after reissuing its request; for any other caller
                        // the flag is cleared here.
                        if (callback != RelaunchAfterTokenRefresh)
                        {
                            _resquestingToken = false;
                        }
                        callback(_token, null, userState);
                    }
                    else
                    {
                        // A body of JSON null deserializes to null and is reported as
                        // NullReferenceException.
                        callback(_token, new NullReferenceException(), userState);
                    }


                }
                catch (Exception e)
                {
                    callback(_token, e, userState);
                }
            }

            else
            {
                callback(_token, new InternetException(download.error), userState);
            }
        }
        else if (!string.IsNullOrEmpty(download.error))
        {
            callback(_token, new InternetException(download.error), userState);
        }

        if (displayLoader)
        {
            loader.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// Reset singleton.
    /// </summary>
    public void Dispose()
    {
        // Clears only the static reference; this component, its object and any running coroutine
        // remain.
        instance = null;
    }
}
#region Custom Exceptions

/// <summary>
/// Used for a 401 response and for a 400 reply to the token call; code 106.
/// </summary>
public class AuthException : BaseException
{
    public AuthException(string message) :base(message)
    {
        codeError = 106;
    }
}


/// <summary>
/// Used for a 406 response, with the response body as the message; code 105.
/// </summary>
public class ExistException : BaseException
{
    public ExistException(string message) : base(message)
    {
        codeError = 105;
    }
}

/// <summary>
/// Used for a 204 response; code 104.
/// </summary>
public class NotExistException : BaseException
{
    public NotExistException() : base("Value not exist")
    {
        codeError = 104;
    }
}
 
/// <summary>
/// Used for a 400 response to a regular request; code 103.
/// </summary>
public class DoublonException : BaseException
{
    public DoublonException() : base("There are doublons in base")
    {
        codeError = 103;
    }
}

/// <summary>
/// Used for a 409 response; code 102.
/// </summary>
public class SQLException : BaseException
{
    public SQLException() : base("Data base does not respond")
    {
        codeError = 102;
    }
}

/// <summary>
/// Used for unrecognised statuses and failed transfers, with WWW's error text as the message; code
/// 101.
/// </summary>
public class InternetException : BaseException
{
    public InternetException(string message) : base(message)
    {
        codeError = 101;
    }
}

/// <summary>
/// Base of the custom request errors. Each subclass constructor sets codeError to a fixed number
/// from 101 to 106, which callers can read after casting the Exception a callback receives.
/// </summary>
public class BaseException : Exception
{
    public int codeError;
    public BaseException(string message) : base(message)
    {

    }
}

#endregion
#region Entity


/// <summary>
/// Class representing a Token
/// </summary>
[Serializable]
public class Token
{
    /// <summary>
    /// Sent as "bearer " + access_token in the authorization header.
    /// </summary>
    public string access_token;
    /// <summary>
    /// Filled when the token reply is parsed but not read by RestIO, which sets expiry to a fixed
    /// 300 minutes.
    /// </summary>
    public int expires_in;
}

#endregion
