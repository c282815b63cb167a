/*
 * Drives the DataContext singleton directly, with stub LoadItems delegates in place of a library.
 * One test covers sibling moves and back along the list an item was opened from. The other covers
 * back, selection, filtering, and the messages and ShowState calls that navigation produces. Each
 * test sets its own LoadItems, because the singleton keeps whatever the previous test left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.Models;
using uCoreServices;
using uCoreServices.Enumerations;
using uPhoto.Controls;
using Xunit;

namespace Calretec.WinUI.Tests;

public class NavigationTests
{
    /// <summary>
    /// An item with no object, only a type, which is all the filter checks below need.
    /// </summary>
    private static ThumbInfo Item(ItemType type) => new ThumbInfo(null, type);

    /// <summary>
    /// A do-nothing thumb object; each instance is a separate reference, so Assert.Same can tell a
    /// from b.
    /// </summary>
    private sealed class Thing : uCoreServices.Interfaces.IThumbObject
    {
        public string ThumbnailUrl => null;
        public string GetName() => null;
        public SpecialEffect GetEffectType() => default;
        public string GetDescription() => null;
        public int ObjID => 0;
        public DateTime SortDate => DateTime.MinValue;
    }

    [Fact]
    public void Next_and_previous_move_along_the_list_the_item_was_opened_from()
    {
        DataContext context = DataContext.Instance;
        var a = new Thing();
        var b = new Thing();
        var list = new List<ThumbInfo> { new ThumbInfo(a), new ThumbInfo(b) };
        // Any string key yields the two-item list; anything else, such as a Thing, yields null.
        context.LoadItems = o => o is string ? list : null;

        context.Navigate("list");
        context.Navigate(a);
        // Moves to b; a second move from the last item stays on b, and -1 returns to a.
        context.NavigateSibling(1);
        Assert.Same(b, context.CurrentState.SelectedObject);
        context.NavigateSibling(1);
        Assert.Same(b, context.CurrentState.SelectedObject);
        context.NavigateSibling(-1);
        Assert.Same(a, context.CurrentState.SelectedObject);

        // Back from a returns to the "list" state it was opened from.
        context.NavigationBackExec(a);
        Assert.Equal("list", context.CurrentState.SelectedObject);
    }

    [Fact]
    public void Navigate_back_selection_and_filter()
    {
        DataContext context = DataContext.Instance;
        var items = new Dictionary<string, List<ThumbInfo>>
        {
            ["album"] = new List<ThumbInfo> { Item(ItemType.Photo), Item(ItemType.Video), Item(ItemType.RawImage) },
            ["photo"] = new List<ThumbInfo>(),
        };
        // A key missing from the dictionary would throw KeyNotFoundException.
        context.LoadItems = o => o is string key ? items[key] : null;
        var shown = new List<(object, bool)>();
        // Records the selected object of each shown state and whether the state was reached by
        // going back.
        context.ShowState = (s, back) => shown.Add((s.SelectedObject, back));
        var changed = new List<uState>();
        int selectionChanges = 0;
        using var a = Messages.Instance.Observe<ContextObjectChanged>().Subscribe(m => changed.Add(m.state));
        using var b = Messages.Instance.Observe<ContextSelectionChanged>().Subscribe(_ => selectionChanges++);

        context.Navigate("album");
        uState album = context.CurrentState;
        Assert.Equal(3, context.Thumbnails.Count);

        // The same thumb is passed twice, yet the selection must hold it once and raise a single
        // change message.
        context.SetSelection(new[] { album.Thumbs[1], album.Thumbs[1] });
        Assert.Single(context.Selection);
        Assert.True(album.Thumbs[1].IsSelected);
        Assert.Equal(1, selectionChanges);

        // With Photos, the photo and the raw item are visible and the video is hidden; adding RAW
        // leaves only the raw item visible.
        context.ChangeFilter(new ThumbnailsFilter { Filter = FilterOption.Photos });
        Assert.Equal(new[] { true, false, true }, album.Thumbs.Select(t => t.IsVisible));
        context.ChangeFilter(new ThumbnailsFilter { Filter = FilterOption.Photos | FilterOption.RAW });
        Assert.Equal(new[] { false, false, true }, album.Thumbs.Select(t => t.IsVisible));

        context.Navigate("photo");
        Assert.True(context.CanGoBack);
        Assert.Equal("photo", context.CurrentState.SelectedObject);

        // Back must restore the very same uState with its selection, show it with back set to
        // true, and publish ContextObjectChanged for it.
        context.NavigationBackExec("photo");
        Assert.Same(album, context.CurrentState);
        Assert.Single(context.Selection);
        Assert.Equal(("album", true), shown.Last());
        Assert.Same(album, changed.Last());
    }
}
