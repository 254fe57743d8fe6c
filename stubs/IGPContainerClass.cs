// Stand-in for the IGP container (IGPWindows8), the maker's own library that shows the game's
// promotion screens and ad banners; an ad service that can't be had here. It lays nothing out: it
// keeps the state that the bridge reads and reports each change through the delegates it is given.
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Controls;

namespace IGPWindows8
{
    public delegate void ErrorMessageDelegate(string from, string message, string suggestion);
    public delegate void BannerStateChangedDelegate(int newState, string type);

    public sealed class IGPContainerClass
    {
        private static readonly IGPContainerClass s_Instance = new IGPContainerClass();

        private readonly Dictionary<string, int> _components = new Dictionary<string, int>();
        private ErrorMessageDelegate _errorMessage;
        private BannerStateChangedDelegate _bannerStateChanged;
        private Panel _parentPanel;
        private string[] _projectSpecifics;

        public static IGPContainerClass GetInstance()
        {
            return s_Instance;
        }

        /// <summary>0 stopped, 1 running, 2 paused.</summary>
        public int State { get; private set; }
        public int ScreenWidth { get; set; }
        public int ScreenHeight { get; set; }
        public string Language { get; set; }

        public void SetParentPanel(Panel panel)
        {
            _parentPanel = panel;
            State = 1;
        }

        public void OnPause()
        {
            State = 2;
        }

        public void OnResume()
        {
            State = 1;
        }

        public void OnDestroy()
        {
            foreach (string type in _components.Keys.ToList())
                RemoveComponent(type);
            State = 0;
        }

        public void SetProjectSpecifics(string gameCode, string gameVersion, string szOperator, string ggi)
        {
            _projectSpecifics = new[] { gameCode, gameVersion, szOperator, ggi };
        }

        public void SetErrorMessageDelegate(ErrorMessageDelegate handler)
        {
            _errorMessage = handler;
        }

        public void SetBannerStateChangedDelegate(BannerStateChangedDelegate handler)
        {
            _bannerStateChanged = handler;
        }

        /// <summary>A component starts loaded and hidden (1); shown is 2; not added is 0.</summary>
        public void AddComponent(string type)
        {
            SetState(type, 1);
        }

        public void RemoveComponent(string type)
        {
            if (!CheckAdded("IGPContainerClass::RemoveComponent", type))
                return;
            _components.Remove(type);
            ReportState(0, type);
        }

        public void ShowComponent(string type, bool show)
        {
            if (!CheckAdded("IGPContainerClass::ShowComponent", type))
                return;
            SetState(type, show ? 2 : 1);
        }

        public int GetComponentState(string type)
        {
            int state;
            return _components.TryGetValue(type, out state) ? state : 0;
        }

        /// <summary>Nothing is laid out here, so there is no size to reset.</summary>
        public void ResetFreemiumIGPSize()
        {
        }

        private void SetState(string type, int state)
        {
            _components[type] = state;
            ReportState(state, type);
        }

        private void ReportState(int state, string type)
        {
            if (_bannerStateChanged != null)
                _bannerStateChanged(state, type);
        }

        private bool CheckAdded(string from, string type)
        {
            if (_components.ContainsKey(type))
                return true;
            if (_errorMessage != null)
                _errorMessage(from, "Component " + type + " was not added", "Call AddComponent(\"" + type + "\") first");
            return false;
        }
    }
}
