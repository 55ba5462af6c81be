/*
 * Wraps a single private TBool3Values value in a struct.
 */
namespace MelroBex.Handlers.Element.Definitions
{
    public struct TBool3
    {
        private TBool3Values Data;
    }
}
