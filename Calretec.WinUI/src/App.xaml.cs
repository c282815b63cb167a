/*
 * Fills an Application's resource dictionary in one pass: two converter instances go in under
 * fixed string keys, then five dictionaries are appended to MergedDictionaries, three loaded from
 * package URIs and two parsed from inline XAML. Both inline dictionaries define the same two brush
 * keys. XAML lookup searches merged dictionaries from the last added backwards, so lookups by
 * those keys return the second one's colors. Merge should run before any XAML that references
 * these keys is loaded, or those StaticResource lookups fail.
 */
using System.IO;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;

namespace Calretec.WinUI;

public static class AppResources
{
    public static void Merge( Application app )
    {
        ResourceDictionary resources = app.Resources;

        // String keys let XAML reach these converters by name through StaticResource.
        resources[ "BoolToVisibilityConverter" ] = new BoolToVisibilityConverter();
        resources[ "ItemsToTextConverter" ] = new ItemsToTextConverter();

        resources.MergedDictionaries.Add( Xaml( "ms-appx:///Calretec/Resources/Strings/en-us/Resources.xaml" ) );

        resources.MergedDictionaries.Add( Xaml( "ms-appx:///Calretec/Resources/Styles/StyleButtons.xaml" ) );
        resources.MergedDictionaries.Add( Xaml( "ms-appx:///Calretec/Resources/Styles/StyleTextBoxes.xaml" ) );
        // The theme colours are inline XAML text, parsed as such (not a manifest resource name).
        resources.MergedDictionaries.Add( (ResourceDictionary)XamlReader.Load( """
                                                           <ResourceDictionary xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation" xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
                                                               <SolidColorBrush x:Key="ThemeColor_ChromeMediumLow" Color="#FF13679F"/>
                                                               <SolidColorBrush x:Key="ThemeColor_Background" Color="#FF0078D7"/>
                                                           </ResourceDictionary>
                                                           """ ) );

        resources.MergedDictionaries.Add( (ResourceDictionary)XamlReader.Load( """
                                                           <ResourceDictionary xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation" xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
                                                           	<SolidColorBrush x:Key="ThemeColor_ChromeMediumLow" Color="#FFD1ECFF"/>
                                                           	<SolidColorBrush x:Key="ThemeColor_Background" Color="#4CFFD1C3"/>
                                                           </ResourceDictionary>
                                                           """ ) );
    }


    static ResourceDictionary Xaml( string path )
    {
        // The path must be an absolute URI, as ms-appx paths are, or System.Uri throws
        // UriFormatException; the dictionary's content is then read from the package at that
        // location.
        return new ResourceDictionary { Source = new System.Uri( path ) };
    }

    static ResourceDictionary LoadFromResource( string name )
    {
        using Stream stream = typeof( AppResources ).Assembly.GetManifestResourceStream( name );
        using var reader = new StreamReader( stream );

        return (ResourceDictionary)XamlReader.Load( reader.ReadToEnd() );
    }
}
