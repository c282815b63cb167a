/*
 * Holds one settable static integer Id that is shared across the whole process.
 */
namespace uStorage;

public static class UIThreadWatcher
{
    public static int Id { get; set; }
}
