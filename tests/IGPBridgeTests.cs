/*
 * Tests a bridge whose state is static and lasts for the whole process. The static constructor
 * runs once. It records what guarded calls do before init, initialises the bridge, checks calls
 * made before any handler is set, and then registers handlers that append to shared lists. The
 * instance constructor empties those lists before each test, so every test starts with the bridge
 * already initialised and its lists empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IGPBridgeLibrary;
using Windows.UI.Xaml.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class IGPBridgeTests
    {
        /// <summary>
        /// Each list gathers what one registered handler receives, as formatted text or values.
        /// </summary>
        private static readonly List<string> Errors = new List<string>();
        private static readonly List<string> Banners = new List<string>();
        private static readonly List<string> Messages = new List<string>();
        private static readonly List<int> FreeCash = new List<int>();
        /// <summary>
        /// Values captured once by the static constructor, because init cannot be undone
        /// afterwards.
        /// </summary>
        private static readonly List<string> ErrorsBeforeInit;
        private static readonly int StateBeforeInit;
        private static readonly Exception BannerFaultWithoutHandler;
        private static readonly Exception FreeCashFaultWithoutHandler;

        // The bridge's state lives for the process, so what a guarded call does before init is
        // seen once, here, before the bridge is initialised for every test.
        static IGPBridgeTests()
        {
            // Registered before anything else so that errors raised before init are caught.
            // Entries read "from|message|suggestion", and the tests split on the '|' to get the
            // caller.
            IGPBridgeClass.SetErrorMessageHandler((from, message, suggestion) => Errors.Add(from + "|" + message + "|" + suggestion));

            StateBeforeInit = IGPBridgeClass.GetAdBannerState();
            IGPBridgeClass.AddIGPComponent("adbanner");
            // The errors are copied out because the instance constructor clears Errors before a
            // test can read them.
            ErrorsBeforeInit = Errors.ToList();

            IGPBridgeClass.InitIGPBridgeClass(new Panel());
            IGPBridgeClass.SetIGPProjectSpecifics("GAME", "1.0", "op", "ggi");

            // A game that registers no banner or free-cash handler.
            BannerFaultWithoutHandler = Record.Exception(() =>
            {
                IGPBridgeClass.AddIGPComponent("adbanner");
                IGPBridgeClass.RemoveIGPComponent("adbanner");
            });
            FreeCashFaultWithoutHandler = Record.Exception(() => IGPBridgeClass.GetFreeCashAvailability());

            IGPBridgeClass.SetBannerStateChangeHandler((state, type) => Banners.Add(state + " " + type));
            IGPBridgeClass.SetIGPMessageHandler((type, arg, from) => Messages.Add(type + " " + arg + " " + from));
            // The currency handler writes into Messages too, so one test sees both kinds of entry
            // in call order.
            IGPBridgeClass.SetCurrencyWasUpdatedHandler((amount, type, source) => Messages.Add(amount + " " + type + " " + source));
            IGPBridgeClass.SetShowFreeCashButtonHandler(show => FreeCash.Add(show));
        }

        public IGPBridgeTests()
        {
            // xUnit builds a new instance for each test, so this clearing runs before every test.
            Errors.Clear();
            Banners.Clear();
            Messages.Clear();
            FreeCash.Clear();
        }

        [Fact]
        public void GuardedCallsBeforeInitReportNotInitialized()
        {
            // Before init the banner state reads 0. The add call fails with a hint naming the init
            // method.
            Assert.Equal(0, StateBeforeInit);
            Assert.Equal(2, ErrorsBeforeInit.Count);
            Assert.StartsWith("IGPBridgeClass::GetAdBannerState|IGP Bridge Class is not initialized", ErrorsBeforeInit[0]);
            Assert.StartsWith("IGPBridgeClass::AddIGPComponent|", ErrorsBeforeInit[1]);
            Assert.Contains("InitIGPBridgeClass(Panel)", ErrorsBeforeInit[1]);
        }

        [Fact]
        public void ComponentIsAddedShownAndHidden()
        {
            IGPBridgeClass.AddIGPComponent("interstitial");
            // The asserted states are 1 after add, 2 while shown and 0 after removal. Each change
            // reaches the banner handler as "state type".
            Assert.Equal(1, IGPBridgeClass.GetInterstitialState());
            IGPBridgeClass.ShowInterstitial(true);
            Assert.Equal(2, IGPBridgeClass.GetInterstitialState());
            IGPBridgeClass.ShowInterstitial(false);
            Assert.Equal(1, IGPBridgeClass.GetInterstitialState());
            IGPBridgeClass.RemoveIGPComponent("interstitial");
            Assert.Equal(0, IGPBridgeClass.GetInterstitialState());
            Assert.Equal(new[] { "1 interstitial", "2 interstitial", "1 interstitial", "0 interstitial" }, Banners);
            Assert.Empty(Errors);

            // The welcome screen was never added, so showing it reports one error and sends
            // nothing to the banner handler.
            IGPBridgeClass.ShowWelcomeScreen(true);
            Assert.Equal(0, IGPBridgeClass.GetWelcomeScreenSate());
            Assert.Single(Errors);
            Assert.Contains("welcomescreen", Errors[0]);
            Assert.Equal(4, Banners.Count);
        }

        [Fact]
        public void PauseResumeAndDestroyShowInLibraryState()
        {
            IGPBridgeClass.AddIGPComponent("igpscreen");
            IGPBridgeClass.OnPause();
            // Pause is reported as 2 and resume as 1. Destroy returns both the library state and
            // the IGP state to 0.
            Assert.Equal(2, IGPBridgeClass.LibraryState());
            IGPBridgeClass.OnResume();
            Assert.Equal(1, IGPBridgeClass.LibraryState());
            IGPBridgeClass.DestroyIGP();
            Assert.Equal(0, IGPBridgeClass.LibraryState());
            Assert.Equal(0, IGPBridgeClass.GetIGPState());
            Assert.Empty(Errors);
        }

        [Fact]
        public void CurrencyCallsReportUnsupported()
        {
            IGPBridgeClass.CheckForReceivedCash();
            IGPBridgeClass.OpenFreeCash();
            IGPBridgeClass.GetFreeCashAvailability();
            Assert.False(IGPBridgeClass.IGPBackgroundVisible());
            // The last expected caller is prefixed "IGPBridgeLibrary", not "IGPBridgeClass".
            Assert.Equal(new[] { "IGPBridgeClass::CheckForReceivedCash", "IGPBridgeClass::OpenFreeCash", "IGPBridgeClass::GetFreeCashAvailability", "IGPBridgeLibrary::IGPBackgroundVisible" },
                Errors.Select(e => e.Split('|')[0]));
            // Across these calls the free-cash handler receives exactly one value, 0.
            Assert.Equal(new[] { 0 }, FreeCash);
        }

        [Fact]
        public void CallsWithoutTheirHandlerAreDropped()
        {
            Assert.Null(BannerFaultWithoutHandler);
            Assert.Null(FreeCashFaultWithoutHandler);
        }

        [Fact]
        public void MessagesReachTheirHandlers()
        {
            IGPBridgeClass.NotifyIGPMessage("open", "store", "igp");
            IGPBridgeClass.CurrencyWasUpdated(50, "cash", "offer");
            Assert.Equal(new[] { "open store igp", "50 cash offer" }, Messages);
        }
    }
}
