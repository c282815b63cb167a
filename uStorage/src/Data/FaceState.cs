/*
 * Two face states, Default = 0 and Hidden = 1, numbered by declaration order.
 */
namespace uStorage.Data;

public enum FaceState
{
    Default,
    Hidden
}
