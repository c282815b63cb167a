/*
 * Declares a static class with no members.
 */
namespace Calretec.Imaging;

internal static class Sequences
{
}
