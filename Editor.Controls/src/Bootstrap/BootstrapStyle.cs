/*
 * Seven style variants, numbered zero (Default) through six (Inverse).
 */
namespace Bootstrap
{
    public enum BootstrapStyle
    {
        Default = 0,
        Primary = 1,
        Success = 2,
        Info = 3,
        Warning = 4,
        Danger = 5,
        Inverse = 6
    }
}
