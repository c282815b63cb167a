/*
 * Smart album rule operators with explicit values that are not in listing order; a new one needs
 * an unused number, such as 14.
 */
namespace uStorage.Data;

public enum SAOperation
{
    // General
    Is = 0,
    IsNot = 1,
    Contains = 6,
    DoesNotContain = 7,
    StartsWith = 8,
    EndsWith = 9,
    GreaterThan = 10,
    LessThan = 11,
    IsEmpty = 12,

    // Dates
    IsAfter = 2,
    IsBefore = 3,
    IsInTheLast = 4,
    IsInTheRange = 5,

    // GPS
    IsInRadius = 13
}
