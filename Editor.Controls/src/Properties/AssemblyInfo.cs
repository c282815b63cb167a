using System.Windows;

// The default templates of the controls are in Themes/Generic.xaml of this assembly. WPF reads
// this where it runs (a Windows host); elsewhere the attribute is left out, because reading the
// assembly's attributes (as ResourceManager does) would then need the WPF runtime, which only
// Windows has, and the Linux tests of the resource-based helpers could not run.
#if WINDOWS_HOST
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
#endif
