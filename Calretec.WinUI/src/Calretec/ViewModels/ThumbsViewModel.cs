/*
 * Holds the thumbnail view's interaction state, such as the selection rectangle, hover and drag
 * targets, rename target, resize anchor and face-selection mode. Its lookups scan the State
 * collections for the first item whose IsPointingMouse is set, so they depend on those flags being
 * current when called.
 */
namespace Calretec.ViewModels;

using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;
using uCoreServices;
using uCoreServices.Interfaces;
using uPhoto;
using uPhoto.Controls;
using uStorage.Data;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using Calretec.WinUI.ViewModels;

public partial class ThumbsViewModel(Type viewType, uState state) : BaseViewModel<Microsoft.UI.Xaml.Controls.UserControl, ThumbsViewModel>(viewType, state)
{
	// drawing
	public DrawFlags DrawFlags = new();

	public string LastOnPaintExceptionString;

	/// <summary>
	/// The toolkit generates SelectionPosition and SelectionSize properties that raise change
	/// notifications; writing the fields directly skips them.
	/// </summary>
	[ObservableProperty] public Point _selectionPosition;
	[ObservableProperty] public Size _selectionSize;

	public List<ThumbInfo> VisibleHighlights = [];
	public HashSet<ThumbInfo> VisibleThumbs = [];

	[ObservableProperty] private ThumbInfo? _lockedOnResizeThumbnail;
	ThumbInfo? _hoveredOnDragEvent;
	public ThumbInfo? EventReplacer;
	public ThumbInfo? HoveredThumb;
	public Rectangle SelectionRect;
	public IRenameableItem? RenamingThumbnail;

	public ThumbInfo? HoveredOnDragEvent
	{
		get => _hoveredOnDragEvent;
		set
		{
			if (_hoveredOnDragEvent != value)
			{
				_hoveredOnDragEvent = value;
			}
		}
	}
	public IThumbObject? EventReplacerObject => EventReplacer?.DBObject;

	public ThumbViewMode ControlMode;

	public FacesSelectionMode FacesSelectionMode;
	public bool ConfirmingFaces;
	public Person? Person;

	/// <summary>
	/// Uses the first thumb under the mouse as the resize anchor, or null if none is under it;
	/// assigning through the generated property notifies observers.
	/// </summary>
	public void Resize_LockPoint() => LockedOnResizeThumbnail = State.Thumbs.FirstOrDefault(i => i.IsPointingMouse);
	public void Resize_ReleasePoint() => LockedOnResizeThumbnail = null;
	public GroupInfo? GetFirstVisibleGroup() => State.Groups.FirstOrDefault(i => i.IsPointingMouse);
	/// <summary>
	/// Both conditions must hold, so a thumb under the mouse that is not a visible thumb is
	/// skipped.
	/// </summary>
	public ThumbInfo? GetFirstVisibleThumbnail() => State.Thumbs.FirstOrDefault(i => i is { IsVisibleThumb: true, IsPointingMouse: true });
	public ThumbInfo? GetFirstVisibleSelection() => State.Selection.FirstOrDefault(i => i is { IsVisibleThumb: true, IsPointingMouse: true });
	public GroupInfo? GroupOfThumb(ThumbInfo thumb)
	{
		// Linear scan that returns the first group containing the thumb, or null when no group
		// holds it.
		foreach (GroupInfo group in Groups)
			if (group.Thumbnails.Contains(thumb))
				return group;
		return null;
	}
}
