/*
 * Declares AddonHandlerBase, an abstract class with no members, so subclasses inherit only the
 * type.
 */
namespace MelroBex.Handlers
{
    public abstract class AddonHandlerBase
    {
    }
}
