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

    /// <summary>
    /// The host passes this in through InitFacebookHelper; the dialogs call it to open their page
    /// in the host's web view.
    /// </summary>
    [Version(16777216)]
    [Guid(0x32B3AB32, 0x3BF7, 0x45A4, 0xB4, 0x60, 0x41, 0xF2, 0xD2, 0x73, 0xC8, 0xA2)]
    public delegate void GoToPageFunction(string url);

    /// <summary>
    /// The work that UIThreadCallFunction runs on the host's UI thread.
    /// </summary>
    [Version(16777216)]
    [Guid(0x7B74BDFE, 0x7AC7, 0x4764, 0x83, 0x19, 0x7C, 0x68, 0x00, 0x88, 0x7E, 0xE5)]
    public delegate void UIThreadCallback();

    /// <summary>
    /// The host passes this in through InitFacebookHelper; the Graph calls start their requests
    /// through it.
    /// </summary>
    [Version(16777216)]
    [Guid(0xA45964EF, 0x7AD3, 0x475E, 0x8F, 0x15, 0x5D, 0x69, 0x45, 0x86, 0xC2, 0x8C)]
    public delegate void UIThreadCallFunction(UIThreadCallback callback);

    /// <summary>
    /// The host passes this in through SetResponseCallback; every result and error reaches it.
    /// </summary>
    [Version(16777216)]
    [Guid(0xAFB5E1E6, 0xCF03, 0x4C8B, 0x98, 0xCD, 0xF8, 0x2B, 0x00, 0xAA, 0x7F, 0x14)]
    public delegate void RequestFinishedFunction(bool error, string result);

    [Version(16777216)]
    [Guid(0x83702A05, 0xE79A, 0x4D08, 0x8F, 0x66, 0x75, 0xE4, 0x90, 0x11, 0x49, 0xB7)]
    public interface IFacebookHelperClass
    {
    }

    [Version(16777216)]
    [Guid(0x332E2221, 0xBF94, 0x44A1, 0x9C, 0xAB, 0x0A, 0x0F, 0x93, 0xD1, 0x7D, 0x60)]
    public interface IFacebookHelperStatic
    {
    }
    
    
}
