/*
 * Three-state truth value for handler internals, adding Unknown beside False and True.
 */
namespace MelroBex.Handlers.Element.Definitions
{
    internal enum TBool3Values
    {
        False = 0,
        True = 1,
        Unknown = 2
    }
}
