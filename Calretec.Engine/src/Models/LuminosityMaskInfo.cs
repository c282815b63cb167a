/*
 * Describes one parametric mask layer and turns its parameters into a 512-entry lookup table. The
 * table is built on first read of Table and dropped whenever a change goes through the detailed
 * notification overload, so the next read rebuilds it from current values. IsRange picks between a
 * trapezoidal curve over four points and a linear curve from Start to End.
 */
namespace Calretec.Engine.Models
{
    using Calretec.Imaging;
    using Newtonsoft.Json;
    using Calretec.Core.MVVM;

    public class LuminosityMaskInfo : AdjustmentsLayerInfo
    {
        private dng_1d_table? _table;
        private bool _IsRange;
        private ParametricMaskInput _input;
        private ParametricMaskEasingFunction _easingFunction;
        private double _Start;
        private double _OuterStart;
        private double _Amount = 1;
        private double _End = 1;

        public LuminosityMaskInfo()
        { }

        /// <summary>
        /// Writes the fields directly, so no change is raised and the table, not yet built, will
        /// use these values. OuterStart and OuterEnd keep their starting values of 0 and 1.
        /// </summary>
        public LuminosityMaskInfo(ParametricMaskInput input, double start, double end, ParametricMaskEasingFunction easingFunction = ParametricMaskEasingFunction.Linear)
        {
            this._input = input;
            this._easingFunction = easingFunction;
            this._Start = start;
            this._End = end;
        }

        /// <summary>
        /// The cache is cleared before listeners are notified, so a listener that reads Table
        /// during the event gets a table built from the new values.
        /// </summary>
        protected override void RaisePropertyChanged(object oldValue, object newValue, string propertyName)
        {
            _table = null;
            base.RaisePropertyChanged(oldValue, newValue, propertyName);
        }

        public bool IsRange
        {
            get => _IsRange;
            set => SetAndRaisePropertyChanged(ref _IsRange, value);
        }

        public ParametricMaskInput Input
        {
            get => _input;
            set => SetAndRaisePropertyChanged(ref _input, value);
        }

        public ParametricMaskEasingFunction EasingFunction
        {
            get => _easingFunction;
            set => SetAndRaisePropertyChanged(ref _easingFunction, value);
        }

        public double Start
        {
            get => _Start;
            set => SetAndRaisePropertyChanged(ref _Start, value);
        }

        public double End
        {
            get => _End;
            set => SetAndRaisePropertyChanged(ref _End, value);
        }

        public double OuterStart
        {
            get => _OuterStart;
            set => SetAndRaisePropertyChanged(ref _OuterStart, value);
        }

        public double OuterEnd
        {
            get => _Amount;
            set => SetAndRaisePropertyChanged(ref _Amount, value);
        }

        [JsonIgnore]
        public dng_1d_table Table
        {
            get
            {
                if (_table == null)
                {
                    _table = new dng_1d_table(512);
                    InitTable(_table);
                }

                return _table;
            }
        }

        protected virtual void InitTable(dng_1d_table table)
        {
            if (IsRange)
            {
                var curve = new dng_trapezoidal_curve(OuterStart, Start, End, OuterEnd, false);
                table.Initialize(curve, false);
            }
            else
            {
                // Without a range, only Start and End matter, which default to 0 and 1 when the
                // parameterless constructor is used.
                var curve = new dng_linear_curve(Start, End);
                table.Initialize(curve, false);
            }
        }
    }
}
