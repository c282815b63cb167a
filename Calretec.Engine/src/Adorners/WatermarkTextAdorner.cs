/*
 * Hosts the RichTextBox controls of a watermark tool's text boxes as visual children of the
 * adorner, so they are measured and arranged over the adorned element. When the active tool
 * behavior becomes a WatermarkBehavior, its TextBoxes collection is taken over. Setting TextBoxes
 * detaches the old collection, removing its controls and handlers, and then attaches the new one.
 * Collection change events keep Children in step, and item property changes swap a replaced
 * RichTextBox. attachedTextBoxes holds a snapshot of the attached items so that a Reset can still
 * remove items the collection no longer holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Frozen;
using Calretec.Core.MVVM;

using Calretec.Engine.Views;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Adorners;

public class WatermarkTextAdorner : AdornerBase
{
    private WatermarkBehavior? watermarkBehavior;

    private ObservableCollection<TextBoxInfoViewModel>? textBoxes;

    /// <summary>
    /// Snapshot of the items whose controls and handlers are attached. A Reset event carries no old
    /// items and arrives after the collection is already cleared, so this copy is what lets those
    /// controls be removed; it is refreshed after every collection change.
    /// </summary>
    private List<TextBoxInfoViewModel> attachedTextBoxes = new List<TextBoxInfoViewModel>();

    public WatermarkTextAdorner(EngineView view, UIElement adornedElement) : base(view, adornedElement)
    {
        this.IsHitTestVisible = true;

        // Picks up a watermark behavior already active at construction; any other behavior gives
        // null, and nothing is attached.
        this.WatermarkBehavior = this.ActiveToolBehavior as WatermarkBehavior;
    }

    protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior)
        => this.WatermarkBehavior = toolBehavior as WatermarkBehavior;

    public WatermarkBehavior? WatermarkBehavior
    {
        get => this.watermarkBehavior;
        set
        {
            // Deactivating first sets TextBoxes to null, which removes the old behavior's controls
            // before the new behavior's collection is attached; assigning the same behavior again
            // detaches and reattaches it.
            if (this.watermarkBehavior is not null)
                this.OnDeactivated();

            this.watermarkBehavior = value;

            if (this.watermarkBehavior is not null)
                this.OnActivate();

            this.InvalidateVisual();
        }
    }

    public ObservableCollection<TextBoxInfoViewModel>? TextBoxes
    {
        get => this.textBoxes;
        set
        {
            // The same instance is a no-op, so handlers are never subscribed twice to one
            // collection.
            if (this.textBoxes == value) return;

            if (this.textBoxes is not null)
            {
                this.textBoxes.CollectionChanged -= this.OnTextBoxesCollectionChanged;

                foreach (TextBoxInfoViewModel textBox in this.textBoxes)
                {
                    this.Children.Remove(textBox.RichTextBox);

                    textBox.PropertyChanged -= this.OnTextBoxesItemChanged;
                }
            }

            this.textBoxes = value;
            // A copy, not the live collection, so the snapshot keeps its items while the
            // collection changes under it.
            this.attachedTextBoxes = value is null ? new List<TextBoxInfoViewModel>() : new List<TextBoxInfoViewModel>(value);

            this.RaisePropertyChanged(nameof(TextBoxes));

            if (this.textBoxes is null) return;

            foreach (TextBoxInfoViewModel textBox in this.textBoxes)
            {
                this.Children.Add(textBox.RichTextBox);

                textBox.PropertyChanged += this.OnTextBoxesItemChanged;
            }

            // Subscribed only after the existing items are attached, so no event adds an item
            // twice.
            this.textBoxes.CollectionChanged += this.OnTextBoxesCollectionChanged;
        }
    }

    /// <summary>
    /// Keeps Children in step with the collection on Add, Remove, Replace, Move and Reset.
    /// </summary>
    private void OnTextBoxesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
    {
        switch (args.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Inserts at the collection's index, e.g. two items added at index 3 go to
                // Children positions 3 and 4.
                int index = args.NewStartingIndex;
                foreach (TextBoxInfoViewModel textBox in args.NewItems!)
                {
                    this.Children.Insert(index++, textBox.RichTextBox);

                    textBox.PropertyChanged += this.OnTextBoxesItemChanged;
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (TextBoxInfoViewModel textBox in args.OldItems!)
                {
                    this.Children.Remove(textBox.RichTextBox);

                    textBox.PropertyChanged -= this.OnTextBoxesItemChanged;
                }
                break;
            // Removes every control in the snapshot, since the event gives no old items, then adds
            // every item the collection now holds.
            case NotifyCollectionChangedAction.Reset:
                foreach (TextBoxInfoViewModel textBox in this.attachedTextBoxes)
                {
                    this.Children.Remove(textBox.RichTextBox);

                    textBox.PropertyChanged -= this.OnTextBoxesItemChanged;
                }
                foreach (TextBoxInfoViewModel textBox in this.textBoxes!)
                {
                    this.Children.Add(textBox.RichTextBox);

                    textBox.PropertyChanged += this.OnTextBoxesItemChanged;
                }
                break;
            case NotifyCollectionChangedAction.Replace:
            // Move is handled like Replace: the old items are removed and the new ones are
            // inserted at NewStartingIndex. For a Move both lists hold the same item, so it lands
            // at its new position with its handler unsubscribed and then resubscribed.
            case NotifyCollectionChangedAction.Move:
                foreach (TextBoxInfoViewModel textBox in args.OldItems!)
                {
                    this.Children.Remove(textBox.RichTextBox);

                    textBox.PropertyChanged -= this.OnTextBoxesItemChanged;
                }
                index = args.NewStartingIndex;
                foreach (TextBoxInfoViewModel textBox in args.NewItems!)
                {
                    this.Children.Insert(index++, textBox.RichTextBox);

                    textBox.PropertyChanged += this.OnTextBoxesItemChanged;
                }
                break;
        }

        // Refreshed after every action so the next Reset removes exactly what is attached now.
        this.attachedTextBoxes = new List<TextBoxInfoViewModel>(this.textBoxes!);

        this.InvalidateVisual();
    }

    /// <summary>
    /// When an item swaps its RichTextBox, the old control is removed and the new one is added.
    /// </summary>
    private void OnTextBoxesItemChanged(object? sender, PropertyChangedEventArgs args)
    {
        // Only DetailedPropertyChangedEventArgs carry the old and new control; a plain RichTextBox
        // change event leaves Children as they are, and any other property only triggers a redraw.
        if (args.PropertyName == nameof(TextBoxInfoViewModel.RichTextBox) && args is DetailedPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
                this.Children.Remove(e.OldValue as UIElement);
            if (e.NewValue != null)
                this.Children.Add(e.NewValue as UIElement);
        }

        this.InvalidateVisual();
    }

    private void OnActivate() => this.TextBoxes = this.WatermarkBehavior!.TextBoxes;

    private void OnDeactivated() => this.TextBoxes = null;

    protected override bool OnReceivePropertyChanged(object? sender, string propertyName)
    {
        // Returns true on every path; only a TextBoxes change on the behavior re-reads the
        // collection, and a name the base class handled or any other name does nothing more.
        if (base.OnReceivePropertyChanged(sender, propertyName) || !(propertyName == nameof(WatermarkBehavior.TextBoxes)))
            return true;

        this.TextBoxes = this.WatermarkBehavior!.TextBoxes;

        return true;
    }

    protected override Size MeasureOverride(Size constraint)
    {
        // Each child is measured with unbounded space so it takes its own desired size, while the
        // adorner itself reports a zero size.
        Size infinite = new Size(double.PositiveInfinity, double.PositiveInfinity);

        this._children?.ForEach(o => (o as UIElement)!.Measure(infinite));
        return default;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        // Every child is arranged over the whole final rectangle from the origin, so all text
        // boxes share the adorned area.
        this._children?.ForEach(o =>
            (o as UIElement)!.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height)));
        return base.ArrangeOverride(finalSize);
    }
}
