/*
 * Turns a CheckBox into an on/off switch. Dependency properties hold on and off texts, contents
 * and templates, a header, a header template and help text. Each property's static change callback
 * casts the sender and calls a protected virtual hook; most hooks are empty so subclasses can
 * react. The checked state drives two visual state groups, "On"/"Off" and
 * "OnContent"/"OffContent", which the default style's template is expected to define. Help text
 * becomes a tooltip on the template part named "Handle", built once the template is applied and
 * rebuilt whenever Help changes afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class ToggleSwitch : CheckBox
    {
        #region OffText
        /// <summary>
        /// The registered default is null, but the constructor replaces it with a localized string,
        /// so a new switch never starts with a null OffText.
        /// </summary>
        public static readonly DependencyProperty OffTextProperty =
          DependencyProperty.Register("OffText", typeof(string), typeof(ToggleSwitch), new PropertyMetadata(null, OffTextPropertyChangedCallback));

        /// <summary>
        /// 获取或设置 OffText 文本
        /// </summary>
        public string OffText
        {
            get { return (string)GetValue(OffTextProperty); }
            set { SetValue(OffTextProperty, value); }
        }

        /// <summary>
        /// The hard cast relies on the property being registered only on ToggleSwitch, so the
        /// sender is always a ToggleSwitch or a subclass.
        /// </summary>
        private static void OffTextPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            ((ToggleSwitch)source).OnOffTextChanged((string)args.OldValue, (string)args.NewValue);
        }

        /// <summary>
        /// 获取或设置 OffText 文本
        /// </summary>
        protected virtual void OnOffTextChanged(string oldValue, string newValue)
        {
        }
        #endregion
        #region OnText
        /// <summary>
        /// Like OffText, it defaults to null at registration and gets its localized value in the
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty OnTextProperty =
            DependencyProperty.Register("OnText", typeof(string), typeof(ToggleSwitch), new PropertyMetadata(null, OnTextPropertyChangedCallback));

        /// <summary>
        /// 获取或设置 OnText 文本
        /// </summary>
        public string OnText
        {
            get { return (string)GetValue(OnTextProperty); }
            set { SetValue(OnTextProperty, value); }
        }

        private static void OnTextPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            ((ToggleSwitch)source).OnOnTextChanged((string)args.OldValue, (string)args.NewValue);
        }
        /// <summary>
        /// 获取或设置 OnText 文本
        /// </summary>
        protected virtual void OnOnTextChanged(string oldValue, string newValue)
        {
        }
        #endregion
        #region OnContent
        /// <summary>
        /// Typed as object, so any content can be shown in the on position, not only text.
        /// </summary>
        public static readonly DependencyProperty OnContentProperty =
            DependencyProperty.Register("OnContent", typeof(object), typeof(ToggleSwitch), new PropertyMetadata(null, OnContentPropertyChangedCallback));

        /// <summary>
        /// 获取或设置 OnContent 文本
        /// </summary>
        public object OnContent
        {
            get => GetValue(OnContentProperty);
            set => SetValue(OnContentProperty, value);
        }

        private static void OnContentPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            ((ToggleSwitch)source).OnOnContentChanged(args.OldValue, args.NewValue);
        }
        /// <summary>
        /// 获取或设置 OnContent 文本
        /// </summary>
        protected virtual void OnOnContentChanged(object oldValue, object newValue)
        {
        }
        #endregion
        #region OffContent
        /// <summary>
        /// The constructor fills this with the same localized string as OffText; setting OffText
        /// later does not update it.
        /// </summary>
        public static readonly DependencyProperty OffContentProperty =
            DependencyProperty.Register("OffContent", typeof(object), typeof(ToggleSwitch), new PropertyMetadata(null, OffContentPropertyChangedCallback));

        /// <summary>
        /// 获取或设置 OffContent 文本
        /// </summary>
        public object OffContent
        {
            get => GetValue(OffContentProperty);
            set => SetValue(OffContentProperty, value);
        }

        private static void OffContentPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            ((ToggleSwitch)source).OnOffContentChanged(args.OldValue, args.NewValue);
        }
        /// <summary>
        /// 获取或设置 OffContent 文本
        /// </summary>
        protected virtual void OnOffContentChanged(object oldValue, object newValue)
        {
        }
        #endregion
        #region OnContentTemplate
        /// <summary>
        /// Registration only: the base hook does nothing, so a change affects the display only
        /// through template bindings.
        /// </summary>
        public static readonly DependencyProperty OnContentTemplateProperty =
            DependencyProperty.Register("OnContentTemplate", typeof(DataTemplate), typeof(ToggleSwitch), new PropertyMetadata(null, OnContentTemplatePropertyChangedCallback));
        /// <summary>
        /// 获取或设置 OnContentTemplate 文本
        /// </summary>
        public DataTemplate OnContentTemplate
        {
            get { return (DataTemplate)GetValue(OnContentTemplateProperty); }
            set { SetValue(OnContentTemplateProperty, value); }
        }

        private static void OnContentTemplatePropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            ((ToggleSwitch)source).OnOnContentTemplateChanged((DataTemplate)args.OldValue, (DataTemplate)args.NewValue);
        }
        /// <summary>
        /// 获取或设置 OnContentTemplate 文本
        /// </summary>
        protected virtual void OnOnContentTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
        }
        #endregion
        #region OffContentTemplate
        /// <summary>
        /// Works the same way as OnContentTemplate, for the off position.
        /// </summary>
        public static readonly DependencyProperty OffContentTemplateProperty =
            DependencyProperty.Register("OffContentTemplate", typeof(DataTemplate), typeof(ToggleSwitch), new PropertyMetadata(null, OffContentTemplatePropertyChangedCallback));
        /// <summary>
        /// 获取或设置 OffContentTemplate 文本
        /// </summary>
        public DataTemplate OffContentTemplate
        {
            get { return (DataTemplate)GetValue(OffContentTemplateProperty); }
            set { SetValue(OffContentTemplateProperty, value); }
        }

        private static void OffContentTemplatePropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            ((ToggleSwitch)source).OnOffContentTemplateChanged((DataTemplate)args.OldValue, (DataTemplate)args.NewValue);
        }
        /// <summary>
        /// 获取或设置 OffContentTemplate 文本
        /// </summary>
        protected virtual void OnOffContentTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
        }
        #endregion
        #region Header
        /// <summary>
        /// Header also feeds the help tooltip's header, through OnApplyTemplate and OnHelpChanged.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(ToggleSwitch), new PropertyMetadata(null, HeaderPropertyChangedCallback));

        /// <summary>
        /// 获取或设置 Header 文本
        /// </summary>
        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        private static void HeaderPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            ((ToggleSwitch)source).OnHeaderChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// 获取或设置 Header 文本
        /// </summary>
        protected virtual void OnHeaderChanged(object oldValue, object newValue)
        {
            // This reads the tooltip set on the switch itself, not the one that the Help logic
            // sets on the Handle presenter, so it does nothing unless a ToolTip object was
            // assigned to the switch directly.
            if (ToolTipService.GetToolTip(this) is not ToolTip toolTip) return;
            // A header that is not a string is passed on as null.
            StyleService.SetHeader(toolTip, newValue as string);
        }
        #endregion
        #region HeaderTemplate
        /// <summary>
        /// Registration only; the base hook is empty.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(ToggleSwitch), new PropertyMetadata(null, HeaderTemplatePropertyChangedCallback));
        /// <summary>
        /// 获取或设置 HeaderTemplate 文本
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get => (DataTemplate)GetValue(HeaderTemplateProperty);
            set => SetValue(HeaderTemplateProperty, value);
        }

        private static void HeaderTemplatePropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            ((ToggleSwitch)source).OnHeaderTemplateChanged((DataTemplate)args.OldValue, (DataTemplate)args.NewValue);
        }
        /// <summary>
        /// 获取或设置 HeaderTemplate 文本
        /// </summary>
        protected virtual void OnHeaderTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
        }
        #endregion
        #region Toggled
        /// <summary>
        /// Raised only from OnToggle, that is, when the switch is clicked; setting IsChecked in
        /// code changes the visual state but does not raise it.
        /// </summary>
        public event EventHandler? Toggled;
        /// <summary>
        /// 开关开发状态发生改变
        /// </summary>
        protected virtual void OnToggled()
        {
            Toggled?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #region Help
        /// <summary>
        /// Null by default, which means OnApplyTemplate creates no tooltip.
        /// </summary>
        public static readonly DependencyProperty HelpProperty =
            DependencyProperty.Register("Help", typeof(string), typeof(ToggleSwitch), new PropertyMetadata(null, HelpChangedCallback));

        private static void HelpChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ToggleSwitch)d).OnHelpChanged((string)e.OldValue, (string)e.NewValue);
        }
        /// <summary>
        /// 获取或设置说明文本。
        /// </summary>
        public string Help
        {
            get { return (string)GetValue(HelpProperty); }
            set { SetValue(HelpProperty, value); }
        }
        /// <summary>
        /// If the template has not been applied yet, presenter is null and the change is ignored
        /// here; OnApplyTemplate then builds the tooltip from the current Help value.
        /// </summary>
        protected virtual void OnHelpChanged(string oldValue, string newValue)
        {
            if (presenter == null) return;
            // A new ToolTip replaces the previous one on every change, even when the new text is
            // null.
            ToolTip toolTip = new();
            toolTip.Content = newValue;
            // Header is passed as it is here, whereas OnApplyTemplate passes Header as string.
            StyleService.SetHeader(toolTip, Header);
            ToolTipService.SetToolTip(presenter, toolTip);
        }
        #endregion
        static ToggleSwitch()
        {
            // The default style keyed by ToggleSwitch supplies the template, including the
            // "Handle" part and the visual states.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleSwitch), new FrameworkPropertyMetadata(typeof(ToggleSwitch)));
        }
        public ToggleSwitch()
        {
            // The chained assignment sets OffText first and then OffContent to the same string.
            // Both raise change callbacks, and a subclass override of those hooks runs before the
            // subclass constructor body.
            OffContent = OffText = Properties.StringTable.ToggleSwitch_Off;
            OnContent = OnText = Properties.StringTable.ToggleSwitch_On;
        }

        /// <summary>
        /// Keeps the visual state in step when IsChecked changes for any reason, code or user, and
        /// animates the transition.
        /// </summary>
        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            this.UpdateState(true);
        }

        /// <summary>
        /// Needed as well as OnChecked, so that turning the switch off in code also updates the
        /// states.
        /// </summary>
        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            this.UpdateState(true);
        }

        /// <summary>
        /// base.OnToggle changes IsChecked and so already runs OnChecked or OnUnchecked; the
        /// UpdateState call here repeats it, and OnToggled then raises Toggled after the new state
        /// is in place.
        /// </summary>
        protected override void OnToggle()
        {
            base.OnToggle();
            this.UpdateState(true);
            OnToggled();
        }


        /// <summary>
        /// Stays null until a template is applied, or if the template has no ContentPresenter named
        /// "Handle"; the Help logic then does nothing.
        /// </summary>
        private ContentPresenter presenter;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // This must run before the tooltip is built below, because both the Help check and
            // OnHelpChanged depend on presenter.
            presenter = GetTemplateChild("Handle") as ContentPresenter;
            // Covers Help set before the template existed, when OnHelpChanged had to return early.
            if (presenter != null && Help != null)
            {
                ToolTip toolTip = new();
                toolTip.Content = Help;
                StyleService.SetHeader(toolTip, Header as string);
                ToolTipService.SetToolTip(presenter, toolTip);
            }
            // Without transitions, the initial state snaps into place instead of animating when
            // the control first appears.
            this.UpdateState(false);
        }

        private void UpdateState(bool useTransitions)
        {
            // Only true counts as on; both false and the indeterminate null map to "Off" and
            // "OffContent".
            VisualStateManager.GoToState(this, IsChecked == true ? "On" : "Off", useTransitions);
            VisualStateManager.GoToState(this, IsChecked == true ? "OnContent" : "OffContent", useTransitions);
        }
    }
}
