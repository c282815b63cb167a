/*
 * Keeps a Color Value in two-way sync with a per-instance list of opaque palette entries held in a
 * ListCollectionView. Moving the view's current item sets Value. Setting Value raises ValueChanged
 * and then moves the current item to the first entry with an equal color, or to none when no entry
 * matches. The round trip stops because a dependency property only calls its changed callback when
 * the value really changes, so setting the same color again ends the loop. Each time the template
 * is applied, the control re-hooks the part named PART_ListBox and re-syncs the current item to
 * Value.
 */
using System;
using System.Collections.Generic;
using System.Collections. ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Controls;

namespace Calretec.Controls;

public class ColorPalette : Control
{
    /// <summary>
    /// Defaults to default(Color), whose alpha is 0, while every palette entry has alpha 255. The
    /// first sync therefore finds no match and leaves the view with no current item.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(Color), typeof(ColorPalette), new PropertyMetadata(default(Color), ValueChangedCallback));
    
    static ColorPalette ()
    {
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata (typeof (ColorPalette), new FrameworkPropertyMetadata (typeof (ColorPalette)));
    }

    public ColorPalette ()
    {
        // The view is an instance field created before any template exists. Hooking it here means
        // that changing the current item from code updates Value even when no template has been
        // applied.
        _view.CurrentChanged += OnCurrentChanged;
    }

    private void OnCurrentChanged (object sender, EventArgs e)
    {
        // A null current item means Value holds a color outside the palette, because
        // OnValueChanged cleared it with MoveCurrentTo(null). Returning keeps that color instead
        // of overwriting it.
        if (_view.CurrentItem == null) return;
        // Assigning Value re-enters the change callback, which searches the list and finds this
        // same entry again. Any further set of the equal color raises no callback, so the cycle
        // ends after one pass.
        this.Value = (_view.CurrentItem as BoxedColor).Color;
    }

    /// <summary>
    /// Entries are matched by their Color, not by reference. List order decides which entry becomes
    /// current if a color appears more than once.
    /// </summary>
    private ListCollectionView _view = new (new List<BoxedColor> ()
    {
        new BoxedColor (Color.FromArgb (255, 255, 255, 255)),
        new BoxedColor (Color.FromArgb (255, 0,   0,   0)),
        new BoxedColor (Color.FromArgb (255, 255, 255, 0)),
        new BoxedColor (Color.FromArgb (255, 255, 192, 0)),
        new BoxedColor (Color.FromArgb (255, 255, 97,  179)),
        new BoxedColor (Color.FromArgb (255, 255, 0,   0)),
        new BoxedColor (Color.FromArgb (255, 132, 255, 0)),
        new BoxedColor (Color.FromArgb (255, 97,  195, 84)),
        new BoxedColor (Color.FromArgb (255, 65,  192, 182)),
        new BoxedColor (Color.FromArgb (255, 0,   0,   255)),
        new BoxedColor (Color.FromArgb (255, 79,  129, 189)),
        new BoxedColor (Color.FromArgb (255, 150, 0,   255)),
        new BoxedColor (Color.FromArgb (255, 218, 97,  0)),
        new BoxedColor (Color.FromArgb (255, 227, 227, 227)),
        new BoxedColor (Color.FromArgb (255, 119, 119, 119)),
        new BoxedColor (Color.FromArgb (255, 255, 255, 204)),
        new BoxedColor (Color.FromArgb (255, 255, 242, 204)),
        new BoxedColor (Color.FromArgb (255, 255, 223, 240)),
        new BoxedColor (Color.FromArgb (255, 255, 204, 204)),
        new BoxedColor (Color.FromArgb (255, 186, 255, 113)),
        new BoxedColor (Color.FromArgb (255, 176, 216, 170)),
        new BoxedColor (Color.FromArgb (255, 167, 234, 229)),
        new BoxedColor (Color.FromArgb (255, 191, 191, 255)),
        new BoxedColor (Color.FromArgb (255, 183, 207, 235)),
        new BoxedColor (Color.FromArgb (255, 224, 178, 255)),
        new BoxedColor (Color.FromArgb (255, 174, 78,  0)),
        new BoxedColor (Color.FromArgb (255, 199, 199, 199)),
        new BoxedColor (Color.FromArgb (255, 94,  94,  94)),
        new BoxedColor (Color.FromArgb (255, 255, 255, 153)),
        new BoxedColor (Color.FromArgb (255, 255, 230, 153)),
        new BoxedColor (Color.FromArgb (255, 255, 192, 225)),
        new BoxedColor (Color.FromArgb (255, 255, 153, 153)),
        new BoxedColor (Color.FromArgb (255, 96,  187, 0)),
        new BoxedColor (Color.FromArgb (255, 61,  123, 53)),
        new BoxedColor (Color.FromArgb (255, 114, 210, 202)),
        new BoxedColor (Color.FromArgb (255, 99,  99,  255)),
        new BoxedColor (Color.FromArgb (255, 109, 159, 218)),
        new BoxedColor (Color.FromArgb (255, 190, 96,  255)),
        new BoxedColor (Color.FromArgb (255, 127, 57,  0)),
        new BoxedColor (Color.FromArgb (255, 171, 171, 171)),
        new BoxedColor (Color.FromArgb (255, 71,  71,  71)),
        new BoxedColor (Color.FromArgb (255, 255, 255, 102)),
        new BoxedColor (Color.FromArgb (255, 255, 217, 102)),
        new BoxedColor (Color.FromArgb (255, 255, 160, 209)),
        new BoxedColor (Color.FromArgb (255, 255, 102, 102)),
        new BoxedColor (Color.FromArgb (255, 63,  122, 0)),
        new BoxedColor (Color.FromArgb (255, 32,  94,  23)),
        new BoxedColor (Color.FromArgb (255, 42,  146, 138)),
        new BoxedColor (Color.FromArgb (255, 0,   0,   153)),
        new BoxedColor (Color.FromArgb (255, 37,  83,  138)),
        new BoxedColor (Color.FromArgb (255, 105, 0,   178)),
        new BoxedColor (Color.FromArgb (255, 86,  38,  0)),
        new BoxedColor (Color.FromArgb (255, 145, 145, 145)),
        new BoxedColor (Color.FromArgb (255, 48,  48,  48)),
        new BoxedColor (Color.FromArgb (255, 255, 255, 51)),
        new BoxedColor (Color.FromArgb (255, 255, 205, 51)),
        new BoxedColor (Color.FromArgb (255, 255, 129, 194)),
        new BoxedColor (Color.FromArgb (255, 255, 51,  51)),
        new BoxedColor (Color.FromArgb (255, 37,  72,  0)),
        new BoxedColor (Color.FromArgb (255, 13,  59,  7)),
        new BoxedColor (Color.FromArgb (255, 16,  88,  82)),
        new BoxedColor (Color.FromArgb (255, 0,   0,   82)),
        new BoxedColor (Color.FromArgb (255, 12,  40,  73)),
        new BoxedColor (Color.FromArgb (255, 55,  0,   93)),
        new BoxedColor (Color.FromArgb (255, 47,  21,  0)),
    });

