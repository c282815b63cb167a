/*
 * Shows two lists of keyword chips, an upper set and a lower list of suggestions, and turns clicks
 * on them into published messages. SetKeywords copies and sorts both lists, the move and remove
 * methods shift entries between them, and FilterSuggestions narrows the lower one. Each of these
 * ends by calling Sync, which rebuilds the bound UpItems and DownItems from the lists. Tapping a
 * chip publishes a KeywordClick when photos are selected; otherwise a warning bar opens and a
 * timer closes it. A right-click menu publishes change or delete requests, and pointer enter and
 * exit recolour the chip.
 */
using CommunityToolkit.WinUI.Controls;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Calretec.BusinessLogic;
using Calretec.UI.Keywords;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using uPhoto;
using uPhoto.Controls;
using uCoreServices;

namespace Calretec.WinUI.Keywords;

public sealed partial class KeywordsEdit : UserControl
{
    /// <summary>
    /// Bound collections that Sync clears and refills, so chip items never survive a change to the
    /// lists.
    /// </summary>
    private readonly ObservableCollection<KeywordChipItem> _up = [];
    private readonly ObservableCollection<KeywordChipItem> _down = [];

    private List<KeywordInfo> _keywordsUp = [];
    private List<KeywordInfo> _keywordsDown = [];
    /// <summary>
    /// The lower list after the current text filter, and the one that is shown; _keywordsDown keeps
    /// every suggestion so the filter can be widened again.
    /// </summary>
    private List<KeywordInfo> _keywordsDownFiltered = [];

    public ObservableCollection<KeywordChipItem> UpItems => _up;

    public ObservableCollection<KeywordChipItem> DownItems => _down;
    private readonly DispatcherQueueTimer timer;

    public KeywordsEdit()
    {
        InitializeComponent();
        // One-shot timer: four seconds after it starts, its tick closes the warning bar.
        timer = DispatcherQueue.CreateTimer();
        timer.Interval = TimeSpan.FromSeconds(4);
        timer.IsRepeating = false;
        timer.Tick += (_, _) => { _warningBar.IsOpen = false; };
    }

    /// <summary>
    /// Lazy: the lists held when this is called are read only when the result is enumerated, so a
    /// move during enumeration makes List throw InvalidOperationException.
    /// </summary>
    public IEnumerable<KeywordInfo> GetByBadge(KeywordBadgeType type)
        => _keywordsUp.Concat(_keywordsDown).Where(k => k.Badge == type);

    public void SetKeywords(List<KeywordInfo> keywordsUp, List<KeywordInfo> keywordsDown)
    {
        // The caller's lists are copied so later moves do not change them, and null gives an empty
        // list. Both lists are sorted with KeywordInfo's default comparer.
        _keywordsUp = keywordsUp is not null
            ? new List<KeywordInfo>(keywordsUp)
            : [];

        _keywordsUp.Sort();

        _keywordsDown = keywordsDown is not null
            ? new List<KeywordInfo>(keywordsDown)
            : [];


        _keywordsDown.Sort();

        // Any earlier filter is dropped, so all suggestions show until FilterSuggestions runs
        // again.
        _keywordsDownFiltered = [.. _keywordsDown];

        _warningBar.IsOpen = false;
        Sync();
    }
    public void MoveKeywordUp(KeywordInfo key)
    {
        _keywordsDown.Remove(key);
        // The filter stays in place here, while MoveKeywordDown resets it, so a keyword moved down
        // shows even if it does not match the current text.
        _keywordsDownFiltered.Remove(key);

        _keywordsUp.Add(key);
        _keywordsUp.Sort();

        Sync();
    }

    public void MoveKeywordDown(KeywordInfo key)
    {
        _keywordsUp.Remove(key);
        _keywordsDown.Add(key);
        _keywordsDown.Sort();

        _keywordsDownFiltered = [.. _keywordsDown];

        Sync();
    }

    public void RemoveKeyword(KeywordInfo key)
    {
        _keywordsDown.Remove(key);
        _keywordsDownFiltered.Remove(key);

        _keywordsUp.Remove(key);

        Sync();
    }

    public void Refresh()
        => Sync();

