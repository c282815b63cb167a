namespace Calretec.Imaging
{
    /// <summary>
    /// RGBToYCbCr/YCbCrToRGB const matrix, SRGB and Prophoto RGB convert
    /// </summary>
    public static class dng_matrices
    {
        /// <summary>
        /// const matrix of RGBToYCbCr
        /// </summary>
        static dng_matrix_4by3 fRGBToYCbCr_Ipp32f = new dng_matrix_4by3(0.257, -0.148, 0.439, 0.504, -0.291, -0.368, 0.098, 0.439, -0.071, 16.0 / 255.0, 128.0 / 255.0, 128.0 / 255.0);
        /// <summary>
        /// const matrix of RGBToYCbCr
        /// </summary>
        static dng_matrix_4by3 fRGBToYCbCr_Ipp8u = new dng_matrix_4by3(0.257, -0.148, 0.439, 0.504, -0.291, -0.368, 0.098, 0.439, -0.071, 16, 128, 128);
        /// <summary>
        /// const matrix of RGBToYCbCr
        /// </summary>
        static dng_matrix_3by3 fRGBToYCbCr = new dng_matrix_3by3(0.299, -0.168736, 0.5, 0.587, -0.331264, -0.418688, 0.114, 0.5, -0.081312);
        /// <summary>
        /// const matrix of YCbCrToRGB 
        /// </summary>
        static dng_matrix_3by3 fYCbCrToRGB = new dng_matrix_3by3(1.0, 1.0, 1.0, 0.0, -0.34414, 1.772, 1.402, -0.71414, 0.0);
        /// <summary>
        /// const matrix of YCbCrToRGB 
        /// </summary>
        static dng_matrix_4by3 fYCbCrToRGB_Normalized = new dng_matrix_4by3(1.0, 1.0, 1.0, 0.0, -0.34414, 1.772, 1.402, -0.71414, 0.0, -0.701, 0.52914, -0.886);
        /// <summary>
        /// const matrix of RGBToYCbCr_Normalized 
        /// </summary>
        static dng_matrix_4by3 fRGBToYCbCr_Normalized = new dng_matrix_4by3(0.299, -0.168736, 0.5, 0.587, -0.331264, -0.418688, 0.114, 0.5, -0.081312, 0.0, 0.5, 0.5);
        /// <summary>
        /// convert <see cref="dng_space_ProPhoto.Instance"/> to <see cref="dng_space_sRGB.Instance"/>
        /// </summary>
        static dng_matrix fProPhotoRGBToSRGB = dng_space_sRGB.Instance.MatrixFromPCS * dng_space_ProPhoto.Instance.MatrixToPCS;
        /// <summary>
        /// convert <see cref="dng_space_sRGB.Instance"/> to <see cref="dng_space_ProPhoto.Instance"/>
        /// </summary>
        static dng_matrix fSRGBToProPhotoRGB = dng_space_ProPhoto.Instance.MatrixFromPCS * dng_space_sRGB.Instance.MatrixToPCS;



        /// <summary>
        /// RGB to YCbCr with 8-bit video-range offsets scaled to 0..1, so Y gets 16/255 and both
        /// chroma channels 128/255.
        /// </summary>
        public static dng_matrix_4by3 RGBToYCbCr_Ipp32f
        {
            get => fRGBToYCbCr_Ipp32f;
            private set
            {
                fRGBToYCbCr_Ipp32f = value;
            }
        }

        /// <summary>
        /// Same coefficients as the float form, but the offsets stay in 0..255 units for 8-bit
        /// samples.
        /// </summary>
        public static dng_matrix_4by3 RGBToYCbCr_Ipp8u
        {
            get => fRGBToYCbCr_Ipp8u; private set
            {
                fRGBToYCbCr_Ipp8u = value;
            }
        }

        /// <summary>
        /// get <see cref="fRGBToYCbCr"/>
        /// </summary>
        public static dng_matrix_3by3 RGBToYCbCr
        {
            // Full-range luma/chroma coefficients with no offset; chroma comes out centred on
            // zero.
            get => fRGBToYCbCr; private set { fRGBToYCbCr = value; }
        }

        /// <summary>
        /// get <see cref="fYCbCrToRGB"/>
        /// </summary>
        public static dng_matrix_3by3 YCbCrToRGB { get => fYCbCrToRGB; private set { fYCbCrToRGB = value; } }

        /// <summary>
        /// get <see cref="fYCbCrToRGB_Normalized"/>
        /// </summary>
        public static dng_matrix_4by3 YCbCrToRGB_Normalized { get => fYCbCrToRGB_Normalized; private set { fYCbCrToRGB_Normalized = value; } }

        /// <summary>
        /// get <see cref="fRGBToYCbCr_Normalized"/>
        /// </summary>
        public static dng_matrix_4by3 RGBToYCbCr_Normalized { get => fRGBToYCbCr_Normalized; private set { fRGBToYCbCr_Normalized = value; } }

        /// <summary>
        /// get <see cref="fProPhotoRGBToSRGB"/>
        /// </summary>
        public static dng_matrix ProPhotoRGBToSRGB { get => fProPhotoRGBToSRGB; private set { fProPhotoRGBToSRGB = value; } }

        /// <summary>
        /// get <see cref="fSRGBToProPhotoRGB"/>
        /// </summary>
        public static dng_matrix SRGBToProPhotoRGB { get => fSRGBToProPhotoRGB; private set { fSRGBToProPhotoRGB = value; } }
    }
}
