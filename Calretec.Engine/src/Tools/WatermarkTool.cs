/*
 * Builds the watermark tool panel and keeps its font, paragraph, background and border editors in
 * step with the active WatermarkBehavior while the tool is active. OnActivate takes the view's
 * active behavior as DataContext, listens weakly for its RichTextBox, Background and Border
 * changes, and wires the editor events. OnDeactivate unhooks all of these and clears DataContext.
 * Brushes travel both ways as clones: picker edits go to the behavior, and behavior changes go
 * back to the pickers. A shared flag stops each direction from echoing into the other.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Editor.DesignSurface.Tools;
using Calretec.Controls;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools;

public partial class WatermarkTool : Tool, IWeakEventListener
{
    #region 字段

    /// <summary>
    /// Set while a brush is being copied between a picker and the behavior, in either direction.
    /// The change event this raises on the other side is then ignored instead of writing the brush
    /// back again.
    /// </summary>
    private bool _eventProcessing;

    #endregion

    public WatermarkTool(ToolContext toolContext)
        : base(toolContext)
    {
        InitializeComponent();
        AdjustmentItemsControl.Visibility = Visibility.Visible;
        PropertyStackPanel.Visibility = Visibility.Hidden;
    }

    #region 属性

    public FontControl FontControl
    {
        get => NewFontControl;
    }

    public ParagraphControl ParagraphControl
    {
        get => NewParagraphControl;
    }

    public BrushPicker BackgroundPicker
    {
        get => NewBackgroundPicker;
    }

    public BrushPicker BorderPicker
    {
        get => NewBorderPicker;
    }

    public override ToolBehaviorBase CreateToolBehavior()
    {
        return CreateToolBehavior(GetActiveViewContext());
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        // Every handler in this class reads the behavior back from DataContext rather than keeping
        // it in a field.
        DataContext = ActiveView.EventRouter.ActiveBehavior;
        
        var behavior = DataContext as WatermarkBehavior;
        // Weak listeners do not tie the tool's lifetime to the behavior's events. OnDeactivate
        // removes the same three property names, and ReceiveWeakEvent handles all of them.
        PropertyChangedEventManager.AddListener(behavior, this, "RichTextBox");
        PropertyChangedEventManager.AddListener(behavior, this, "Background");
        PropertyChangedEventManager.AddListener(behavior, this, "Border");
        
        // One wrapper is shared by both controls, so font and paragraph edits act on the same
        // RichTextBox of the behavior.
        var richText = new Calretec.Controls.RichText()
        {
            SourceElement = behavior.RichTextBox
        };
        FontControl.RichTexts.Clear();
        FontControl.RichTexts.Add(richText);
        ParagraphControl.RichTexts.Clear();
        ParagraphControl.RichTexts.Add(richText);
        FontControl.FontSizeMultiplier = behavior.FontSizeMultiplier;

        FontControl.ContentChanged += FontControl_ContentChanged;
        FontControl.ContentChanging += FontControl_ContentChanging;
        ParagraphControl.ContentChanged += FontControl_ContentChanged;
        ParagraphControl.ContentChanging += FontControl_ContentChanging;

        //背景
        BackgroundPicker.Value = behavior.Background;
        BackgroundPicker.ValueChanged += BackgroundPicker_ValueChanged;
        //边框
        BorderPicker.Value = behavior.Border;
        BorderPicker.ValueChanged += BorderPicker_ValueChanged;
    }

    private void FontControl_ContentChanging(object sender, ContentChangingEventArgs e)
    {
        var behavior = DataContext as WatermarkBehavior;
        if (behavior is null || behavior.SelectedItem is null)
            return;
        
        // Marks which text property is being edited on the selected item.
        // FontControl_ContentChanged resets it to null when the edit completes, for both font and
        // paragraph edits.
        behavior.SelectedItem.ChangingXamlTextPropertyName = e.PropertyName;
    }

    private void BackgroundPicker_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Brush> e)
    {
        if (_eventProcessing)
            return;
        
        var behavior = DataContext as WatermarkBehavior;
        
        _eventProcessing = true;
        // CloneCurrentValue gives the behavior its own brush instance, separate from the one the
        // picker holds. A cleared picker passes null through unchanged.
        var value = e.NewValue?.CloneCurrentValue();
        behavior.Background = value;
        _eventProcessing = false;
    }

    private void BorderPicker_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Brush> e)
    {
        if (_eventProcessing)
            return;
        
        var behavior = DataContext as WatermarkBehavior;
        
        _eventProcessing = true;
        var value = e.NewValue?.CloneCurrentValue();
        behavior.Border = value;
        _eventProcessing = false;
    }

    private void FontControl_ContentChanged(object sender, EventArgs e)
    {
        var behavior = DataContext as WatermarkBehavior;
        if (behavior is null || behavior.SelectedItem is null)
            return;
        
        behavior.SelectedItem.ChangingXamlTextPropertyName = null;
    }

    protected override void OnDeactivate()
    {
        // The editor handlers are removed before the RichTexts are cleared and DataContext is set
        // to null. This way no editor event can run against a detached behavior during teardown.
        BorderPicker.ValueChanged -= BorderPicker_ValueChanged;
        BackgroundPicker.ValueChanged -= BackgroundPicker_ValueChanged;
        
        FontControl.ContentChanged -= FontControl_ContentChanged;
        FontControl.ContentChanging -= FontControl_ContentChanging;
        ParagraphControl.ContentChanged -= FontControl_ContentChanged;
        ParagraphControl.ContentChanging -= FontControl_ContentChanging;
        FontControl.RichTexts.Clear();
        ParagraphControl.RichTexts.Clear();
        
        var behavior = DataContext as WatermarkBehavior;
        PropertyChangedEventManager.RemoveListener(behavior, this, "RichTextBox");
        PropertyChangedEventManager.RemoveListener(behavior, this, "Border");
        PropertyChangedEventManager.RemoveListener(behavior, this, "Background");
        // Done only after the listeners are removed, because RemoveListener needs the same
        // behavior instance that AddListener was given.
        DataContext = null;
        
        base.OnDeactivate();
    }

    #endregion

    #region 方法

    public ToolBehaviorBase CreateToolBehavior(ToolBehaviorContext behaviorContext)
    {
        return new WatermarkBehavior(behaviorContext);
    }

    #region 事件

    /// <summary>
    /// Background and Border changes copy a cloned brush into their picker, unless a picker change
    /// is already writing to the behavior. Any other name, which here can only be RichTextBox,
    /// retargets the editors. With a selected item, its RichTextBox becomes the target. Without
    /// one, the behavior's own RichTextBox goes back into slot 0. Returning true reports the event
    /// as handled.
    /// </summary>
    public bool ReceiveWeakEvent(Type managerType, object? sender, EventArgs e)
    {
        var args = e as PropertyChangedEventArgs;
        var behavior = DataContext as WatermarkBehavior;

        if (args.PropertyName == "Background")
        {
            if (_eventProcessing == false)
            {
                _eventProcessing = true;
                BackgroundPicker.Value = behavior.Background?.CloneCurrentValue();
                _eventProcessing = false;
            }
        }
        else if (args.PropertyName == "Border")
        {
            if (_eventProcessing == false)
            {
                _eventProcessing = true;
                BorderPicker.Value = behavior.Border?.CloneCurrentValue();
                _eventProcessing = false;
            }
        }
        else if (behavior.SelectedItem is not null)
        {
            var textRange = new Calretec.Controls.RichText()
            {
                SourceElement = behavior.SelectedItem.RichTextBox
            };
            // OnActivate leaves exactly one wrapper in each control, so that state is replaced in
            // place. Any other count gets the new wrapper appended instead.
            if (FontControl.RichTexts.Count == 1)
            {
                FontControl.RichTexts[0] = textRange;
                ParagraphControl.RichTexts[0] = textRange;
            }
            else
            {
                FontControl.RichTexts.Add(textRange);
                ParagraphControl.RichTexts.Add(textRange);
            }
        }
        else
        {
            var richText = new Calretec.Controls.RichText()
            {
                SourceElement = behavior.RichTextBox
            };
            // Relies on slot 0 still existing, as OnActivate put it there.
            FontControl.RichTexts[0] = richText;
            ParagraphControl.RichTexts[0] = richText;
        }
        return true;
    }

    #endregion

    #endregion

    #region ITool成员

    public override ToolCategory Category
    {
        get { return ToolCategory.Complex; }
    }

    public override string Caption
    {
        get { return "水印"; }
    }

    #endregion
}
