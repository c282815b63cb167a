/*
 * Names single color channels: ProPhotoRGB in 16 and 32F forms with and without _Lin, sRGB at 8,
 * 16 and 32F, then XYZ and Lab.
 */
namespace Calretec.Engine.Tools.Behaviors
{
    public enum ColorInfoEnum
    {
        ProPhotoRGB_R16_Lin, ProPhotoRGB_G16_Lin, ProPhotoRGB_B16_Lin,
        ProPhotoRGB_R32F_Lin, ProPhotoRGB_G32F_Lin, ProPhotoRGB_B32F_Lin,

        ProPhotoRGB_R16, ProPhotoRGB_G16, ProPhotoRGB_B16,
        ProPhotoRGB_R32F, ProPhotoRGB_G32F, ProPhotoRGB_B32F,

        sRGB_R8,     sRGB_G8,    sRGB_B8,
        sRGB_R16,    sRGB_G16,   sRGB_B16,
        sRGB_R32F,   sRGB_G32F,  sRGB_B32F,

        X,Y,Z,

        Lab_L, Lab_a, Lab_b
    }
}
