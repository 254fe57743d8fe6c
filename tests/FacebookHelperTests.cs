/*
 * Tests FacebookHelper2 from end to end against a FacebookServer on a loopback port. The static
 * constructor runs once for the class: it points FACEBOOK_SERVER at the server and registers the
 * web view, a cookie counter and a response callback. Each test's constructor then resets the
 * pages seen, the user's answer, the permissions and the app id. Results go through the callback
 * into a blocking queue, and each call that should give one is matched by a Next. GoToPage plays
 * the web view: it follows the server's redirect by hand, or lands on s_UserAnswer to play a user
 * who refuses or cancels. Saved logins are written into LocalSettings to test restoring and
 * expiry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using Facebook;
using FacebookRuntimeComponent;
using Windows.Storage;
using Windows.UI.Xaml.Navigation;
using Xunit;

namespace Tests
{
    public class FacebookHelperTests
    {
        /// <summary>
        /// One server, and the static state below, is shared by every test; xUnit runs the tests of
        /// one class one after another, so they do not overlap.
        /// </summary>
        private static readonly FacebookServer Server = new FacebookServer();
        /// <summary>
        /// Redirects are off so that GoToPage can read the Location header of the dialog's answer
        /// itself.
        /// </summary>
        private static readonly HttpClient Browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        /// <summary>
        /// A blocking queue lets Next wait, with a timeout, for results that may arrive on another
        /// thread.
        /// </summary>
        private static readonly BlockingCollection<Tuple<bool, string>> Results = new BlockingCollection<Tuple<bool, string>>();
        private static readonly List<string> Pages = new List<string>();
        /// <summary>
        /// Counts calls to the clear-cookies action; tests compare the count before and after a
        /// step.
        /// </summary>
        private static int s_CookiesCleared;
        // Where the user's answer in the dialog lands the web view; null: where the server redirects.
        private static string s_UserAnswer;

        static FacebookHelperTests()
        {
            // Set before InitFacebookHelper, so every dialog and Graph address the client builds
            // goes to the loopback server.
            Environment.SetEnvironmentVariable("FACEBOOK_SERVER", Server.Address);
            FacebookHelper2.InitFacebookHelper(GoToPage, () => s_CookiesCleared++, callback => callback());
            FacebookHelper2.SetResponseCallback((error, result) => Results.Add(Tuple.Create(error, result)));
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so this runs before every test and undoes what
        /// the one before it set.
        /// </summary>
        public FacebookHelperTests()
        {
            Pages.Clear();
            s_UserAnswer = null;
            // No scope by default; tests that need one set it before logging in.
            FacebookHelper2.SetPermissions("");
            FacebookHelper2.SetAppID("123");
        }

        // The game's web view: each page it lands on goes to LoadCompleted; the dialog's own page
        // does not finish the dialog, the page it redirects to does.
        private static void GoToPage(string url)
        {
            Pages.Add(url);
            // Opening the dialog's own page must not finish the dialog, so LoadCompleted is
            // expected to return false here and true for the page it lands on.
            Assert.False(FacebookHelper2.LoadCompleted(null, new NavigationEventArgs(new Uri(url))));
            // When a user answer is set, the server is not asked at all, but Pages still records
            // the dialog's address.
            Uri landing = s_UserAnswer != null ? new Uri(s_UserAnswer) : Browser.GetAsync(url).Result.Headers.Location;
            if (landing != null)
                Assert.True(FacebookHelper2.LoadCompleted(null, new NavigationEventArgs(landing)));
        }

        private static Tuple<bool, string> Next()
        {
            Tuple<bool, string> result;
            // Fails the test with "no result" when nothing arrives within ten seconds.
            Assert.True(Results.TryTake(out result, 10000), "no result");
            return result;
        }

        private static void LogIn()
        {
            FacebookHelper2.ShowLoginDialog();
            // "LoginSucceded" is the exact string that the helper is expected to send.
            Assert.Equal(Tuple.Create(false, "LoginSucceded"), Next());
        }

        private static JsonElement NextJson()
        {
            Tuple<bool, string> result = Next();
            // Item1 is the error flag; on an error, Item2 becomes the assertion message.
            Assert.False(result.Item1, result.Item2);
            return JsonDocument.Parse(result.Item2).RootElement;
        }

        private static ApplicationDataContainer SavedLogin(string token, DateTime expiry)
        {
            var container = ApplicationData.Current.LocalSettings.CreateContainer("FacebookContainer", ApplicationDataCreateDisposition.Always);
            // Writes the same form that the test SavedLoginIsRestoredUntilItExpires checks after a
            // real login: the token with "a" in front, and the expiry as local-time DateTime
            // ticks.
            container.Values["fbAccToken"] = "a" + token;
            container.Values["fbTokenExpiration"] = expiry.Ticks;
            return container;
        }

        [Fact]
        public void LoginThroughTheDialogAndRefusal()
        {
            FacebookHelper2.SetPermissions("email");
            LogIn();
            Assert.True(FacebookHelper2.IsLoggedIn());
            // The first page is the OAuth dialog, with client_id taken from SetAppID("123") and
            // scope taken from SetPermissions.
            Assert.Contains("/dialog/oauth?client_id=123&", Pages[0]);
            Assert.Contains("&scope=email", Pages[0]);

            int cleared = s_CookiesCleared;
            // A landing page whose query carries error=access_denied plays the user's refusal. The
            // helper is expected to report it as an error, end the session and clear cookies
            // exactly once.
            s_UserAnswer = "https://www.facebook.com/connect/login_success.html?error=access_denied&error_reason=user_denied";
            FacebookHelper2.ShowLoginDialog();
            Assert.Equal(Tuple.Create(true, "Login failed: Permissions denied"), Next());
            Assert.False(FacebookHelper2.IsLoggedIn());
            Assert.Equal(cleared + 1, s_CookiesCleared);
        }

        [Fact]
        public void SavedLoginIsRestoredUntilItExpires()
        {
            LogIn();
            var container = ApplicationData.Current.LocalSettings.Containers["FacebookContainer"];
            string token = FacebookHelper2.GetAccessToken();
            Assert.Equal("a" + token, container.Values["fbAccToken"]);
            // The server's expires_in of 3600 should give an expiry about an hour ahead; the
            // one-minute margin on each side allows for the time the test takes.
            Assert.InRange(new DateTime((long)container.Values["fbTokenExpiration"]), DateTime.Now.AddMinutes(59), DateTime.Now.AddMinutes(61));

            FacebookHelper2.Logout();
            // A saved login that is still valid should be restored without a dialog, so Pages
            // keeps only the one page from the first login.
            SavedLogin(token, DateTime.Now.AddHours(1));
            FacebookHelper2.Login();
            Assert.Equal(Tuple.Create(false, "LoginSucceded"), Next());
            Assert.Equal(token, FacebookHelper2.GetAccessToken());
            Assert.Single(Pages);

            FacebookHelper2.Logout();
            // A saved login that expired a minute ago should open the dialog again, and the server
            // then issues a different token.
            SavedLogin(token, DateTime.Now.AddMinutes(-1));
            FacebookHelper2.Login();
            Assert.Equal(Tuple.Create(false, "LoginSucceded"), Next());
            Assert.Equal(2, Pages.Count);
            Assert.Contains("/dialog/oauth?", Pages[1]);
            Assert.NotEqual(token, FacebookHelper2.GetAccessToken());
        }

        [Fact]
        public void LogoutClearsCookiesSessionAndSavedLogin()
        {
            LogIn();
            int cleared = s_CookiesCleared;
            FacebookHelper2.Logout();
            Assert.Equal(cleared + 1, s_CookiesCleared);
            Assert.False(FacebookHelper2.IsLoggedIn());
            // Logout is expected to delete the whole saved container, not just empty it.
            Assert.False(ApplicationData.Current.LocalSettings.Containers.ContainsKey("FacebookContainer"));
        }

        [Fact]
        public void GraphReadsAnswerWithTheirPathAndFields()
        {
            LogIn();
            FacebookHelper2.GetMyInfo();
            JsonElement me = NextJson();
            Assert.Equal(FacebookServer.UserId, me.GetProperty("id").GetString());
            Assert.Equal("me", me.GetProperty("path").GetString());

            FacebookHelper2.GetFriendData();
            JsonElement friends = NextJson();
            Assert.Equal("me/friends", friends.GetProperty("path").GetString());
            // The server echoes the parameters it received, so this shows which fields the friend
            // read asked for.
            Assert.Equal("id,name,picture,updated_time,gender", friends.GetProperty("parameters").GetProperty("fields").GetString());

            FacebookHelper2.Logout();
            // The helper is expected to accept a token the server never issued without checking
            // it, so Login succeeds; the Graph read that follows then fails with the server's 400
            // message behind the helper's prefix.
            SavedLogin("never-issued", DateTime.Now.AddHours(1));
            FacebookHelper2.Login();
            Assert.Equal(Tuple.Create(false, "LoginSucceded"), Next());
            FacebookHelper2.GetMyInfo();
            Assert.Equal(Tuple.Create(true, "request completed with errorInvalid OAuth access token."), Next());
        }

        [Fact]
        public void PostToWallsWithAndWithoutTheDialog()
        {
            LogIn();
            FacebookHelper2.PostToWall(false, "hello", "http://game/", "Title", "http://game/p.png", "desc", "Play", "");
            // A post made without the dialog is expected to give an empty result.
            Assert.Equal(Tuple.Create(false, ""), Next());

            // A landing page without the post_id that the server would add is expected to count as
            // the user cancelling.
            s_UserAnswer = "https://www.facebook.com/dialog/feed/success#_=_";
            FacebookHelper2.PostToWall(true, "hello", "http://game/", "Title", "http://game/p.png", "desc", "", "Game");
            Assert.Equal(Tuple.Create(true, "User Canceled"), Next());
            s_UserAnswer = null;
            FacebookHelper2.PostToWall(true, "hello", "http://game/", "Title", "http://game/p.png", "desc", "", "Game");
            Assert.Equal(Tuple.Create(false, "Success"), Next());
            // Pages[0] is the login dialog, Pages[1] the dialog that was cancelled, and Pages[2]
            // the one that succeeded; the post without the dialog adds no page.
            Assert.Contains("/dialog/feed?", Pages[2]);
            Assert.EndsWith("&name=Title&description=desc", Pages[2]);

            FacebookHelper2.PostToFriendsWall(false, "me", "hi", "http://game/", "Title", "http://game/p.png", "desc");
            // The two friend posts together are expected to give only one result, because the
            // GetMyInfo answer must be the next item in the queue.
            FacebookHelper2.PostToFriendsWall(false, "200", "hi", "http://game/", "Title", "http://game/p.png", "desc");
            Assert.Equal(Tuple.Create(false, ""), Next());
            FacebookHelper2.GetMyInfo();
            Assert.Equal("me", NextJson().GetProperty("path").GetString());
        }

        [Fact]
        public void GameRequests()
        {
            LogIn();
            FacebookHelper2.SendGameRequestToFriends("200,300", "join me");
            // The server redirects to "?request=N&to%5B0%5D=200&to%5B1%5D=300#_=_"; the helper is
            // expected to report the part after the request id, exactly as it appears.
            Assert.Equal(Tuple.Create(false, "&to%5B0%5D=200&to%5B1%5D=300#_=_"), Next());
            // The ids stay comma-joined in the dialog's address, and the space in the message is
            // encoded as +.
            Assert.EndsWith("&to=200%2C300&message=join+me", Pages[1]);

            // With no recipients, the server redirects with only "#_=_", which the helper is
            // expected to report as User Canceled.
            FacebookHelper2.SendGameRequestToFriends("", "join me");
            Assert.Equal(Tuple.Create(true, "User Canceled"), Next());

            // A landing page with error_code and error_msg is expected to give an error result
            // holding the error_msg part of the query, still encoded.
            s_UserAnswer = "https://www.facebook.com/dialog/apprequests/success?error_code=4201&error_msg=User+canceled";
            FacebookHelper2.SendGameRequestToFriends("200", "join me");
            Assert.Equal(Tuple.Create(true, "&error_msg=User+canceled"), Next());
        }

        [Fact]
        public void ExtendPermissionsLogsInWithTheNewScope()
        {
            FacebookHelper2.SetPermissions("email");
            LogIn();
            FacebookHelper2.ExtendPermissions("publish_actions");
            Assert.Equal(Tuple.Create(false, "LoginSucceded"), Next());
            // Extending is expected to log in again, with the new permission joined to the old
            // scope by ", ".
            Assert.EndsWith("&scope=email, publish_actions", Uri.UnescapeDataString(Pages[1]));
        }

        [Fact]
        public void OpenGraphActionAndAchievementsReachTheServer()
        {
            LogIn();
            FacebookHelper2.OpenGraphAction("game", "beat", "http://game/level1", "level");
            // Graph writes are expected to give an empty result, while the achievements read
            // returns the echoed path.
            Assert.Equal(Tuple.Create(false, ""), Next());
            FacebookHelper2.RequestGotAchievement("http://game/ach1");
            Assert.Equal(Tuple.Create(false, ""), Next());
            FacebookHelper2.RequestGetUserAchievements("me");
            Assert.Equal("me/achievements", NextJson().GetProperty("path").GetString());
            FacebookHelper2.RequestResetAchievement("http://game/ach1");
            Assert.Equal(Tuple.Create(false, ""), Next());
        }

        [Fact]
        public void GetPictureDataReturnsTheServedBytes()
        {
            LogIn();
            string url = Server.Address + "me/picture?access_token=" + FacebookHelper2.GetAccessToken();
            // The helper is expected to return the bytes exactly as the server serves them (here
            // the JSON of a Graph read), and null when the server answers 400 to a request without
            // a token.
            Assert.Equal(Browser.GetByteArrayAsync(url).Result, FacebookHelper2.GetPictureData(url));
            Assert.Null(FacebookHelper2.GetPictureData(Server.Address + "me/picture"));
        }
    }
}
