using System;
using System.Linq;
using System.Threading;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.XamlTypeInfo;

internal sealed class WinUIApplication : Microsoft.UI.Xaml.Application, IXamlMetadataProvider
{
	private static XamlControlsXamlMetaDataProvider metadataProvider;

	// The providers the XAML compiler writes for Calretec.WinUI (its pages and controls, e.g. AnimatedFrame).
	private static IXamlMetadataProvider[] interfaceProviders = Array.Empty<IXamlMetadataProvider>();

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
		interfaceProviders = typeof(Calretec.WinUI.AnimatedFrame).Assembly.GetTypes()
			.Where(t => typeof(IXamlMetadataProvider).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
			.Select(t => (IXamlMetadataProvider)Activator.CreateInstance(t))
			.ToArray();
		// Merging XamlControlsResources gives island content the standard WinUI control styles and
		// theme resources.
		Resources.MergedDictionaries.Add(new XamlControlsResources());
		// Then Calretec.WinUI's own resources (its converters, strings, styles and brushes).
		Calretec.WinUI.AppResources.Merge(this);
	}

	// The controls' provider first, then Calretec.WinUI's: a type either knows is found.
	public IXamlType GetXamlType(Type type)
	{
		// metadataProvider is assigned in InitializeResources, which runs first (Main, or OnLaunched).
		return metadataProvider.GetXamlType(type) ?? interfaceProviders.Select(p => p.GetXamlType(type)).FirstOrDefault(t => t != null);
	}

	public IXamlType GetXamlType(string fullName)
	{
		return metadataProvider.GetXamlType(fullName) ?? interfaceProviders.Select(p => p.GetXamlType(fullName)).FirstOrDefault(t => t != null);
	}

	public XmlnsDefinition[] GetXmlnsDefinitions()
	{
		return metadataProvider.GetXmlnsDefinitions().Concat(interfaceProviders.SelectMany(p => p.GetXmlnsDefinitions())).ToArray();
	}
}
