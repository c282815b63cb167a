/*
 * Holds the sharpening parameters and derives convolution kernels from them. A lazily built
 * Gaussian helper for the current Radius feeds the 1D and 2D mask getters, and a per-scale cache
 * serves callers that work at other resolutions. Changing Radius discards both, so the next read
 * rebuilds the kernels; Amount only enters as a gain when a mask is requested. JsonIgnore
 * properties and the read-only kernel getters are skipped by the base reset and default check.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Calretec.Engine.Models
{
    /// <summary>
    /// Settings for sharpening effect.
    /// </summary>
    public class SharpenSettings : SettingsBase
    {
        #region General

        /// <summary>
        /// Counts as identity when every saved property matches a fresh instance, or when Amount is
        /// zero whatever Radius and Threshold are.
        /// </summary>
        public override bool IsIdentity => base.IsIdentity || Amount.IsZero();

        #endregion

        #region Properties

        private GaussianHelper _Gaussian;
        private double _Amount;
        private bool _IsDraggingAmount;
        private bool _IsDraggingThreshold;
        private bool _IsDraggingFadeAmount;
        private bool _IsDraggingRadius;
        private double _FadeAmount;
        private double _Threshold;

        /// <summary>
        /// The amount of sharpening to apply.
        /// </summary>
        public double Amount
        {
            get => _Amount;
            set => SetAndRaisePropertyChanged(ref _Amount, value);
        }

        private double _Radius = 0.6;
        /// <summary>
        /// The radius of the sharpening effect.
        /// </summary>
        public double Radius
        {
            get => _Radius;
            set
            {
                // Invalidation runs only when the setter reports an actual change; assigning the
                // same radius keeps the built kernels.
                if (!SetAndRaisePropertyChanged(ref _Radius, value))
                    return;

                // The current-radius helper and every scaled entry were built from the old radius,
                // so both are dropped and rebuilt on demand.
                _Gaussian = null;
                _GaussianCache.Clear();
            }
        }

        /// <summary>
        /// Keyed by the exact scale passed to GetUnsharpMask1D, so nearby but unequal doubles each
        /// get their own entry.
        /// </summary>
        private Dictionary<double, GaussianHelper> _GaussianCache = new();

        private double _EdgeBlurRadius = 1;

        /// <summary>
        /// JsonIgnore keeps this out of serialization and also out of the base reset and IsDefault
        /// comparison.
        /// </summary>
        [JsonIgnore]
        public double EdgeBlurRadius
        {
            get => _EdgeBlurRadius;
            set => SetAndRaisePropertyChanged(ref _EdgeBlurRadius, value);
        }

        /// <summary>
        /// The threshold for sharpening.
        /// </summary>
        public double Threshold
        {
            get => _Threshold;
            set => SetAndRaisePropertyChanged(ref _Threshold, value);
        }

        /// <summary>
        /// Drag flags are transient UI state; JsonIgnore excludes them from reset and from the
        /// default check.
        /// </summary>
        [JsonIgnore]
        public bool IsDraggingAmount
        {
            get => _IsDraggingAmount;
            set => SetAndRaisePropertyChanged(ref _IsDraggingAmount, value);
        }

        [JsonIgnore]
        public bool IsDraggingRadius
        {
            get => _IsDraggingRadius;
            set => SetAndRaisePropertyChanged(ref _IsDraggingRadius, value);
        }

        [JsonIgnore]
        public bool IsDraggingThreshold
        {
            get => _IsDraggingThreshold;
            set => SetAndRaisePropertyChanged(ref _IsDraggingThreshold, value);
        }

        [JsonIgnore]
        public bool IsDraggingFadeAmount
        {
            get => _IsDraggingFadeAmount;
            set => SetAndRaisePropertyChanged(ref _IsDraggingFadeAmount, value);
        }

        [JsonIgnore]
        public float[] UnsharpMask1D
        {
            get
            {
                if (_Gaussian is null)
                    _Gaussian = new GaussianHelper(Radius, 1000);
                // Amount is passed as a gain of 1 + Amount on each read; for example, Amount 0.5
                // requests a mask with gain 1.5.
                return _Gaussian.GetUnsharpMask1D(1.0f + (float)Amount);
            }
        }

        /// <summary>
        /// Obtains (and caches) an unsharp mask for an arbitrary scale factor.
        /// </summary>
        public float[] GetUnsharpMask1D(double scale)
        {
            // A scale's helper is built with Radius times that scale, for example Radius 0.6 at
            // scale 2 gives 1.2, and is reused until Radius changes.
            if (!_GaussianCache.TryGetValue(scale, out var g))
            {
                g = new GaussianHelper(Radius * scale, 1000);
                _GaussianCache.Add(scale, g);
            }
            return g.GetUnsharpMask1D(1.0f + (float)Amount);
        }

        [JsonIgnore]
        public float[] GaussianKernel1D
        {
            get
            {
                if (_Gaussian is null)
                    _Gaussian = new GaussianHelper(Radius, 1000);
                return _Gaussian.GaussianKernel1D;
            }
        }

        [JsonIgnore]
        public float[] Laplacian1D
        {
            get
            {
                if (_Gaussian is null)
                    _Gaussian = new GaussianHelper(Radius, 1000);
                return _Gaussian.LaplacianKernel1D;
            }
        }

        [JsonIgnore]
        public float[] UnsharpMask2D
        {
            get
            {
                if (_Gaussian is null)
                    _Gaussian = new GaussianHelper(Radius, 1000);
                return _Gaussian.GetUnsharpMask2D(1.0f + (float)Amount);
            }
        }

        /// <summary>
        /// Not serialized, so ResetCommand leaves FadeAmount untouched and a nonzero fade does not
        /// keep IsDefault from being true.
        /// </summary>
        [JsonIgnore]
        public double FadeAmount { get => _FadeAmount; set => SetAndRaisePropertyChanged(ref _FadeAmount, value); }

        #endregion
    }
}
