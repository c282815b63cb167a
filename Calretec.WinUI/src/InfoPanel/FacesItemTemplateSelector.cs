using Calretec.WinUI.ViewModels;

namespace Calretec.WinUI.InfoPanel;

/// <summary>
/// Class FaceItemTemplateSelector.
/// Implements the <see cref="Microsoft.UI.Xaml.Controls.DataTemplateSelector" />
/// </summary>
/// <seealso cref="Microsoft.UI.Xaml.Controls.DataTemplateSelector" />
public class FacesItemTemplateSelector : Microsoft.UI.Xaml.Controls.DataTemplateSelector
{
	/// <summary>
	/// Get or set the face item template.
	/// </summary>
	public Microsoft.UI.Xaml.DataTemplate FaceTemplate { get; set; }

	/// <summary>
	/// Get or set the summary item template.
	/// </summary>
	public Microsoft.UI.Xaml.DataTemplate SummaryTemplate { get; set; }

	/// <summary>
	/// Every item that is not a person gets the summary template, including null.
	/// </summary>
	protected override Microsoft.UI.Xaml.DataTemplate SelectTemplateCore(object item)
	{
		return item is not PersonViewModel
			? this.SummaryTemplate
			: this.FaceTemplate;
	}
}
