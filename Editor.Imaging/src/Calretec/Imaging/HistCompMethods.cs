/*
 * Comparison method codes. Hellinger and Bhattacharyya share the value 3, so the two cannot be
 * told apart.
 */
namespace Calretec.Imaging;

public enum HistCompMethods
{
    HISTCMP_CORREL = 0,
    HISTCMP_CHISQR = 1,
    HISTCMP_INTERSECT = 2,
    HISTCMP_BHATTACHARYYA = 3,
    HISTCMP_HELLINGER = 3,
    HISTCMP_CHISQR_ALT = 4,
    HISTCMP_KL_DIV = 5
}
