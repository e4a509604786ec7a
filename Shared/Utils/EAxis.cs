/*
 * Names the three axes X, Y and Z, valued 0, 1 and 2 by declaration order.
 */
namespace Shared.Utils
{
    public enum EAxis
    {
        X,
        Y,
        Z
    }
}
