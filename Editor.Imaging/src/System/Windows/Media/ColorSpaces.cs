/*
 * Hands out ColorSpace objects by name. ProPhotoRGB, sRGB and sRGB_D50 each return one cached
 * instance, created once in a static field. Every caller shares that instance, so a change to its
 * public fields is seen everywhere. Every other property builds a new ColorSpace on each get, so
 * callers get independent objects and the matrix work is repeated each time. The two eci
 * properties are ProPhotoRGB with a different Description.
 */
namespace System.Windows.Media
{
    public class ColorSpaces
    {
        /// <summary>
        /// Every other member is static, so an instance carries no state.
        /// </summary>
        public ColorSpaces()
        {
        }
        /// <summary>
        /// These static initializers each run the full ColorSpace constructor once, before the
        /// fields are first read.
        /// </summary>
        private static ColorSpace proPhotoRgb = new ColorSpace(ColorSpaceEnum.ProPhotoRGB);
        private static ColorSpace srgb = new ColorSpace(ColorSpaceEnum.sRGB);
        private static ColorSpace srgbD50 = new ColorSpace(ColorSpaceEnum.sRGB_D50);

        /// <summary>
        /// ProPhoto RGB as the ECI ships it (v2 and v4 perceptual ICC profiles).
        /// </summary>
        public static ColorSpace eci_ProPhoto_RGB_v2_Perceptual
        {
            // Returns a fresh object, not the cached proPhotoRgb, so setting Description here does
            // not touch the shared instance.
            get
            {
                return new ColorSpace(ColorSpaceEnum.ProPhotoRGB) { Description = "eciProPhotoRGB_v2_Perceptual" };
            }
        }
        public static ColorSpace eci_ProPhoto_RGB_v4_Perceptual
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.ProPhotoRGB) { Description = "eciProPhotoRGB_v4_Perceptual" };
            }
        }
        public static ColorSpace AdobeRGB
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.AdobeRGB);
            }
        }
        public static ColorSpace AppleRGB
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.AppleRGB);
            }
        }
        public static ColorSpace BestRGB
        {
           get
            {
                return new ColorSpace(ColorSpaceEnum.BestRGB);
            }
        }
        public static ColorSpace BetaRGB
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.BetaRGB);
            }
        }
        public static ColorSpace BruceRGB
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.BruceRGB);
            }
        }
        public static ColorSpace CIERGB
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.CIERGB);
            }
        }
        public static ColorSpace ColorMatchRGB
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.ColorMatchRGB);
            }
        }
        public static ColorSpace DonRGB
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.DonRGB);
            }
        }
        public static ColorSpace ECIRGB
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.ECIRGB);
            }
        }
        public static ColorSpace EktaSpacePS5
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.EktaSpacePS5);
            }
        }
        public static ColorSpace NTSC
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.NTSC);
            }
        }
        public static ColorSpace PalSecam
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.PalSecam);
            }
        }
        /// <summary>
        /// Returns the shared cached instance; Equals between it and either eci property is true,
        /// since only chromaticities are compared.
        /// </summary>
        public static ColorSpace ProPhotoRGB
        {
            get
            {
                return proPhotoRgb;
            }
        }
        public static ColorSpace SMPTEC
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.SMPTEC);
            }
        }
        /// <summary>
        /// Shared instance built by the default branch of the ColorSpace constructor, which is
        /// where ColorSpaceEnum.sRGB lands.
        /// </summary>
        public static ColorSpace sRGB
        {
            get
            {
                return srgb;
            }
        }
        public static ColorSpace sRGB_D50
        {
            get
            {
                return srgbD50;
            }
        }
        public static ColorSpace WideGamutRGB
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.WideGamutRGB);
            }
        }
        /// <summary>
        /// Also built by the default branch, so it has the same numbers as sRGB, but its
        /// Description is "Default" and each call returns a new object.
        /// </summary>
        public static ColorSpace Default
        {
            get
            {
                return new ColorSpace(ColorSpaceEnum.Default);
            }
        }
    }

}
