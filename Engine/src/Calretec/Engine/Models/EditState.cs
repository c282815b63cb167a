/*
 * Names the edit modes, with implicit values from 0 for Aspects up to 14 for PhotoMontage.
 */
namespace Calretec.Engine.Models;

public enum EditState
{
    Aspects,
    Corrections,
    Crop,
    TiltShift,
    Masks,
    RedEyes,
    Dusts,
    Effects,
    Info,
    Presets,
    Text,
    Textures,
    Frames,
    Desaturate,
    PhotoMontage
}
