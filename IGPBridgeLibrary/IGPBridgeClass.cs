/*
 * A static bridge that lets a host app drive the IGP container singleton (IGPContainerClass) and
 * receive its events through callbacks. InitIGPBridgeClass must run first: it records the parent
 * Panel, sets the init flag and hands the panel to the container. Almost every other entry point
 * first passes through CheckInitDone, then forwards to the container, often under a fixed
 * component key. Callbacks flow back through static delegate fields that the host fills with the
 * Set*Handler methods. SetIGPProjectSpecifics wires NotifyError and NotifyBannerChange into the
 * container, so container errors and banner changes reach the host only after it runs.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Controls;
using IGPWindows8;

namespace IGPBridgeLibrary
{
    /// <summary>
    /// Flags such as bShow in ShowFreeCashDelegate are ints rather than bools, so handlers should
    /// treat 0 as off, as GetFreeCashAvailability sends.
    /// </summary>
    public delegate void ErrorMessageDelegate([In] string from, [In] string error, [In] string suggestion);
    public delegate void IGPMessageDelegate([In] string type, [In] string arg, [In] string from);
    public delegate void BannerStateChangedDelegate([In] int newState, [In] string bannerType);
    public delegate void ShowFreeCashDelegate([In] int bShow);
    public delegate void CurrencyWasUpdatedDelegate([In] int amount, [In] string type, [In] string source);

    /// <summary>
    /// All members are static, so the init flag, parent panel and handlers are one shared set for
    /// every caller in the process.
    /// </summary>
    public sealed class IGPBridgeClass
    {
        /// <summary>
        /// Creates ZomgDebug.txt in the app's local folder and writes msg from offset 0 through a
        /// DataWriter.
        /// </summary>
        async static Task LogMessage(string msg)
        {
            Windows.Storage.StorageFolder storageFolder = Windows.Storage.ApplicationData.Current.LocalFolder;
            Windows.Storage.StorageFile sampleFile = await storageFolder.CreateFileAsync("ZomgDebug.txt");

            using (Windows.Storage.Streams.IRandomAccessStream stream = await sampleFile.OpenAsync(Windows.Storage.FileAccessMode.ReadWrite))
            {
                using (Windows.Storage.Streams.IOutputStream outputStream = stream.GetOutputStreamAt(0))
                {
                    using (Windows.Storage.Streams.DataWriter dataWriter = new Windows.Storage.Streams.DataWriter(outputStream))
                    {
                        dataWriter.WriteString(msg);
                        await dataWriter.StoreAsync();
                        // Detaching means disposing the writer does not close outputStream, which
                        // the next step still has to flush.
                        dataWriter.DetachStream();
                    }

                    await outputStream.FlushAsync();
                }
            }
        }



        /// <summary>
        /// Only InitIGPBridgeClass sets this, and nothing shown here clears it, so DestroyIGP
        /// leaves the bridge marked as initialized.
        /// </summary>
        private static bool s_bLibraryInited = false;
        private static Panel s_Parent;

        /// <summary>
        /// These stay null until the matching Set*Handler call; the forwarders use ?.Invoke so a
        /// null field simply drops the event.
        /// </summary>
        private static ErrorMessageDelegate ErrorMessageHandler;
        private static IGPMessageDelegate IGPMessageHandler;
        private static BannerStateChangedDelegate BannerStateChangedHandler;
        private static ShowFreeCashDelegate ShowFreeCashButtonHandler;
        private static CurrencyWasUpdatedDelegate CurrencyWasUpdatedHandler;


        /// <summary>
        /// Takes parent as given, with no null check, and sets the flag before the container call;
        /// calling it again swaps in the new panel.
        /// </summary>
        public static void InitIGPBridgeClass([In] Panel parent)
        {
            s_Parent = parent;
            s_bLibraryInited = true;
            IGPContainerClass.GetInstance().SetParentPanel(s_Parent);
        }

        /// <summary>
        /// Each guarded forwarder below has the same shape: if CheckInitDone fails, the error has
        /// already been reported and the method returns with no effect on the container.
        /// </summary>
        public static void AddIGPComponent([In] string type)
        {
            if(!CheckInitDone("IGPBridgeClass::AddIGPComponent"))
            {
                return;
            }
            IGPContainerClass.GetInstance().AddComponent(type);
        }

        public static void RemoveIGPComponent([In] string type)
        {
            if (!CheckInitDone("IGPBridgeClass::RemoveIGPComponent"))
            {
                return;
            }
            IGPContainerClass.GetInstance().RemoveComponent(type);
        }

        public static void DestroyIGP()
        {
            if (!CheckInitDone("IGPBridgeClass::DestroyIGP"))
            {
                return;
            }
            IGPContainerClass.GetInstance().OnDestroy();
        }

        public static void OnPause()
        {
            if (!CheckInitDone("IGPBridgeClass::OnPause"))
            {
                return;
            }
            IGPContainerClass.GetInstance().OnPause();
        }
        public static void OnResume()
        {
            if (!CheckInitDone("IGPBridgeClass::OnResume"))
            {
                return;
            }
            IGPContainerClass.GetInstance().OnResume();
        }

        /// <summary>
        /// After the project values are set, NotifyError and NotifyBannerChange are registered with
        /// the container, so its own errors and banner changes reach the host's handlers.
        /// </summary>
        public static void SetIGPProjectSpecifics([In] string GameCode, [In] string GameVersion, [In] string szOperator, [In] string GGI)
        {
            if (!CheckInitDone("IGPBridgeClass::SetIGPProjectSpecifics"))
            {
                return;
            }
            IGPContainerClass.GetInstance().SetProjectSpecifics(GameCode, GameVersion, szOperator, GGI);
            IGPContainerClass.GetInstance().SetErrorMessageDelegate(NotifyError);
            IGPContainerClass.GetInstance().SetBannerStateChangedDelegate(NotifyBannerChange);
        }

        public static void SetIGPScreenSize([In] int w, [In] int h)
        {
            if (!CheckInitDone("IGPBridgeClass::SetIGPScreenSize"))
            {
                return;
            }
            // Width and height are written as two separate container properties, in that order.
            IGPContainerClass.GetInstance().ScreenWidth = w;
            IGPContainerClass.GetInstance().ScreenHeight = h;
        }

        public static void ShowIGP([In] bool bShow)
        {
            if (!CheckInitDone("IGPBridgeClass::ShowIGP"))
            {
                return;
            }
            // The string keys igpscreen, interstitial, adbanner and welcomescreen used by the Show
            // methods are the same keys the Get*State methods read.
            IGPContainerClass.GetInstance().ShowComponent("igpscreen", bShow);
        }

        public static void ShowInterstitial([In] bool bShow)
        {
            if (!CheckInitDone("IGPBridgeClass::ShowInterstitial"))
            {
                return;
            }
            IGPContainerClass.GetInstance().ShowComponent("interstitial", bShow);
        }

        public static void ShowAdBanner([In] bool bShow)
        {
            if (!CheckInitDone("IGPBridgeClass::ShowAdBanner"))
            {
                return;
            }
           IGPContainerClass.GetInstance().ShowComponent("adbanner", bShow);
        }

        public static void ShowWelcomeScreen([In] bool bShow)
        {
            if (!CheckInitDone("IGPBridgeClass::ShowWelcomeScreen"))
            {
                return;
            }
            IGPContainerClass.GetInstance().ShowComponent("welcomescreen", bShow);
        }

        public static int GetAdBannerState()
        {
            if (!CheckInitDone("IGPBridgeClass::GetAdBannerState"))
            {
                // Before init this returns 0, so a caller cannot tell "not initialized" from a
                // container state of 0 except through the error callback.
                return 0;
            }
            return IGPContainerClass.GetInstance().GetComponentState("adbanner");
        }

        public static int GetInterstitialState()
        {
            if (!CheckInitDone("IGPBridgeClass::GetInterstitialState"))
            {
                return 0;
            }
            return IGPContainerClass.GetInstance().GetComponentState("interstitial");
        }

        public static int GetWelcomeScreenSate()
        {
            if (!CheckInitDone("IGPBridgeClass::GetWelcomeScreenSate"))
            {
                return 0;
            }
            return IGPContainerClass.GetInstance().GetComponentState("welcomescreen");
        }

        public static int GetIGPState()
        {
            if (!CheckInitDone("IGPBridgeClass::GetIGPState"))
            {
                return 0;
            }
            return IGPContainerClass.GetInstance().GetComponentState("igpscreen");
        }

        /// <summary>
        /// The three currency entry points do nothing beyond reporting a not-implemented error
        /// through NotifyError.
        /// </summary>
        public static void CheckForReceivedCash()
        {
            if (!CheckInitDone("IGPBridgeClass::CheckForReceivedCash"))
            {
                return;
            }
            NotifyError("IGPBridgeClass::CheckForReceivedCash", "Currency isn't implemented in IGP Windows 8", "Ask the IGP team for implementation if needed");
        }

        public static void OpenFreeCash()
        {
            if (!CheckInitDone("IGPBridgeClass::OpenFreeCash"))
            {
                return;
            }
            NotifyError("IGPBridgeClass::OpenFreeCash", "Currency isn't implemented in IGP Windows 8", "Ask the IGP team for implementation if needed");
        }

        public static void GetFreeCashAvailability()
        {
            if (!CheckInitDone("IGPBridgeClass::GetFreeCashAvailability"))
            {
                return;
            }
            NotifyError("IGPBridgeClass::GetFreeCashAvailability", "Currency isn't implemented in IGP Windows 8", "Ask the IGP team for implementation if needed");
            // The host is also told to hide the free cash button, since 0 goes to every registered
            // ShowFreeCashDelegate.
            ShowFreeCashButton(0);
        }

        public static int LibraryState()
        {
            if (!CheckInitDone("IGPBridgeClass::LibraryState"))
            {
                return 0;
            }
            // Returns the container's State as an int, or 0 with an error report when init has not
            // happened.
            return IGPContainerClass.GetInstance().State;
        }

        public static bool IGPBackgroundVisible()
        {
            // Skips CheckInitDone, so it reports and returns false whether or not the bridge is
            // initialized.
            NotifyError("IGPBridgeLibrary::IGPBackgroundVisible", "Function not implemented yet", "Try to get the component state of IGP");
            return false;
        }

        public static void SetIGPLanguage([In] string language)
        {
            if (!CheckInitDone("IGPBridgeClass::SetIGPLanguage"))
            {
                return;
            }
            IGPContainerClass.GetInstance().Language = language;
        }

        /// <summary>
        /// These forwarders invoke the stored handler, and drop the call when none is registered.
        /// The container calls NotifyBannerChange once it is registered in SetIGPProjectSpecifics.
        /// </summary>
        public static void NotifyBannerChange([In] int newState, [In] string bannerType)
        {
            BannerStateChangedHandler?.Invoke(newState, bannerType);
        }

        public static void NotifyIGPMessage([In] string type, [In] string arg, [In] string from)
        {
            IGPMessageHandler?.Invoke(type, arg, from);
        }

        public static void CurrencyWasUpdated([In] int amount, [In] string type, [In] string source)
        {
            // A multicast delegate runs its handlers in the order they were registered, each
            // getting the same arguments.
            CurrencyWasUpdatedHandler?.Invoke(amount, type, source);
        }

        public static void ShowFreeCashButton([In] int bShow)
        {
            ShowFreeCashButtonHandler?.Invoke(bShow);
        }

        /// <summary>
        /// Invokes ErrorMessageHandler, and drops the error when none is registered. Register a
        /// handler with SetErrorMessageHandler before any guarded call, because CheckInitDone
        /// reports through this method.
        /// </summary>
        public static void NotifyError([In] string from, [In] string message, [In] string suggestion)
        {
            ErrorMessageHandler?.Invoke(from, message, suggestion);
        }

        public static void SetErrorMessageHandler([In] ErrorMessageDelegate handler)
        {
            // Handlers are combined with +=, so repeated calls add handlers rather than replacing
            // them; passing the same handler twice makes it run twice per event, and nothing here
            // removes one.
            ErrorMessageHandler += handler;
        }

        public static void SetIGPMessageHandler([In] IGPMessageDelegate handler)
        {
            IGPMessageHandler += handler;
        }

        public static void SetBannerStateChangeHandler([In] BannerStateChangedDelegate handler)
        {
            BannerStateChangedHandler += handler;
        }

        public static void SetShowFreeCashButtonHandler([In] ShowFreeCashDelegate handler)
        {
            ShowFreeCashButtonHandler += handler;
        }

        public static void SetCurrencyWasUpdatedHandler([In] CurrencyWasUpdatedDelegate handler)
        {
            CurrencyWasUpdatedHandler += handler;
        }

        /// <summary>
        /// from names the calling entry point in the report; for example, ShowIGP(true) before init
        /// sends "IGPBridgeClass::ShowIGP" with the not-initialized message, returns false, and
        /// ShowIGP then leaves the container untouched.
        /// </summary>
        public static bool CheckInitDone([In] string from)
        {
            if (!s_bLibraryInited)
            {
                NotifyError(from, "IGP Bridge Class is not initialized at the time the call is made", "Make sure you call IGPBridgeLibrary::IGPBridgeClass::InitIGPBridgeClass(Panel) before attempting any IGP operations");
                return false;
            }

            return true;
        }

        public static void OpenRedirectLink([In] string type)
        {
        }

        public static void ResetFreemiumIGPSize()
        {
            // Unlike most entry points, this goes straight to the container without CheckInitDone.
            IGPContainerClass.GetInstance().ResetFreemiumIGPSize();
        }
    }

}
