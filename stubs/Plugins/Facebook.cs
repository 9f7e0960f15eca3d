// Stand-in for the Facebook SDK for Unity 7.x (Facebook.Unity): no network; a local user logs in at once and Graph queries are answered from memory.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        DELETE
    }

    public enum OGActionType
    {
        SEND,
        ASKFOR
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IAppInviteResult : IResult
    {
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; internal set; }
    }

    internal class LocalResult : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public Texture2D Texture { get; set; }

        public static LocalResult Of(Dictionary<string, object> dict, string error = null)
        {
            return new LocalResult { ResultDictionary = dict, RawResult = JsonConvert.SerializeObject(dict), Error = error };
        }
    }

    public static class FB
    {
        public const string LocalUserId = "local-fb-user";
        private static int requestCount;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // Permissions are ignored and login always succeeds with the fixed local user, while
            // the real SDK shows a login dialog that can fail or be cancelled.
            AccessToken.CurrentAccessToken = new AccessToken { UserId = LocalUserId };
            LocalResult r = LocalResult.Of(new Dictionary<string, object> { { "access_token", "local-fb-token" }, { "user_id", LocalUserId } });
            if (callback != null) callback(r);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        // /me/friends and /me/apprequests → empty lists; /<id>/picture → a blank texture; DELETE → success.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            LocalResult r;
            string path = query.Split('?')[0].TrimEnd('/');
            if (!IsLoggedIn)
                r = LocalResult.Of(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "type", "OAuthException" }, { "message", "An active access token must be used." } } } }, "An active access token must be used.");
            else if (method == HttpMethod.DELETE)
                r = LocalResult.Of(new Dictionary<string, object> { { "success", true } });
            else if (path == "/me/friends" || path == "/me/apprequests")
                r = LocalResult.Of(new Dictionary<string, object> { { "data", new List<object>() } });
            else if (path.EndsWith("/picture"))
            {
                r = LocalResult.Of(new Dictionary<string, object>());
                r.Texture = new Texture2D(120, 120);
            }
            else
                r = LocalResult.Of(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "type", "GraphMethodException" } } } }, "Unsupported get request: " + query);
            if (callback != null) callback(r);
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // No dialog appears and message, title and data are dropped; the result echoes the
            // recipients with a counted id, whereas the real SDK shows the request dialog.
            SendRequest(to, callback);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            SendRequest(to, callback);
        }

        private static void SendRequest(IEnumerable<string> to, FacebookDelegate<IAppRequestResult> callback)
        {
            string id = "local-request-" + (++requestCount);
            LocalResult r = LocalResult.Of(new Dictionary<string, object> { { "request", id }, { "to", new List<string>(to ?? new string[0]) } });
            if (callback != null) callback(r);
        }

        public sealed class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                // Reports a completed invite without opening the invite dialog that the real SDK
                // shows.
                if (callback != null) callback(LocalResult.Of(new Dictionary<string, object> { { "didComplete", true } }));
            }
        }
    }
}
