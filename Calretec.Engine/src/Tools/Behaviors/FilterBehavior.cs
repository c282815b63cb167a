
/*
 * Holds eleven numeric adjustment values and two mask flags for an adjustments tool, and keeps
 * them in step with one selected layer. Selecting a layer stores it first and then runs its values
 * through the public setters. Those setters therefore push each changed value straight back to
 * that layer and announce the computed IsIdentity. Any later edit follows the same path, so the
 * tool and the layer hold the same values for as long as the layer stays selected. The pointer and
 * drag positions are plain observable values that no logic in this class reads.
 */
using Editor.DesignSurface.Tools;

namespace Calretec.Engine.Tools.Behaviors;

/// <summary>
/// Adjustments tool whose settings mirror the selected adjustments layer and write edits back to
/// it.
/// </summary>
public class FilterBehavior : ToolBehavior
{
    /// <summary>
    /// Only forwards the context to the base class. Every setting starts at zero and both flags
    /// start false, so IsIdentity is true until a value changes or a layer is selected.
    /// </summary>
    public FilterBehavior(ToolBehaviorContext toolContext)
        : base(toolContext)
    {
    }

    /// <summary>
    /// CopyParameters reads this field directly, so the selection must be stored here before any
    /// copying starts.
    /// </summary>
    private IAdjustmentsLayerInfoViewModel? _selectedItem;

    public virtual IAdjustmentsLayerInfoViewModel? SelectedItem
    {
        get => _selectedItem;
        set
        {
            // Setting the same layer again does not copy its values over the current settings.
            if (!SetAndRaisePropertyChanged(ref _selectedItem, value, nameof(SelectedItem)))
                return;

            // Clearing the selection keeps the last values instead of resetting them.
            if (value is null)
                return;

            // This runs only after the new layer has been stored. A setting whose tool value
            // differs from the layer's is updated and written back to that same layer. A setting
            // that already matches stops at its change check and raises nothing.
            CopyParameters();
        }
    }

    /// <summary>
    /// Assumes a non-null selected item. Each setter below also writes the same value back to that
    /// item, which leaves it unchanged.
    /// </summary>
    protected virtual void CopyParameters()
    {
        // Each assignment raises its own change and an IsIdentity change only if the value
        // differs. Copying from a layer whose values all differ from the tool's raises IsIdentity
        // eleven times, once per numeric setting.
        Temperature = _selectedItem!.Temperature;
        Exposure = _selectedItem.Exposure;
        Saturation = _selectedItem.Saturation;
        Contrast = _selectedItem.Contrast;
        Brightness = _selectedItem.Brightness;
        Vibrance = _selectedItem.Vibrance;
        Blur = _selectedItem.Blur;
        Clarity = _selectedItem.Clarity;
        Sharpness = _selectedItem.Sharpness;
        Shadows = _selectedItem.Shadows;
        Highlights = _selectedItem.Highlights;
        // ShowMask is not among the copied values, so it keeps its current state across selection
        // changes.
        InvertMask = _selectedItem.InvertMask;
    }

    /// <summary>
    /// Default zeros match the identity state checked by IsIdentity.
    /// </summary>
    private double _exposure;
    private double _saturation;
    private double _contrast;
    private double _highlights;
    private double _shadows;
    private double _vibrance;
    private double _blur;
    private double _clarity;
    private double _sharpness;
    private double _temperature;
    private double _brightness;

    public double Exposure
    {
        get => _exposure;
        set
        {
            // When the value is unchanged, the early return skips both the layer write and the
            // IsIdentity notification.
            if (!SetAndRaisePropertyChanged(ref _exposure, value, nameof(Exposure)))
                return;

            // Changes with no selected layer are kept only in the tool and applied when nothing
            // else overrides them.
            if (SelectedItem != null)
                SelectedItem.Exposure = value;
            // IsIdentity is computed from these fields and has no setter of its own, so every
            // numeric setter must raise it. A new setting that does not raise it leaves bindings
            // on IsIdentity stale.
            RaisePropertyChanged(nameof(IsIdentity));
        }
    }

    public double Saturation
    {
        get => _saturation;
        set
        {
            if (!SetAndRaisePropertyChanged(ref _saturation, value, nameof(Saturation)))
                return;

            if (SelectedItem != null)
                SelectedItem.Saturation = value;
            RaisePropertyChanged(nameof(IsIdentity));
        }
    }

    public double Contrast
    {
        get => _contrast;
        set
        {
            if (!SetAndRaisePropertyChanged(ref _contrast, value, nameof(Contrast)))
                return;

            if (SelectedItem != null)
                SelectedItem.Contrast = value;
            RaisePropertyChanged(nameof(IsIdentity));
        }
    }

    public double Highlights
    {
        get => _highlights;
        set
        {
            if (!SetAndRaisePropertyChanged(ref _highlights, value, nameof(Highlights)))
                return;

            if (SelectedItem != null)
                SelectedItem.Highlights = value;
            RaisePropertyChanged(nameof(IsIdentity));
        }
    }

