using System;

namespace Calretec.Imaging.Helpers
{
    /// <summary>
    /// Represents an HSB color model.
    /// </summary>
    public struct HSBColor
    {
        private float h;
        private float s;
        private float b;

        /// <summary>
        /// Gets or sets the Hue component of the HSB color model.
        /// </summary>
        public float H
        {
            get { return h; }
            // The value is clamped to 0..1, so hue is a fraction of the full circle rather than
            // degrees.
            set { h = Math.Max(0, Math.Min(1, value)); }
        }

        /// <summary>
        /// Gets or sets the Saturation component of the HSB color model.
        /// </summary>
        public float S
        {
            get { return s; }
            set { s = Math.Max(0, Math.Min(1, value)); }
        }

        /// <summary>
        /// Gets or sets the Brightness component of the HSB color model.
        /// </summary>
        public float B
        {
            get { return b; }
            set { b = Math.Max(0, Math.Min(1, value)); }
        }
    }
}
