// Stand-in for the Windows Runtime's XAML types (Windows.UI.Xaml), which can't be had off Windows:
// the game's panel that the IGP screens live in, and the web view's navigation event.
using System;

namespace Windows.UI.Xaml.Controls
{
    public class Panel
    {
    }
}

namespace Windows.UI.Xaml.Navigation
{
    public sealed class NavigationEventArgs
    {
        public NavigationEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }
}
