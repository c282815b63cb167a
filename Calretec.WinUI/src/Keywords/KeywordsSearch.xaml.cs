/*
 * Shows a list of keywords as chips bound to Items, rebuilt from a sorted private copy whenever
 * SetKeywords or Refresh runs. Tapping or right-tapping a chip publishes a KeywordClick message
 * with the chip's keyword and whether Shift is held. Pointer enter and exit recolor that chip
 * through BadgeBrushes. Every handler reads the KeywordChipItem from the sender's Tag and ignores
 * senders without one.
 */
using Microsoft.UI.Input;
using Calretec.BusinessLogic;
using Calretec.UI.Keywords;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;

namespace Calretec.WinUI.Keywords
{
    public sealed partial class KeywordsSearch : UserControl
    {
        private readonly ObservableCollection<KeywordChipItem> items = new();
        public ObservableCollection<KeywordChipItem> Items => items;
        private System.Collections.Generic.List<KeywordInfo> _keywords = [];

        public KeywordsSearch()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 指定されたバッジタイプに一致するキーワードの一覧を返す。
        /// </summary>
        public System.Collections.Generic.IEnumerable<KeywordInfo> GetByBadge(
            KeywordBadgeType type)
        {
            // The filter is deferred, so results reflect the list held in _keywords when this is
            // called, read at enumeration time.
            return _keywords.Where(k => k.BadgeType == type);
        }

        public void SetKeywords(System.Collections.Generic.List<KeywordInfo> keywords)
        {
            // Copying keeps the sort below from reordering the caller's list; null becomes an
            // empty list.
            _keywords = keywords != null ? new(keywords) : [];
            // Order follows KeywordInfo's default comparison.
            _keywords.Sort();
            Refresh();
        }

        public void Refresh()
        {
            // Clearing and re-adding every chip means the bound view is rebuilt in full, even for
            // unchanged keywords.
            items.Clear();
            foreach (var info in _keywords)
            {
                items.Add(new(info));
            }
        }

        private void Border_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if (sender is FrameworkElement fe
                && fe.Tag is KeywordChipItem chip)
            {
                OnKeywordClicked(chip);
            }
        }

        private void Border_RightTapped(object sender, RightTappedRoutedEventArgs e)
        {
            if (sender is FrameworkElement fe
                && fe.Tag is KeywordChipItem chip)
            {
                OnKeywordClicked(chip);
            }
        }

        /// <summary>
        /// Right-tap and tap behave the same here; only the Shift state distinguishes the published
        /// click.
        /// </summary>
        private static void OnKeywordClicked(KeywordChipItem chip)
        {
            // Shift キーの検出
            bool shiftKeyHeld = (InputKeyboardSource.GetKeyStateForCurrentThread(
                Windows.System.VirtualKey.Shift)
                & Windows.UI.Core.CoreVirtualKeyStates.Down) == Windows.UI.Core.CoreVirtualKeyStates.Down;
            Messages.Instance.Publish(new KeywordClick(chip.Info, shiftKeyHeld));
        }

        private void Border_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            ApplyHoverState(sender, isHovered: true);
        }

        private void Border_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            ApplyHoverState(sender, isHovered: false);
        }

        private static void ApplyHoverState(object sender, bool isHovered)
        {
            if (sender is not Border border)
                return;
            if (border.Tag is not KeywordChipItem chip)
                return;

            border.Background = BadgeBrushes.GetBackground(chip.Badge, isHovered);
            var fg = BadgeBrushes.GetForeground(chip.Badge, isHovered);

            // If a named element is not found, only the background changes.
            if (border.FindName("chipIcon") is FontIcon icon)
                icon.Foreground = fg;

            if (border.FindName("chipLabel") is TextBlock label)
                label.Foreground = fg;
        }
    }
}
