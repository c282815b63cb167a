using System;
using System.Threading;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.XamlTypeInfo;

internal sealed class WinUIApplication : Microsoft.UI.Xaml.Application, IXamlMetadataProvider
{
	private static XamlControlsXamlMetaDataProvider metadataProvider;

	internal static Mutex singleInstanceMutex;

	public WinUIApplication()
	{
	}

	protected override void OnLaunched(LaunchActivatedEventArgs args)
	{
		InitializeResources();
	}

	// OnLaunched does not run when WinUI is hosted in islands: Main calls this instead.
	internal void InitializeResources()
	{
		// The static Initialize call runs before the provider instance is created.
		XamlControlsXamlMetaDataProvider.Initialize();
		metadataProvider = new XamlControlsXamlMetaDataProvider();
		// Merging XamlControlsResources gives island content the standard WinUI control styles and
		// theme resources.
		Resources.MergedDictionaries.Add(new XamlControlsResources());
	}

	public IXamlType GetXamlType(Type type)
	{
		// metadataProvider is assigned in InitializeResources, which runs first (Main, or OnLaunched).
		return metadataProvider.GetXamlType(type);
	}

	public IXamlType GetXamlType(string fullName)
	{
		return metadataProvider.GetXamlType(fullName);
	}

	public XmlnsDefinition[] GetXmlnsDefinitions()
	{
		return metadataProvider.GetXmlnsDefinitions();
	}
}
