/*
 * Aliases repeat earlier values, so Radial follows Band (2) and equals 3.
 */
namespace Calretec.Imaging;

public enum GraduatedFilterType
{
    Classic,
    Reversed,
    Dual,
    OneSided = Classic,
    TwoSided = Dual,
    Linear = Classic,
    Band = Dual,
    Radial,
    Color,
    Blur
}
