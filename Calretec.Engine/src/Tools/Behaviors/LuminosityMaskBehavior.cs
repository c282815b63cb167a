/*
 * Edits the parameters of channel-based masks for the currently selected mask: a window of start,
 * end, outer start and outer end values, a range flag, an easing mode and an input channel. Each
 * behavior setter stores the value, raises a change notification and writes it through to the
 * selected view model. The view model writes to its LuminosityMaskInfo model only when the value
 * differs. A shader effect for the chosen input is placed on ActiveViewModel on attach and rebuilt
 * whenever Input changes, with its window bound to this behavior's properties. While a slider is
 * dragged with Control held, the settings receive the selected mask's index for display.
 */
using Editor.DesignSurface.Tools;
using Calretec.Core.MVVM;
using Calretec.Engine.Models;
using Calretec.Engine.Tools;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Calretec.Controls.Commands;
using Calretec.Imaging;

namespace Calretec.Engine.Tools.Behaviors
{
    public class LuminosityMaskBehavior : AdjustmentsMaskBaseBehavior<LuminosityMaskInfo, LuminosityMaskInfoViewModel, LuminosityMaskSettings>
    {
        #region Attach / Detach

        /// <summary>
        /// Working copies of the selected mask's window. With no selection both start values begin
        /// at 0 and both end values at 1, so the first window covers 0 to 1.
        /// </summary>
        private double _outerStart;
        private double _start;
        private double _end = 1;
        private double _outerEnd = 1;
        private bool _isRange;

        /// <summary>
        /// Easing mode and input channel for the mask; both begin at their enum's default value.
        /// </summary>
        private ParametricMaskEasingFunction _easingFunction;
        private ParametricMaskInput _input;

        public LuminosityMaskBehavior(ToolBehaviorContext toolContext) : base(toolContext) { }
        /// <summary>
        /// Base attach runs first; the effect is then built from the current Input and handed to
        /// the active view model.
        /// </summary>
        protected override void OnAttach()
        {
            base.OnAttach();

            ActiveViewModel.ShaderEffect = MakeShaderEffec();
        }

        /// <summary>
        /// The effect is cleared before the base class detaches.
        /// </summary>
        protected override void OnDetach()
        {
            ActiveViewModel.ShaderEffect = null;
            base.OnDetach();
        }
        #endregion

        public double OuterStart
        {
            get
            {
                return _outerStart;
            }
            set
            {
                // The equality check stops repeat notifications and writes. The same pattern holds
                // for Start, End, OuterEnd and IsRange below.
                if (_outerStart == value) return;
                _outerStart = value;
                RaisePropertyChanged(nameof(OuterStart));
                // With nothing selected the value stays only in the behavior until PasteParameters
                // writes it into a mask.
                if (SelectedItem == null) return;
                SelectedItem.OuterStart = value;
            }
        }
        public double Start
        {
            get
            {
                return _start;
            }
            set
            {
                if (_start == value) return;
                _start = value;
                RaisePropertyChanged(nameof(Start));
                if (SelectedItem == null) return;
                SelectedItem.Start = value;
            }
        }


        public double End
        {
            get
            {
                return _end;
            }
            set
            {
                if (_end == value) return;
                _end = value;
                RaisePropertyChanged(nameof(End));
                if (SelectedItem == null) return;
                SelectedItem.End = value;
            }
        }

        public double OuterEnd
        {
            get
            {
                return _outerEnd;
            }
            set
            {
                if (_outerEnd == value) return;
                _outerEnd = value;
                RaisePropertyChanged(nameof(OuterEnd));
                if (SelectedItem == null) return;
                SelectedItem.OuterEnd = value;
            }
        }

        public bool IsRange
        {
            get
            {
                return _isRange;
            }
            set
            {
                if (_isRange == value) return;
                _isRange = value;
                RaisePropertyChanged(nameof(IsRange));
                if (SelectedItem == null) return;
                SelectedItem.IsRange = value;
            }
        }
        public ParametricMaskEasingFunction EasingFunction
        {
            get
            {
                return _easingFunction;
            }
            set
            {
                if (_easingFunction == value) return;
                _easingFunction = value;
                RaisePropertyChanged(nameof(EasingFunction));
                // IEasingFunction is computed from EasingFunction, so its notification is raised
                // here too and bindings to it refresh.
                RaisePropertyChanged(nameof(IEasingFunction));
                if (SelectedItem == null) return;
                SelectedItem.EasingFunction = value;
            }
        }

