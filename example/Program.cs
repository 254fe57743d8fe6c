// Plays the game's part for both libraries: the IGP screens in a panel, and a Facebook login, a
// Graph read and a wall post against the stand-in for Facebook's servers.
// Usage: dotnet run --project example [appId] [message]
using System;
using System.Net.Http;
using System.Threading;
using Facebook;
using FacebookRuntimeComponent;
using IGPBridgeLibrary;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Redirects are turned off so that a dialog's 302 answer stays the response and GoToPage
        /// can read its Location header; a client that followed redirects would hide where the
        /// dialog sends the web view.
        /// </summary>
        private static readonly HttpClient WebView = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        /// <summary>
        /// An AutoResetEvent lets one waiting Await go for each result the response callback
        /// reports, then closes again by itself for the next call.
        /// </summary>
        private static readonly AutoResetEvent ResultArrived = new AutoResetEvent(false);
        /// <summary>
        /// Set by any error result or any wait that times out, and turned into exit code 1 at the
        /// end of Main.
        /// </summary>
        private static bool s_Failed;

        public static int Main(string[] args)
        {
            string appId = args.Length > 0 ? args[0] : "123456789";
            string message = args.Length > 1 ? args[1] : "Hello from the game";

            // Each IGP handler only prints what it is told, so the console shows every callback
            // that the steps below set off.
            IGPBridgeClass.SetErrorMessageHandler((from, error, suggestion) => Console.WriteLine("IGP error from " + from + ": " + error));
            IGPBridgeClass.SetIGPMessageHandler((type, arg, from) => Console.WriteLine("IGP message: " + type + " " + arg + " " + from));
            IGPBridgeClass.SetBannerStateChangeHandler((state, type) => Console.WriteLine("IGP " + type + " state: " + state));
            IGPBridgeClass.SetShowFreeCashButtonHandler(show => Console.WriteLine("IGP free cash button: " + show));
            IGPBridgeClass.SetCurrencyWasUpdatedHandler((amount, type, source) => Console.WriteLine("IGP currency: " + amount + " " + type + " from " + source));
            IGPBridgeClass.InitIGPBridgeClass(new Panel());
            IGPBridgeClass.SetIGPProjectSpecifics("GAME", "1.0.0", "operator", "ggi");
            IGPBridgeClass.SetIGPScreenSize(1366, 768);
            IGPBridgeClass.SetIGPLanguage("en");
            // The component is added before it is shown because IGPContainerClass reports an error
            // through the error handler, and changes nothing, when asked to show or remove a
            // component it has no entry for.
            IGPBridgeClass.AddIGPComponent("adbanner");
            IGPBridgeClass.ShowAdBanner(true);
            Console.WriteLine("GetAdBannerState: " + IGPBridgeClass.GetAdBannerState() + ", LibraryState: " + IGPBridgeClass.LibraryState());
            IGPBridgeClass.OnPause();
            Console.WriteLine("paused, LibraryState: " + IGPBridgeClass.LibraryState());
            IGPBridgeClass.OnResume();
            Console.WriteLine("resumed, LibraryState: " + IGPBridgeClass.LibraryState());
            IGPBridgeClass.DestroyIGP();
            Console.WriteLine("destroyed, LibraryState: " + IGPBridgeClass.LibraryState());

            using (var server = new FacebookServer())
            {
                Environment.SetEnvironmentVariable("FACEBOOK_SERVER", server.Address);
                // The third argument runs each callback it is given at once, on the calling
                // thread.
                FacebookHelper2.InitFacebookHelper(GoToPage, () => Console.WriteLine("Facebook: cookies cleared"), callback => callback());
                // Each result, error or not, releases the Await that is waiting for it; errors are
                // also recorded for the exit code.
                FacebookHelper2.SetResponseCallback((error, result) =>
                {
                    Console.WriteLine("Facebook " + (error ? "error: " : "result: ") + result);
                    s_Failed |= error;
                    ResultArrived.Set();
                });
                FacebookHelper2.SetAppID(appId);
                // Login comes first and each call waits for its result, because the server answers
                // a Graph request with 400 "Invalid OAuth access token." unless it carries a token
                // that it issued itself.
                Await(FacebookHelper2.ShowLoginDialog);
                Await(FacebookHelper2.GetMyInfo);
                // With false as its first argument, PostToWall posts straight to the Graph API
                // without opening the feed dialog, as the tests also expect.
                Await(() => FacebookHelper2.PostToWall(false, message, "https://example.com/game", "My game", "https://example.com/game.png", "Playing my game", "Play", ""));
                FacebookHelper2.Logout();
                Console.WriteLine("Facebook logged in: " + FacebookHelper2.IsLoggedIn());
            }
            return s_Failed ? 1 : 0;
        }

        /// <summary>
        /// Starts the call, then waits up to ten seconds for its result; a timeout is printed and
        /// counted as a failure, but Main still goes on to the next call.
        /// </summary>
        private static void Await(Action call)
        {
            call();
            if (!ResultArrived.WaitOne(10000))
            {
                Console.WriteLine("Facebook: no result");
                s_Failed = true;
            }
        }

        // The game's web view: the page is asked of the server without following redirects, and
        // each page it lands on goes to LoadCompleted.
        private static void GoToPage(string url)
        {
            Console.WriteLine("web view: " + url);
            // The dialog's own address is reported first, before any redirect target, so the
            // helper sees the page that opens the dialog and then the page the dialog answers
            // with.
            FacebookHelper2.LoadCompleted(WebView, new NavigationEventArgs(new Uri(url)));
            // Blocks until the server answers. For the OAuth dialog, Location is the redirect_uri
            // with "#access_token=...&expires_in=3600" appended. It is null when nothing
            // redirects, such as the 200 page for a missing client_id.
            Uri landing = WebView.GetAsync(url).Result.Headers.Location;
            if (landing != null)
                FacebookHelper2.LoadCompleted(WebView, new NavigationEventArgs(landing));
        }
    }
}