    /// <summary>
    /// Exposes the same view the constructor hooked. Moving its current item, from code or from a
    /// bound list, changes Value.
    /// </summary>
    public ListCollectionView Colors => _view;

    private HoverListBox? _listbox;

    public override void OnApplyTemplate ()
    {
        base.OnApplyTemplate ();
        // Detaches from the previous part first, so a re-applied template does not leave the old
        // list box holding a handler on this control.
        if (_listbox is not null)
        {
            _listbox.HoverItemChanged -= OnHoverItemChanged;
        }
        // The part is optional: if it is missing or of another type, _listbox stays null and the
        // control still works through Colors.
        _listbox = GetTemplateChild ("PART_ListBox") as HoverListBox;
        if (_listbox is not null)
        {
            _listbox.HoverItemChanged += OnHoverItemChanged;
        }
        // Re-runs the search for the current Value so the current item matches it once the
        // template is in place, for example when Value was set before templating.
        OnValueChanged (this.Value);
    }
    private void OnHoverItemChanged (object sender, RoutedPropertyChangedEventArgs<object?> e) { }

    /// <summary>
    /// Raised from the dependency property callback, so it fires for changes made by code, by a
    /// binding or through the view's current item.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<Color>? ValueChanged;

    public Color Value
    {
        get => (Color) GetValue (ValueProperty);
        set => SetValue (ValueProperty, value);
    }

    /// <summary>
    /// Routes the static callback to the instance; the as-cast skips any object that is not a
    /// ColorPalette.
    /// </summary>
    private static void ValueChangedCallback (DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as ColorPalette)?.OnValueChanged ((Color) e.OldValue, (Color) e.NewValue);
    }

    /// <summary>
    /// The event is raised before the current item moves. Handlers see the new Value while
    /// Colors.CurrentItem may still point at the previous entry.
    /// </summary>
    protected virtual void OnValueChanged (Color oldValue, Color newValue)
    {
        ValueChanged?.Invoke (this, new RoutedPropertyChangedEventArgs<Color> (oldValue, newValue));
        OnValueChanged (newValue);
    }

    /// <summary>
    /// Linear scan in list order using Color equality, so alpha counts: a color with matching RGB
    /// but a different alpha matches nothing.
    /// </summary>
    private bool OnValueChanged (Color newValue)
    {
        foreach (BoxedColor color in _view)
        {
            if (color.Color == newValue)
            {
                Colors.MoveCurrentTo (color);
                return true;
            }
        }
        // When nothing matches, the current item is cleared instead of leaving the previous entry
        // current. OnCurrentChanged ignores this null.
        Colors.MoveCurrentTo (null);
        return false;
    }
}
