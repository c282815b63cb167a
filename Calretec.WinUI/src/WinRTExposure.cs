using System.Runtime.InteropServices;

namespace Calretec.WinUI
{
    /// <summary>
    /// The WinRT interfaces CsWinRT exposes for the view models marked with it (they are
    /// INotifyPropertyChanged and IDisposable, which CsWinRT's own vtables serve): none added.
    /// </summary>
    public sealed class NotifyDisposableExposedTypes : WinRT.IWinRTExposedTypeDetails
    {
        public ComWrappers.ComInterfaceEntry[] GetExposedInterfaces() => Array.Empty<ComWrappers.ComInterfaceEntry>();
    }

    /// <summary>The same for the controls that connect their XAML parts (IComponentConnector): none added.</summary>
    public sealed class ComponentConnectorExposed : WinRT.IWinRTExposedTypeDetails
    {
        public ComWrappers.ComInterfaceEntry[] GetExposedInterfaces() => Array.Empty<ComWrappers.ComInterfaceEntry>();
    }
}
