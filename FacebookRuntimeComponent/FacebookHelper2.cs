/*
 * Signs a user in to Facebook through a web view the host app owns, keeps the access token in app
 * local settings, and sends Graph API requests whose results come back through one host callback.
 * Everything is static: the host first passes its navigation, cookie-clearing and UI-thread
 * delegates to InitFacebookHelper, sets the callback with SetResponseCallback and the app id with
 * SetAppID. Dialog methods record a DialogType and send the host to a dialog address. The host
 * then passes each finished navigation to LoadCompleted, which parses the redirect for that dialog
 * type. LoginSuccess attaches the completion handlers that turn every GET, POST and DELETE result
 * into a call to the RequestFinishedFunction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Facebook;
using Windows.Foundation.Metadata;
using Windows.Storage;
using Windows.UI.Xaml.Navigation;
using In = System.Runtime.InteropServices.InAttribute;

namespace FacebookRuntimeComponent
{
    /// <summary>
    /// Windows Runtime metadata exposes the class as activatable with a static interface, but all
    /// state and members are static, so every instance and caller shares one session.
    /// </summary>
    [Activatable(16777216u)]
    [Version(16777216u)]
    [Static(typeof(IFacebookHelperStatic), 16777216u)]
    public sealed class FacebookHelper2 : IFacebookHelperClass
    {
        /// <summary>
        /// Set by InitFacebookHelper; IsInitialised and AllIsGood read it, and it is never cleared.
        /// </summary>
        private static bool _isInitialized = false;
        private static bool _isExtendingPermissions = false;
        private static string _appId = "";
        /// <summary>
        /// An empty string means logged out; HasAccessToken and IsLoggedIn test only its length and
        /// never look at _tokenExpiration.
        /// </summary>
        private static string _accessToken = "";
        /// <summary>
        /// Held in local time, because both LoadCompleted and TryLoadAuthData compare or store it
        /// against DateTime.Now.
        /// </summary>
        private static DateTime _tokenExpiration = DateTime.MinValue;
        /// <summary>
        /// Comma-separated scope sent with the login address; SetPermissions replaces it and
        /// ExtendPermissions appends to it.
        /// </summary>
        private static string _extendedPermissions = "";
        /// <summary>
        /// LoginSuccess replaces this client with one that holds the token and the completion
        /// handlers; until then, requests started on it report no result.
        /// </summary>
        private static FacebookClient _fb = new FacebookClient();

        #region DialogTypes

        /// <summary>
        /// Tells LoadCompleted which redirect it is waiting for, since one host navigation handler
        /// serves every dialog.
        /// </summary>
        private enum DialogType
        {
            None = 0,
            Login = 1,
            PostToWall = 2,
            SendGameRequest = 3,
            ExtendPermissions = 4,
        }
        /// <summary>
        /// Set just before the host is sent to a dialog page and reset to None after a handled
        /// success.
        /// </summary>
        static private DialogType dialogRequestType = DialogType.None;
        #endregion

        /// <summary>
        /// Host delegates; each stays null until InitFacebookHelper or SetResponseCallback runs,
        /// and the methods that call them need that done first.
        /// </summary>
        private static GoToPageFunction _GoToPageFunction ;
        private static ClearCookiesFunction _ClearCookiesFunction;
        private static UIThreadCallFunction _CallOnUIThread ;
        private static RequestFinishedFunction _RequestFinished;

        /// <summary>
        /// Must run before any dialog or Graph method, because those call the stored delegates
        /// directly.
        /// </summary>
        public static void InitFacebookHelper([In] GoToPageFunction goToPageDelegate, [In] ClearCookiesFunction clearCookiesDelegate, [In] UIThreadCallFunction uiThreadDelegate)
        {
            //during facebook development we got the following exception: The server redirection limit has been exceeded on all networks
            //that may be a problem with Windows, see details http://social.msdn.microsoft.com/Forums/ie/en-US/c801e221-e84f-4471-9e0d-64b881a4d441/httpwebrequest-httpexception-the-server-redirection-limit-has-been-exceeded-on-all-networks?forum=winappswithcsharp
            //solution is to set Proxy manually

            FacebookClient.SetDefaultHttpWebRequestFactory(uri =>
                {
                    // The factory is set as the default for FacebookClient requests, so it also
                    // covers the clients LoginSuccess creates later.
                    HttpWebRequestWrapper request = new HttpWebRequestWrapper((HttpWebRequest)WebRequest.Create(uri));
                    request.Proxy = WebRequest.DefaultWebProxy;
                    request.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                    return request;
                });
            
            _isInitialized = true;
        
            _GoToPageFunction = goToPageDelegate;
            _ClearCookiesFunction = clearCookiesDelegate;
            _CallOnUIThread = uiThreadDelegate;

        }

        /// <summary>
        /// Every GET, POST and DELETE result, and every login, cancel or dialog outcome, is sent to
        /// this one callback as an error flag and a text.
        /// </summary>
        public static void SetResponseCallback([In] RequestFinishedFunction requestFinishedFunction)
        {
            _RequestFinished = requestFinishedFunction;
        }
        /// <summary>
        /// Passes false so a missing or expired stored token loads quietly without a login dialog;
        /// TryLoadAuthData has no await, so the load is done before the flag is returned.
        /// </summary>
        public static bool IsInitialised()
        {
            //try to load token if not logged in
           
            if(_isInitialized == true && IsLoggedIn() == false) 
                TryLoadAuthData(false);
            
            return _isInitialized;

        }

        /// <summary>
        /// LoadCompleted reads the token from the redirect that follows, because the dialog type is
        /// set to Login before navigating.
        /// </summary>
        public static void ShowLoginDialog()
        {
            dialogRequestType = DialogType.Login;
            _GoToPageFunction(GetFacebookLoginUri());
        }

        /// <summary>
        /// Passes true, so an empty store, unreadable data or an expired token opens the login
        /// dialog, and a valid stored token reports "LoginSucceded".
        /// </summary>
        public static void Login()
        {

            if (IsLoggedIn() == false)
                TryLoadAuthData(true);
        }

        /// <summary>
        /// Builds the client that serves every later Graph call and attaches its result handlers; a
        /// callCallback of true also tells the host the login succeeded.
        /// </summary>
        public static void LoginSuccess([In] bool callCallback)
        {
            // If the constructor throws, the previous _fb stays in use and gets the app id and
            // handlers below.
            try
            {
                _fb = new FacebookClient(_accessToken);
            }
            catch(Exception)
            {
            }

            _fb.AppId = _appId;

            // GET results go to the host as the result data's string form (the returned JSON), or
            // as an error text that includes the exception message.
            _fb.GetCompleted += (o, resp) =>
                {
                    
                    if (resp.Error != null)
                    {
                        
                        _RequestFinished(true, "request completed with error" + resp.Error.Message);
                        return;
                    }
                    _RequestFinished(false, resp.GetResultData().ToString());
                };
            // POST and DELETE successes report an empty string, so the host learns only that the
            // call worked.
            _fb.PostCompleted += (o, resp) =>
                {
             
                        if (resp.Error != null)
                        {
                            _RequestFinished(true, "request completed with error" + resp.Error.Message);
                            return;
                        }
                        _RequestFinished(false, "");
                };
            _fb.DeleteCompleted += (o, resp) =>
                {


                        if (resp.Error != null)
                        {
                            _RequestFinished(true, "request completed with error" + resp.Error.Message);
                            return;
                        }
                        _RequestFinished(false, "");
                };

            
            
            


            // TryLoadAuthData passes its own triggersLoginOnFail flag here, so a quiet load from
            // IsInitialised restores the session without notifying the host.
            if (callCallback)
            {
                _RequestFinished(false, "LoginSucceded");
            }
         
        
        }

        public static void LoginCancelled()
        {
            _RequestFinished(true, "User cancelled the Facebook request");
        }

        /// <summary>
        /// Clears the token in memory and on the client, asks the host to drop web view cookies so
        /// the next login dialog asks again, then deletes the stored data.
        /// </summary>
        public static void Logout()
        {

            _accessToken = "";
            _fb.AppSecret = "";
            _fb.AccessToken = "";
            _ClearCookiesFunction();
            ClearAuthData();

        }
        

        /// <summary>
        /// Does nothing when no token is held; any error while writing is swallowed, leaving
        /// whatever was stored before.
        /// </summary>
        public static async void SaveAuthData()
        {
            if (IsLoggedIn())
            {
                //first get app storage to check for previous data and clear its old token data to prepare for new data
                var localSettings = ApplicationData.Current.LocalSettings;
                // The Always disposition opens the container or creates it, so the ContainsKey
                // check below passes after this call.
                var container = localSettings.CreateContainer("FacebookContainer", ApplicationDataCreateDisposition.Always);
          
                if (localSettings.Containers.ContainsKey("FacebookContainer"))
                {
                    try
                    {
                        // Stores the token with one character in front, which TryLoadAuthData
                        // strips with Substring(1): token "XYZ" is saved as "aXYZ" and read back
                        // as "XYZ".
                        container.Values["fbAccToken"] = "a" + _accessToken;
                        // Expiration is kept as a long tick count and parsed back with long.Parse
                        // on load.
                        container.Values["fbTokenExpiration"] = _tokenExpiration.Ticks;
                    }
                    catch (Exception)
                    {
                    }
                }
            }



        }

            /// <summary>
            /// Restores the session from local settings in order: container, token, expiration,
            /// then the expiry check; each failed step returns early and opens the login dialog
            /// only when triggersLoginOnFail is true.
            /// </summary>
            public static async void TryLoadAuthData([In] bool triggersLoginOnFail)
            {
                //first get app storage to check for previous data and clear its old token data to prepare for new data
                var localSettings = ApplicationData.Current.LocalSettings;
                if (localSettings.Containers.ContainsKey("FacebookContainer"))
                {
                    var container = localSettings.Containers["FacebookContainer"];
                   

                    if (container.Values.ContainsKey("fbAccToken"))
                    {
                        try
                        {
                            // Drops the leading character written by SaveAuthData.
                            _accessToken = container.Values["fbAccToken"].ToString().Substring(1);
                        }
                        catch (Exception)
                        {
                            if (triggersLoginOnFail == true)
                                ShowLoginDialog();
                            return;
                        }
                    }
                    else
                    {
                        if (triggersLoginOnFail == true)
                            ShowLoginDialog();
                        return;
                    }

                    if (container.Values.ContainsKey("fbTokenExpiration"))
                    {
                        try
                        {
                            _tokenExpiration = new DateTime(long.Parse(container.Values["fbTokenExpiration"].ToString()));
                        }
                        catch (Exception)
                        {
                            if (triggersLoginOnFail == true)
                                ShowLoginDialog();
                            return;
                        }

                    }
                    else
                    {
                        // A token without an expiration is discarded so IsLoggedIn stays false.
                        _accessToken = "";
                        if (triggersLoginOnFail == true)
                            ShowLoginDialog();
                        return;
                    }

                    // A token still valid at this moment, or expiring exactly now, counts as
                    // valid; for example, an expiration one hour ahead calls LoginSuccess, one a
                    // minute past clears both token and expiration.
                    if (_tokenExpiration.CompareTo(DateTime.Now) >= 0)
                    {
                        LoginSuccess(triggersLoginOnFail);
                    }
                    else
                    {
                        _accessToken = "";
                        _tokenExpiration = DateTime.MinValue;
                        if (triggersLoginOnFail == true)
                            ShowLoginDialog();
                        return;
                    }
                }
                else
                {
                    if (triggersLoginOnFail == true)
                        ShowLoginDialog();
                    return;
                }



            }
        /// <summary>
        /// Removes both stored values and then the container, so a later TryLoadAuthData finds no
        /// container.
        /// </summary>
        public static void ClearAuthData()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            if (localSettings.Containers.ContainsKey("FacebookContainer"))
            {
                var container = localSettings.Containers["FacebookContainer"];
                if (container.Values.ContainsKey("fbAccToken"))
                {
                    container.Values.Remove("fbAccToken");
                }
                if (container.Values.ContainsKey("fbTokenExpiration"))
                {
                    container.Values.Remove("fbTokenExpiration");
                }
                localSettings.DeleteContainer("FacebookContainer");
            }
        }
        
        /// <summary>
        /// Uses the token response type, so the token comes back in the redirect that LoadCompleted
        /// parses; an empty _extendedPermissions leaves out scope.
        /// </summary>
        public static string GetFacebookLoginUri()
        {
           
            var parameters = new Dictionary<string, object>();
            // Whatever SetAppID last stored is sent, so it has to be set before the dialog opens.
            parameters["client_id"] = _appId;
            parameters["redirect_uri"] = "https://www.facebook.com/connect/login_success.html";
            parameters["response_type"] = "token";
            parameters["display"] = "popup";
            if (!string.IsNullOrEmpty(_extendedPermissions))
                parameters["scope"] = _extendedPermissions;

            return _fb.GetLoginUrl(parameters).ToString();
        }

        /// <summary>
        /// A null uids throws on Length; an empty one leaves out "to", letting the dialog pick
        /// recipients.
        /// </summary>
        public static string GetSendGameRequestUri([In] string uids, [In] string message)
        {
            var parameters = new Dictionary<string, object>();
            parameters["app_id"] = _appId;
            parameters["redirect_uri"] = "https://www.facebook.com/dialog/apprequests/success";
            if(uids.Length > 0)
            parameters["to"] = uids;
            string uriString = _fb.GetDialogUrl("apprequests", parameters).ToString();
            // The message is appended to the built address after URL encoding, so "Play now"
            // becomes "&message=Play+now".
            uriString += "&message=";
            uriString += WebUtility.UrlEncode(message);

            return uriString;
        }

        /// <summary>
        /// Writes app_id and redirect_uri into the caller's dictionary, so the caller's map
        /// changes.
        /// </summary>
        public static string GetPostToWallRequestUri([In] IDictionary<string, object> parameters)
        {
            parameters["app_id"] = _appId;
            parameters["redirect_uri"] = "https://www.facebook.com/dialog/feed/success";
            return  _fb.GetDialogUrl("feed", parameters).ToString();
        }

        /// <summary>
        /// Returns false when the page is not the redirect the current dialog waits for, so the
        /// host keeps the dialog open; true means the navigation was handled, and with no dialog
        /// pending (None) it also returns true.
        /// </summary>
        public static bool LoadCompleted([In] object sender, [In] NavigationEventArgs e)
        {
            switch (dialogRequestType)
            {
                case DialogType.Login:
                    FacebookOAuthResult oAuthResult;
                          // A failed parse means the browser is still on a login page and not the
                          // callback address.
                          if (!_fb.TryParseOAuthCallbackUrl(e.Uri, out oAuthResult))
                    {
                        return false;
                    }
                    if (oAuthResult.IsSuccess)
                    {
                        _accessToken = oAuthResult.AccessToken;

                        // Turned to local time so TryLoadAuthData can compare it with DateTime.Now
                        // after a restart.
                        _tokenExpiration = oAuthResult.Expires.ToLocalTime();

                        SaveAuthData();
                    }
                    else
                    {
                        // A refused login clears any earlier session and stored data before
                        // reporting the error.
                        Logout();
                        _RequestFinished(true, "Login failed: Permissions denied");
                        return true;
                    }

                    // Runs after SaveAuthData so the new client and its handlers carry the fresh
                    // token.
                    LoginSuccess(true);

                    dialogRequestType = DialogType.None;
                    break;

                case DialogType.PostToWall:
                   
                         String resultUriPost = e.Uri.ToString();
                        // Only pages under the feed success redirect are handled; other pages in
                        // the dialog return false.
                        if (!resultUriPost.StartsWith("https://www.facebook.com/dialog/feed/success"))
                        {
                            return false;
                        }
                        // The exact redirect with the "#_=_" fragment and no post id means cancel;
                        // only a redirect with post_id counts as success and resets the dialog
                        // type.
                        if (resultUriPost.Equals("https://www.facebook.com/dialog/feed/success#_=_"))
                        {
                            _RequestFinished(true, "User Canceled");
                        }
                        else if (resultUriPost.StartsWith("https://www.facebook.com/dialog/feed/success?post_id="))
                        {
                            _RequestFinished(false, "Success");
                            dialogRequestType = DialogType.None;
                        }
                    // Other addresses under the success prefix return true with nothing sent to
                    // the host.
                    break;

                case DialogType.SendGameRequest:

                        String resultUrirequest = e.Uri.ToString();
                        if(!resultUrirequest.StartsWith("https://www.facebook.com/dialog/apprequests/success"))
                            {
                                return false;
                            }
                         if(resultUrirequest.Equals("https://www.facebook.com/dialog/apprequests/success#_=_"))
                         {
                             _RequestFinished(true, "User Canceled");
                         }
                         else if(resultUrirequest.Contains("error_msg"))
                         {
                             // Sends the text from the last '&' onward, so
                             // "...?a=1&error_msg=oops" reports "&error_msg=oops".
                             _RequestFinished(true, resultUrirequest.Substring(resultUrirequest.LastIndexOf("&")));
                         }
                         else
                         {
                            //Get the request id.
                             // Keeps everything from the first '&' onward; if there is no '&',
                             // IndexOf returns -1 and Substring throws.
                             _RequestFinished(false, resultUrirequest.Substring(resultUrirequest.IndexOf("&")));
                             dialogRequestType = DialogType.None;
                         }                       
                         break;

                // Handled like Login, but a refusal keeps the existing session and token and only
                // reports the error.
                case DialogType.ExtendPermissions:
                    FacebookOAuthResult result;
                    if (!_fb.TryParseOAuthCallbackUrl(e.Uri, out result))
                    {
                        return false;
                    }

                    if (result.IsSuccess)
                    {
                        _accessToken = result.AccessToken;

                        _tokenExpiration = result.Expires.ToLocalTime();

                        SaveAuthData();
                    }
                    else
                    {
                        _RequestFinished(true, "Extend permissions failed: Permissions denied");
                        return true;
                    }

                    LoginSuccess(true);
                    dialogRequestType = DialogType.None;
                    break;
            }

            return true;
        }
            
        /// <summary>
        /// RequestUserID checks it to skip the request when uninitialised or without a token.
        /// </summary>
        static bool AllIsGood()
        {
            if (_isInitialized == false)
            {
                return false;
            }

            if (string.IsNullOrEmpty(_accessToken))
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Blocks the calling thread until the response arrives, then copies the body in 1024-byte
        /// chunks until Read returns 0; any failure returns null.
        /// </summary>
        public static byte[] GetPictureData([In] string urlString)
        {
            try
            {
                var request = WebRequest.Create(new Uri(urlString));
                var wait = new AutoResetEvent(false);
                var result = request.BeginGetResponse(r => wait.Set(), null);
                wait.WaitOne();

                // The using declarations dispose the response and its stream when the try block
                // ends, after the array is built.
                using var webResponse = request.EndGetResponse(result);
                using var response = webResponse.GetResponseStream();
                var memoryStream = new MemoryStream();
                int read = 0;
                do
                {
                    byte[] inBuf = new byte[1024];
                    read = response.Read(inBuf, 0, inBuf.Length);
                    memoryStream.Write(inBuf, 0, read);
                }
                while (response.CanRead == true && read > 0);
                return memoryStream.ToArray();
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// The id arrives through the GetCompleted handler as the JSON text of the result.
        /// </summary>
        public static void RequestUserID()
        {
			if (!AllIsGood()) 
            {
                return;
            }
            // The request starts on the host's UI thread through the delegate passed to
            // InitFacebookHelper.
            _CallOnUIThread(delegate
                {
                    _fb.GetAsync("me?fields=id");
                    
                });
        }

        public static void SetAppID([In] string newAppID)
        {
            _appId = newAppID;
        }

        /// <summary>
        /// Used as the scope of the next login address, for example "email, user_friends".
        /// </summary>
        public static void SetPermissions([In] string newPermissions)
        {
            _extendedPermissions = newPermissions;
        }

        /// <summary>
        /// Sends the token as an explicit parameter; unlike RequestUserID it skips the AllIsGood
        /// check.
        /// </summary>
        public static void InterrogatePermissions()
        {
            _CallOnUIThread(delegate
                {
                    var parameters = new Dictionary<string, object>();
                    parameters["access_token"] = _accessToken;

                    _fb.GetAsync("me/permissions", parameters);
                });
        }

        public static void ExtendPermissions([In] string newPermissions) 
        {
            // Calling it twice with the same permission repeats it.
            _extendedPermissions = string.IsNullOrEmpty(_extendedPermissions) ? newPermissions : _extendedPermissions + ", " + newPermissions;
            
            // LoadCompleted handles the redirect under ExtendPermissions, replacing the token and
            // calling LoginSuccess(true).
            dialogRequestType = DialogType.ExtendPermissions;
            _GoToPageFunction(GetFacebookLoginUri());
        }

        public static bool HasAccessToken()
        {
            return _accessToken.Length > 0;
        }

        /// <summary>
        /// True whenever a token string is held, even after _tokenExpiration has passed.
        /// </summary>
        public static bool IsLoggedIn()
        {
            return HasAccessToken();
        }

        public static string GetAppID()
        {
            return _appId;
        }

        public static string GetAccessToken()
        {
            return _accessToken;
        }

        /// <summary>
        /// Sets the dialog type first so LoadCompleted reads the request redirect.
        /// </summary>
        public static void SendGameRequestToFriends([In] string uids, [In] string message)
        {
            dialogRequestType = DialogType.SendGameRequest;
            _GoToPageFunction(GetSendGameRequestUri(uids, message));
        }

        /// <summary>
        /// With withDialog the host shows the feed dialog and LoadCompleted reports the result;
        /// without it the post goes straight to the Graph API and PostCompleted reports an empty
        /// success.
        /// </summary>
        public static void PostToWall([In] bool withDialog, [In] string msg, [In] string link, [In] string title, [In] string pictureUrl, [In] string description, [In] string actionLabel, [In] string gameName)
        {
            // An empty or null gameName is replaced by a fixed caption.
            if (string.IsNullOrEmpty(gameName))
                gameName = " by Ixtarex";            

                _CallOnUIThread(delegate
                {
                   


                    var parameters = new Dictionary<string, object>();
                    parameters["link"] = link;
                    parameters["picture"] = pictureUrl;
                    parameters["message"] = msg;


                    parameters["caption"] = gameName;
                    // Throws if actionLabel is null. The action is built by hand as JSON, with
                    // backslashes and quotes in the label and link escaped.
                    if (actionLabel.Length > 0)
                    {
                        string actionJson = "{\"name\": \"";
                        actionJson += actionLabel.Replace("\\", "\\\\").Replace("\"", "\\\"");
                        actionJson += "\",\"link\":\"";
                        // A null link leaves the link value empty, since the ?. yields null and
                        // appending null adds nothing; the label Play "now" gives {"name": "Play
                        // \"now\"","link":"..."}.
                        actionJson += link?.Replace("\\", "\\\\").Replace("\"", "\\\"");
                        actionJson += "\"}";
                        parameters["actions"] = actionJson;
                    }

                    if (withDialog)
                    {
                        dialogRequestType = DialogType.PostToWall;


                        // Title and description are encoded and appended after the address is
                        // built, not sent through the dictionary.
                        string uriString= GetPostToWallRequestUri(parameters);
                        uriString += "&name=";
                        uriString += WebUtility.UrlEncode(title);
                        uriString += "&description=";
                        uriString += WebUtility.UrlEncode(description);
                        
                        _GoToPageFunction(uriString);
                    }
                    else
                    {

                        // For the direct post, title and description go into the POST parameters.
                        parameters["name"] = title;
                        parameters["description"] = description;
                        _fb.PostAsync("me/feed", parameters);
                    }

                });
           


        }

        public static void PostToFriendsWall([In] bool withDialog, [In] string uid, [In] string msg, [In] string link, [In] string title, [In] string pictureUrl, [In] string description)
        {
            // A "me" target returns at once and the host gets no callback; PostToWall covers
            // posting to the user's own feed.
            if(uid == "me")
                return ;
                
       
                _CallOnUIThread(delegate
                {
                    var parameters = new Dictionary<string, object>();
                    parameters["link"] = link;
                    parameters["name"] = title;
                    parameters["picture"] = pictureUrl;
                    parameters["message"] = msg;
                    parameters["description"] = description;

                    // The target feed is built from uid, so "123" posts to "123/feed"; the result
                    // comes back through PostCompleted.
                    _fb.PostAsync(uid + "/feed", parameters);
                });
           
            
        }

        /// <summary>
        /// The host gets the profile as JSON through GetCompleted.
        /// </summary>
        public static void GetMyInfo()
        {
       
                _CallOnUIThread(delegate
                {
                    _fb.GetAsync("me");
                });
          
           
        }

        public static void GetPicture()
        {
          
                _CallOnUIThread(delegate
                {
                    _fb.GetAsync("me?fields=picture");
                });
            

        }

        public static void GetFriends()
        {
           
                _CallOnUIThread(delegate
                {
                    _fb.GetAsync("me/friends");
                });
          
        }

        /// <summary>
        /// Sends an FQL query via the method and query parameters on an empty path; the only
        /// difference from GetFriendsInGame is is_app_user 0 against 1.
        /// </summary>
        public static void GetFriendsNotPlaying()
        {
                       
                _CallOnUIThread(delegate
                {
                    var parameters = new Dictionary<string, object>();
                    parameters["method"] = "fql.query";
                    parameters["query"] = "SELECT uid FROM user WHERE uid IN (SELECT uid2 FROM friend WHERE uid1 = me()) AND is_app_user = 0";
                    _fb.GetAsync("", parameters);
                });
           
        }

        public static void GetFriendsInGame()
        {
           
                _CallOnUIThread(delegate
                {
                    var parameters = new Dictionary<string, object>();
                    parameters["method"] = "fql.query";
                    parameters["query"] = "SELECT uid FROM user WHERE uid IN (SELECT uid2 FROM friend WHERE uid1 = me()) AND is_app_user = 1";
                    _fb.GetAsync("", parameters);
                });
           
        }

        /// <summary>
        /// Limits the friend list to the named fields; the result comes back as one JSON text.
        /// </summary>
        public static void GetFriendData()
        {
           
                _CallOnUIThread(delegate
                {
                    var parameters = new Dictionary<string, object>();
                    parameters["fields"] = "id,name,picture,updated_time,gender";
                    _fb.GetAsync("me/friends", parameters);
                });
           
            
        }

        /// <summary>
        /// The ids string is passed as given, with no check or reformatting, on an empty path.
        /// </summary>
        public static void GetUsersData([In] string uids)
        {
           
            //sample uids format = (12345678990, 1234456, 94838576)
            _CallOnUIThread(delegate
            {
                var parameters = new Dictionary<string, object>();
                parameters["ids"] = uids;
                parameters["fields"] = "id,name,picture,gender";
                _fb.GetAsync("", parameters);
            });
        }

        public static void GetUsersNames([In] string uids)
        {

            //sample uids format = (12345678990, 1234456, 94838576)
            _CallOnUIThread(delegate
            {
                var parameters = new Dictionary<string, object>();
                parameters["ids"] = uids;
                parameters["fields"] = "id,name";
                _fb.GetAsync("", parameters);
            });
        }

        /// <summary>
        /// Builds the action path from its parts and uses objectType as the parameter name:
        /// namespace "mygame", action "beat", objectType "level" posts level=objectUrl to
        /// "me/mygame:beat".
        /// </summary>
        public static void OpenGraphAction([In] string appNamespace, [In] string action, [In] string objectUrl, [In] string objectType)
        {
            
            _CallOnUIThread(delegate
            {
                var parameters = new Dictionary<string, object>();
                parameters["access_token"] = _accessToken;
                parameters[objectType] = objectUrl;


                _fb.PostAsync("me/" + appNamespace + ":" + action, parameters);
            });
        }
        /// <summary>
        /// The user id forms the path, so "me" reads the current user's achievements.
        /// </summary>
        public static void RequestGetUserAchievements([In] string userId)
        {
            _CallOnUIThread(delegate
                {
                    var parameters = new Dictionary<string, object>();
                    parameters["access_token"] = _accessToken;
                    

                    _fb.GetAsync(userId + "/achievements", parameters);
                });
        }

        public static void RequestGotAchievement([In] string achievement) 
        {
            _CallOnUIThread(delegate
                {
                    var parameters = new Dictionary<string, object>();
                    parameters["access_token"] = _accessToken;
                    parameters["achievement"] = achievement;

                    _fb.PostAsync("me/achievements", parameters);
                });
        }

        /// <summary>
        /// The result goes through the DeleteCompleted handler that LoginSuccess attached, which
        /// reports an empty string on success.
        /// </summary>
        public static void RequestResetAchievement([In] string achievement)
        {
            _CallOnUIThread(delegate
                    {
                        var parameters = new Dictionary<string, object>();
                        parameters["achievement"] = achievement;


                        _fb.DeleteAsync("me/achievements", parameters, _accessToken);
                    });
        }

    }
}