    private void Sync()
    {
        // A full rebuild rather than a diff: every change clears and refills both collections.
        _up.Clear();

        foreach (var info in _keywordsUp)
        {
            _up.Add(new KeywordChipItem(info));
        }


        _down.Clear();

        foreach (var info in _keywordsDownFiltered)
        {
            _down.Add(new KeywordChipItem(info));
        }

        // خط جدا: هر دو فهرست حداقل یک مورد داشته باشند
        _divider.Visibility = (_up.Count > 0 && _down.Count > 0)
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    public void FilterSuggestions(string word)
    {
        // Ordinal, case-insensitive substring match over the full lower list: "sun" keeps "Sunset"
        // and "Sun". An empty word keeps everything, and a null word makes Contains throw
        // ArgumentNullException.
        _keywordsDownFiltered = _keywordsDown
            .Where(key => key.Text.Contains(word, StringComparison.OrdinalIgnoreCase))
            .ToList();

        Sync();
    }

    public void ShowSelectPhotosWarning()
    {
        _warningBar.IsOpen = true;
        // Stopping before starting resets the countdown, so a repeated warning stays open four
        // seconds from the latest call.
        timer.Stop();
        timer.Start();
    }

    private string TR()
        => ResourceStrings.Keyword.Select_photos_to_apply;

    #region Chip Events

    private void OnChipTapped(object sender, TappedRoutedEventArgs e)
    {
        // The chip item comes from the element's Tag; any other sender is ignored.
        if (sender is not FrameworkElement fe || fe.Tag is not KeywordChipItem item)
            return;

        // If no photos are selected, show a warning instead of applying the keyword
        if (uCoreServices.DataContext.Instance.CurrentState.Selection.Count == 0)
        {
            ShowSelectPhotosWarning();
            return;
        }

        OnChipTapped(item);
    }

    private void OnChipRightTapped(object sender, RightTappedRoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.Tag is not KeywordChipItem item)
            return;

        // A new menu is built on each right tap and shown at the pointer position relative to the
        // chip.
        var flyout = CreateContextFlyout(item.Keyword);
        flyout.ShowAt(fe, new FlyoutShowOptions
        {
            Position = e.GetPosition(fe)
        });
    }

    private static MenuFlyout CreateContextFlyout(string keyword)
    {
        var flyout = new MenuFlyout();

        var change = new MenuFlyoutItem
        {
            Text = string.Format(ResourceStrings.Keyword.ContextMenu_ChangeKeyword, keyword),
            Icon = new FontIcon { Glyph = "\uF88D" }
        };

        change.Click += (sender, e) =>
        {
            // The item only publishes the request with the keyword text; the change itself is left
            // to whoever subscribes.
            Messages.Instance.Publish(new InfoPanelKeywordChange(keyword));
        };

        flyout.Items.Add(change);
        var delete = new MenuFlyoutItem
        {
            Text = string.Format(ResourceStrings.Keyword.ContextMenu_DeleteKeyword, keyword),
            Icon = new FontIcon { Glyph = "\uF8B3" }
        };

        delete.Click += (sender, e) =>
        {
            Messages.Instance.Publish(new InfoPanelKeywordDelete(keyword));
        };

        flyout.Items.Add(delete);


        return flyout;
    }

    private static void OnChipTapped(KeywordChipItem item)
    {
        // The Shift state is read when the tap is handled and passed on as the search chips pass it
        // (there it adds to the keywords searched). Here the tap applies the keyword to the
        // selected photos; their other keywords stay (the chip's menu deletes one).
        bool append = (InputKeyboardSource.GetKeyStateForCurrentThread(Windows.System.VirtualKey.Shift) & Windows.UI.Core.CoreVirtualKeyStates.Down) == Windows.UI.Core.CoreVirtualKeyStates.Down;

        Messages.Instance.Publish(new KeywordClick(item.Info, append));
    }

    private void OnChipPointerEntered(object sender, PointerRoutedEventArgs e)
        => SetChipHover(sender, true);

    private void OnChipPointerExited(object sender, PointerRoutedEventArgs e)
        => SetChipHover(sender, false);

    private static void SetChipHover(object sender, bool hover)
    {
        // Only Border chips are recoloured; the icon and text are found by name, and each is
        // skipped if absent.
        if (sender is not Border b
            || b.Tag is not KeywordChipItem item)
            return;

        // Background and foreground brushes are chosen by the chip's badge and whether the pointer
        // is over it.
        b.Background = BadgeBrushes.GetBackground(item.Badge, hover);

        var fg = BadgeBrushes.GetForeground(item.Badge, hover);

        if (b.FindName("_icon") is FontIcon icon)
            icon.Foreground = fg;

        if (b.FindName("_text") is TextBlock txt)
            txt.Foreground = fg;
    }
    #endregion
}
