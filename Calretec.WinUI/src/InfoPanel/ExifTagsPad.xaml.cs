using System.Linq;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using uPhoto;

namespace Calretec.WinUI.InfoPanel;

/// <summary>
/// Shows the structured metadata of a photo - EXIF tags and maker notes.
/// </summary>
public sealed partial class ExifTagsPad : UserControl
{
	/// <summary>
	/// The title of the maker notes tab.
	/// </summary>
	private string makerNotesTitle = ResourceStrings.Exif.Maker_Notes;

	/// <summary>
	/// The title of the EXIF tags tab.
	/// </summary>
	private string exifTagsTitle = ResourceStrings.ExifTagsPad.Exif_Tags;

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="ExifTagsPad" /> class.
	/// </summary>
	public ExifTagsPad()
	{
		this.InitializeComponent();

		// Runs after InitializeComponent so the list view exists and any value set in markup is
		// applied.
		this.HandleIsAnimationEnabled();
		this.SizeChanged += this.Retile;
	}

	#endregion Constructors

	#region Dependency properties
	/// <summary>
	/// Identifies the <see cref="IsAnimationEnabled"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty IsAnimationEnabledProperty = DependencyProperty.Register(
		nameof(IsAnimationEnabled), typeof(bool), typeof(ExifTagsPad), new PropertyMetadata(true, OnIsAnimationEnabledChanged));

	/// <summary>
	/// Identifies the <see cref="LeftColumnWidth"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty LeftColumnWidthProperty =
		DependencyProperty.Register(nameof(LeftColumnWidth), typeof(GridLength), typeof(ExifTagsPad), new PropertyMetadata(new GridLength(80)));
	#endregion Dependency properties

	#region Properties

	/// <summary>
	/// Get/set an option to show the short list of tags.
	/// </summary>
	public bool ShortListMode { get; set; }

	/// <summary>
	/// Get or set if to use the animation.
	/// </summary>
	public bool IsAnimationEnabled
	{
		get => (bool) this.GetValue(IsAnimationEnabledProperty);
		set => this.SetValue(IsAnimationEnabledProperty, value);
	}

	/// <summary>
	/// Handle the animation setting.
	/// </summary>
	private static void OnIsAnimationEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((ExifTagsPad) d).HandleIsAnimationEnabled();
	}

	/// <summary>
	/// Handles the animation setting.
	/// </summary>
	private void HandleIsAnimationEnabled()
	{
		// The property callback can run before the template parts exist, so this returns until the
		// list view is created.
		if (this.ListViewInfo == null)
		{
			return;
		}

		if (this.IsAnimationEnabled)
		{
			// Clearing the local value brings back the list view's default transitions.
			this.ListViewInfo.ClearValue(ListViewBase.ItemContainerTransitionsProperty);
		}
		else
		{
			// An empty collection turns off item add and remove animations.
			this.ListViewInfo.ItemContainerTransitions = [];
		}
	}

	/// <summary>
	/// Gets the tags to show.
	/// </summary>
	/// <value>The tags to show.</value>
	public ObservableCollectionEx<Calretec.UI.Keywords.MetadataUI> TagsToShow { get; } = [];

	/// <summary>
	/// Get or set the with of the left column.
	/// </summary>
	public GridLength LeftColumnWidth
	{
		get => (GridLength) this.GetValue(LeftColumnWidthProperty);
		set => this.SetValue(LeftColumnWidthProperty, value);
	}

	/// <summary>
	/// Gets the view model.
	/// </summary>
	/// <value>The model view.</value>
	public Calretec.WinUI.ViewModels.InfoPanelViewModel ViewModel { get; private set; }

	#endregion Properties

	/// <summary>
	/// Fits the left column to the longest tag name.
	/// </summary>
	private void Retile(object sender, SizeChangedEventArgs e)
	{
		// An empty list, or a list too narrow to measure (20 or less), falls back to the default
		// 80 width.
		if (this.TagsToShow.Any() && this.ListViewInfo.ActualWidth > 20)
		{
			// Only the longest string by character count is measured, so a shorter string of wider
			// glyphs can end up wider than the chosen column.
			Windows.Foundation.Size nameSize = this.MeasureText(this.TagsToShow
				.Select(tag => tag.Name)
				.OrderByDescending(text => text.Length)
				.First());
			Windows.Foundation.Size valueSize = this.MeasureText(this.TagsToShow
				.Select(tag => tag.Value)
				.OrderByDescending(text => text.Length)
				.First());

			double listWidth = this.ListViewInfo.ActualWidth;
			// When the longest name and value fit side by side with spare room, or the name alone
			// would take over half the list, the columns split the width evenly. For example, at
			// 400 wide the name column gets (400 - 20) / 2 = 190.
			if (nameSize.Width + 24 + valueSize.Width < listWidth - 30 || nameSize.Width > listWidth / 2)
			{
				this.LeftColumnWidth = new GridLength((listWidth - 20) / 2);
			}
			else
			{
				// Otherwise the name column hugs the longest name, plus 10 of padding.
				this.LeftColumnWidth = new GridLength(nameSize.Width + 10);
			}
		}
		else
		{
			this.LeftColumnWidth = new GridLength(80);
		}

		// Clears the hidden measuring block so the last measured text does not linger in the
		// layout.
		this.MeasureTextBlock.Text = string.Empty;
	}

	/// <summary>
	/// Measures the size the specified text takes.
	/// </summary>
	private Windows.Foundation.Size MeasureText(string text)
	{
		this.MeasureTextBlock.Text = text;
		this.MeasureTextBlock.Measure(new Windows.Foundation.Size(double.PositiveInfinity, double.PositiveInfinity));
		return new Windows.Foundation.Size(this.MeasureTextBlock.DesiredSize.Width, this.MeasureTextBlock.DesiredSize.Height);
	}

	public void Init(Calretec.WinUI.ViewModels.InfoPanelViewModel viewModel)
	{
		this.ViewModel = viewModel;

		this.DataContext = this.ViewModel;
		// In short list mode the mode switcher is hidden and its row is collapsed to zero height.
		this.ExifPanel.Visibility = this.ShortListMode ? Visibility.Collapsed : Visibility.Visible;
		this.DefinitionSegmentator.Height = new GridLength(this.ShortListMode ? 0 : 30);
	}

	public void Update()
	{
		this.Retile(null, null);
	}

	/// <summary>
	/// Populates the specified information show.
	/// </summary>
	public void UpdateAll()
	{
		if (this.ShortListMode)
		{
			this.TagsToShow.SetContent(this.ViewModel.ShortExifTags);
		}
		else
		{
			// Reloads whichever tab is selected. In short list mode the short tag list is used
			// instead.
			this.TagsToListChange(null, null);
		}

		this.Update();
	}

	/// <summary>
	/// Shows the EXIF tags or the maker notes, as selected.
	/// </summary>
	private void TagsToListChange(object sender, SelectionChangedEventArgs e)
	{
		// Selection can change before Init has assigned a view model, so nothing is loaded until
		// then.
		if (this.ViewModel != null)
		{
			if (!this.ShortListMode)
			{
				if (this.modeSegmented.SelectedIndex == 0)
				{
					this.TagsToShow.SetContent(this.ViewModel.ExifTags);
				}
				else
				{
					this.TagsToShow.SetContent(this.ViewModel.MakerNotes);
				}

				// Refits the name column to the newly loaded tags.
				this.Update();
			}
		}
	}
}