    public double Shadows
    {
        get => _shadows;
        set
        {
            if (!SetAndRaisePropertyChanged(ref _shadows, value, nameof(Shadows)))
                return;

            if (SelectedItem != null)
                SelectedItem.Shadows = value;
            RaisePropertyChanged(nameof(IsIdentity));
        }
    }

    public double Vibrance
    {
        get => _vibrance;
        set
        {
            if (!SetAndRaisePropertyChanged(ref _vibrance, value, nameof(Vibrance)))
                return;

            if (SelectedItem != null)
                SelectedItem.Vibrance = value;
            RaisePropertyChanged(nameof(IsIdentity));
        }
    }

    /// <summary>
    /// Blur counts toward IsIdentity like the others. A blur of zero with every other value at zero
    /// still reports identity.
    /// </summary>
    public double Blur
    {
        get => _blur;
        set
        {
            if (!SetAndRaisePropertyChanged(ref _blur, value, nameof(Blur)))
                return;

            if (SelectedItem != null)
                SelectedItem.Blur = value;
            RaisePropertyChanged(nameof(IsIdentity));
        }
    }

    public double Clarity
    {
        get => _clarity;
        set
        {
            if (!SetAndRaisePropertyChanged(ref _clarity, value, nameof(Clarity)))
                return;

            if (SelectedItem != null)
                SelectedItem.Clarity = value;
            RaisePropertyChanged(nameof(IsIdentity));
        }
    }

    public double Sharpness
    {
        get => _sharpness;
        set
        {
            if (!SetAndRaisePropertyChanged(ref _sharpness, value, nameof(Sharpness)))
                return;

            if (SelectedItem != null)
                SelectedItem.Sharpness = value;
            RaisePropertyChanged(nameof(IsIdentity));
        }
    }

    public double Temperature
    {
        get => _temperature;
        set
        {
            if (!SetAndRaisePropertyChanged(ref _temperature, value, nameof(Temperature)))
                return;

            if (SelectedItem != null)
                SelectedItem.Temperature = value;
            RaisePropertyChanged(nameof(IsIdentity));
        }
    }

    public double Brightness
    {
        get => _brightness;
        set
        {
            if (!SetAndRaisePropertyChanged(ref _brightness, value, nameof(Brightness)))
                return;

            if (SelectedItem != null)
                SelectedItem.Brightness = value;
            RaisePropertyChanged(nameof(IsIdentity));
        }
    }

    /// <summary>
    /// True when every adjustment is zero; InvertMask has no effect here. Overrides that add
    /// settings must extend this check.
    /// </summary>
    public virtual bool IsIdentity =>
        Exposure.IsZero() &&
        Saturation.IsZero() &&
        Contrast.IsZero() &&
        Temperature.IsZero() &&
        Brightness.IsZero() &&
        Blur.IsZero() &&
        Clarity.IsZero() &&
        Shadows.IsZero() &&
        Highlights.IsZero() &&
        Sharpness.IsZero() &&
        Vibrance.IsZero();

    /// <summary>
    /// Nothing in this class acts on these values. The setters only store them and raise a change
    /// notification when a value differs.
    /// </summary>
    private Point _pointerPosition;
    private Point? _dragStartPosition;
    private Point? _dragCurrentPosition;
    private bool _invertMask;
    private bool _showMask;

    public Point PointerPosition
    {
        get => _pointerPosition;
        set => SetAndRaisePropertyChanged(ref _pointerPosition, value, nameof(PointerPosition));
    }

    public Point? DragStartPosition
    {
        get => _dragStartPosition;
        set => SetAndRaisePropertyChanged(ref _dragStartPosition, value, nameof(DragStartPosition));
    }

    public Point? DragCurrentPosition
    {
        get => _dragCurrentPosition;
        set => SetAndRaisePropertyChanged(ref _dragCurrentPosition, value, nameof(DragCurrentPosition));
    }

    /// <summary>
    /// Unlike the numeric settings, this does not raise an IsIdentity change.
    /// </summary>
    public bool InvertMask
    {
        get => _invertMask;
        set
        {
            // This is a manual equality check rather than SetAndRaisePropertyChanged. Because of
            // it, the InvertMask change is raised before the selected layer is updated.
            if (_invertMask == value)
                return;

            _invertMask = value;
            RaisePropertyChanged(nameof(InvertMask));

            // With no layer selected, the flag stays only in the tool. Selecting a layer later
            // replaces it with that layer's own value through CopyParameters. The same applies to
            // every numeric setting.
            if (SelectedItem == null)
                return;

            SelectedItem.InvertMask = value;
        }
    }

    /// <summary>
    /// Display-only flag; it is not copied to or from the selected layer.
    /// </summary>
    public bool ShowMask
    {
        get => _showMask;
        // A notification is raised only when the value actually changes. No layer is touched,
        // whatever the selection is.
        set => SetAndRaisePropertyChanged(ref _showMask, value, nameof(ShowMask));
    }
}
