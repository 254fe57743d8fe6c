using System;
using In = System.Runtime.InteropServices.InAttribute;
using Windows.Foundation.Metadata;
using Windows.Foundation;

namespace FacebookRuntimeComponent
{
    /// <summary>
    /// The host passes this in through InitFacebookHelper; Logout calls it to clear the browser's
    /// login cookies.
    /// </summary>
    [Version(16777216)]
    [Guid(0xFDEC0197, 0x4862, 0x594A, 0x4C, 0x9F, 0x8E, 0x17, 0xC9, 0x40, 0x2A, 0x9F)]
    public delegate void ClearCookiesFunction();
    
    
}