        /// <summary>
        /// Builds a new WPF ease object in EaseInOut mode on every read; for example Cubic gives a
        /// CubicEase. Any other enum value yields null.
        /// </summary>
        public IEasingFunction IEasingFunction
        {
            get
            {
                switch (EasingFunction)
                {
                    case ParametricMaskEasingFunction.Quadratic: return new QuadraticEase() { EasingMode = EasingMode.EaseInOut };
                    case ParametricMaskEasingFunction.Cubic: return new CubicEase() { EasingMode = EasingMode.EaseInOut };
                    case ParametricMaskEasingFunction.Quartic: return new QuarticEase() { EasingMode = EasingMode.EaseInOut };
                    case ParametricMaskEasingFunction.Quintic: return new QuinticEase() { EasingMode = EasingMode.EaseInOut };
                }
                return null;
            }
        }

        public ParametricMaskInput Input
        {
            get
            {
                return _input;
            }
            set
            {
                if (_input == value) return;
                _input = value;
                RaisePropertyChanged(nameof(Input));
                // A fresh effect replaces the current one because each input channel has its own
                // effect class.
                ActiveViewModel.ShaderEffect = MakeShaderEffec();

                if (SelectedItem == null) return;
                SelectedItem.Input = value;
            }
        }

        /// <summary>
        /// Picks the effect class for Input, then binds the effect's Start and End to this behavior
        /// so later slider changes reach the shader without rebuilding it. Both extended inputs and
        /// any unlisted value use LuminosityMaskEffect.
        /// </summary>
        private ShaderEffect MakeShaderEffec()
        {
            MaskEffect effect;

            switch (Input)
            {
                case ParametricMaskInput.Luminosity: effect = new LuminosityChannelMaskEffect();break;
                case ParametricMaskInput.Red: effect = new RedChannelMaskEffect(); break;
                case ParametricMaskInput.Green: effect = new GreenChannelMaskEffect(); break;
                case ParametricMaskInput.Blue: effect = new BlueChannelMaskEffect(); break;
                case ParametricMaskInput.Cyan: effect = new CyanChannelMaskEffect(); break;
                case ParametricMaskInput.Magenta: effect = new MagentaChannelMaskEffect(); break;
                case ParametricMaskInput.Yellow: effect = new YellowChannelMaskEffect(); break;
                case ParametricMaskInput.Black: effect = new BlackChannelMaskEffect(); break;
                case ParametricMaskInput.Hue: effect = new HueMaskEffect(); break;
                case ParametricMaskInput.ExtLuminosity: effect = new LuminosityMaskEffect(); break;
                case ParametricMaskInput.ExtLightness: effect = new LuminosityMaskEffect(); break;
                default: effect = new LuminosityMaskEffect(); break;
            }
            BindingOperations.SetBinding(effect, MaskEffect.StartProperty, new Binding(nameof(Start)) { Source = this });
            BindingOperations.SetBinding(effect, MaskEffect.EndProperty, new Binding(nameof(End)) { Source = this });
            // Only the hue effect has outer bounds; for every other effect OuterStart and OuterEnd
            // are not bound.
            if (effect is HueMaskEffect) {
                BindingOperations.SetBinding(effect, HueMaskEffect.OuterStartProperty, new Binding(nameof(OuterStart)) { Source = this });
                BindingOperations.SetBinding(effect, HueMaskEffect.OuterEndProperty, new Binding(nameof(OuterEnd)) { Source = this });
            }
            return effect;
        }

        private bool _isDraggingSlider;

        /// <summary>
        /// Changing this re-evaluates whether the selected mask is shown for display.
        /// SetAndRaisePropertyChanged returns false when the value is unchanged, and nothing else
        /// happens then.
        /// </summary>
        public bool IsDraggingSlider
        {
            get
            {
                return _isDraggingSlider;
            }
            set
            {
                if (!SetAndRaisePropertyChanged(ref _isDraggingSlider, value)) return;
                UpdateSelectedItemVisibilityState();
            }
        }


        /// <summary>
        /// Each key press or release re-evaluates the display state. Pressing or releasing Control
        /// mid-drag therefore switches it on or off before the base handles the key.
        /// </summary>
        protected override bool OnKey(System.Windows.Input.Key key, bool isDown)
        {
            UpdateSelectedItemVisibilityState();
            return base.OnKey(key, isDown);
        }

