/*
 * Enumerations naming rules for combining boolean values and for comparing values, each member
 * with a fixed numeric value.
 */
namespace Calretec.Controls.Converters
{
    public enum CombineBooleanMode
    {
        And = 0,
        Or = 1,
        Xor = 2,
    }

    public enum CompareMode
    {
        Equal = 0,
        NotEqual = 1,
        Greater = 2,
        GreaterOrEqual = 3,
        Less = 4,
        LessOrEqual = 5,
        AndEqual = 6,
        AndNotZero = 7,
    }
}
