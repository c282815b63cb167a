/*
 * Stores lens profile choices and manual correction amounts, each raising a change notification.
 * The maker and model lists come from the Lensfun database, are cached and are left out of JSON.
 * Setting a different LensMaker drops the cached model list and announces LensModels, so a bound
 * reader fetches the list again. That read may replace LensModel.
 */
namespace Calretec.Engine.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;
    using Calretec.Core.MVVM;
    using Calretec.Imaging.Lensfun;

    public class LensCorrectionsSettings : SettingsBase
    {
        public LensCorrectionsSettings()
        { }

        [JsonIgnore]
        public List<string> LensMakers
        {
            get
            {
                // Built once on first read and then kept for the life of the instance.
                if (lensMakers == null)
                {
                    lensMakers = LensfunDatabase.Makers.Select(m => m.Name).ToList();
                }

                return lensMakers;
            }
        }

        [JsonIgnore]
        public List<string> LensModels
        {
            get
            {
                if (lensModels == null)
                {
                    // Rebuilt only after LensMaker changes, and an unknown maker gives an empty
                    // list. If the current LensModel is not among the maker's models, reading this
                    // property sets it to the first model, or to null when the list is empty, and
                    // that raises its own change.
                    var maker = LensfunDatabase.Makers.FirstOrDefault(a => a.Name == LensMaker);
                    lensModels = maker == null ? [] : maker.Lenses.Select(l => l.Model).ToList();
                    if (!lensModels.Contains(LensModel))
                    {
                        LensModel = lensModels.FirstOrDefault();
                    }
                }

                return lensModels;
            }
        }

        public bool IsProfileCorrectionsEnabled
        {
            get => _isProfileCorrectionsEnabled;
            set => SetAndRaisePropertyChanged(ref _isProfileCorrectionsEnabled, value);
        }

        /// <summary>
        /// Counts as identity when the settings are default or the profile switch is off, whatever
        /// the other values are.
        /// </summary>
        public override bool IsIdentity =>
            IsDefault || !IsProfileCorrectionsEnabled;

        public string LensMaker
        {
            get => _lensMaker;
            set
            {
                // Returns early when the value is unchanged, so assigning the same maker again
                // keeps the cached models and the chosen LensModel.
                if (!SetAndRaisePropertyChanged(ref _lensMaker, value))
                {
                    return;
                }

                lensModels = null;
                RaisePropertyChanged(nameof(LensModels));
            }
        }

        public string LensModel
        {
            get => _lensModel;
            set => SetAndRaisePropertyChanged(ref _lensModel, value);
        }

        public double Distortion
        {
            get => _distortion;
            set => SetAndRaisePropertyChanged(ref _distortion, value);
        }

        public double Vignetting
        {
            get => _vignetting;
            set => SetAndRaisePropertyChanged(ref _vignetting, value);
        }

        public double Vertical
        {
            get => _vertical;
            set => SetAndRaisePropertyChanged(ref _vertical, value);
        }

        public double Horizontal
        {
            get => _horizontal;
            set => SetAndRaisePropertyChanged(ref _horizontal, value);
        }

        public double Rotate
        {
            get => _rotate;
            set => SetAndRaisePropertyChanged(ref _rotate, value);
        }

        public double Scale
        {
            get => _scale;
            set => SetAndRaisePropertyChanged(ref _scale, value);
        }

        public double Aspect
        {
            get => _aspect;
            set => SetAndRaisePropertyChanged(ref _aspect, value);
        }

        private List<string>? lensMakers;
        private List<string>? lensModels;

        private bool _isProfileCorrectionsEnabled;
        private string? _lensMaker;
        private string? _lensModel;
        private double _distortion;
        private double _vignetting;
        private double _vertical;
        private double _horizontal;
        private double _rotate;
        private double _scale;
        private double _aspect;
    }
}