        /// <summary>
        /// Base handling copies the new item's parameters first; the display state is then
        /// recomputed for the new selection.
        /// </summary>
        protected override void OnSelectedItemChanged(LuminosityMaskInfoViewModel oldValue, LuminosityMaskInfoViewModel newValue)
        {
            base.OnSelectedItemChanged(oldValue, newValue);
            UpdateSelectedItemVisibilityState();
        }
        /// <summary>
        /// Sets ShowMaskAtIndex to the selected mask's position only while a slider is dragged with
        /// Control down and a mask is selected; otherwise it is -1. Example: dragging with Control
        /// held while the third mask is selected gives 2.
        /// </summary>
        private void UpdateSelectedItemVisibilityState()
        {

            if (IsDraggingSlider && SelectedItem != null && IsControlDown) {
                
                Settings.ShowMaskAtIndex = Masks.IndexOf(SelectedItem);
            } else {
                Settings.ShowMaskAtIndex = -1;
            }
        }
        /// <summary>
        /// Loads the behavior's working values from a mask. Each assignment runs its setter, which
        /// writes the same value back to the selected item; the view model's equality checks make
        /// that write-back change nothing.
        /// </summary>
        protected override void CopyParameters(LuminosityMaskInfoViewModel src)
        {
            base.CopyParameters(src);

            // A null argument means the current selection; if nothing is selected either, the
            // reads below throw.
            if (src == null) src = SelectedItem;

            OuterStart = src.OuterStart;
            Start = src.Start;
            End = src.End;
            OuterEnd = src.OuterEnd;
            // Assigning Input rebuilds the shader effect when the channel differs from the current
            // one.
            Input = src.Input;
            EasingFunction = src.EasingFunction;
        }
        /// <summary>
        /// Writes the behavior's working values into a mask, the reverse of CopyParameters. A null
        /// argument targets the current selection, which must then exist.
        /// </summary>
        protected override void PasteParameters(LuminosityMaskInfoViewModel dst)
        {
            base.PasteParameters(dst);

            if (dst == null) dst = SelectedItem;

            dst.OuterStart = OuterStart;
            dst.Start = Start;
            dst.End = End;
            dst.OuterEnd = OuterEnd;
            dst.Input = Input;
            dst.EasingFunction = EasingFunction;
        }
    }

    /// <summary>
    /// Exposes a LuminosityMaskInfo model's mask fields as properties; each setter writes to the
    /// model only when the value differs.
    /// </summary>
    public class LuminosityMaskInfoViewModel : AdjustmentsLayerInfoViewModel<LuminosityMaskInfo>
    {
        private LuminosityMaskBehavior _behavior;

        /// <summary>
        /// MaskBaseBehavior creates view models by reflection, passing a behavior and then a model.
        /// This constructor must keep that parameter order to be created that way.
        /// </summary>
        public LuminosityMaskInfoViewModel(LuminosityMaskBehavior behavior, LuminosityMaskInfo model) : base(model)
        {
            _behavior = behavior;
        }

        public bool IsRange
        {
            get
            {
                return Model.IsRange;
            }
            set
            {
                // Skipping equal values means round-trips from the behavior's setters leave the
                // model untouched.
                if (Model.IsRange == value) return;
                Model.IsRange = value;
            }
        }

        public double OuterStart
        {
            get
            {
                return Model.OuterStart;
            }
            set
            {
                if (Model.OuterStart == value) return;
                Model.OuterStart = value;
            }
        }
        public double Start
        {
            get
            {
                return Model.Start;
            }
            set
            {
                if (Model.Start == value) return;
                Model.Start = value;
            }
        }


        public double End
        {
            get
            {
                return Model.End;
            }
            set
            {
                if (Model.End == value) return;
                Model.End = value;
            }
        }

        public double OuterEnd
        {
            get
            {
                return Model.OuterEnd;
            }
            set
            {
                if (Model.OuterEnd == value) return;
                Model.OuterEnd = value;
            }
        }
        public ParametricMaskInput Input
        {
            get
            {
                return Model.Input;
            }
            set
            {
                if (Model.Input == value) return;
                Model.Input = value;
            }
        }

        public ParametricMaskEasingFunction EasingFunction
        {
            get
            {
                return Model.EasingFunction;
            }
            set
            {
                if (Model.EasingFunction == value) return;
                Model.EasingFunction = value;
            }
        }
    }

}
