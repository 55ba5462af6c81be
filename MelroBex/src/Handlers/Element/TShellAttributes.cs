/*
 * Shell attributes, a placement wrapper and the three shell construction kinds.
 */
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public struct TShellAttributes
    {
        public TStringId PenId;
        public TStringId LineId;
        public TStringId ContourPenId;
        public TStringId ContourLineId;
        public TStructureInfo Structure;
        public TShellType ShellType;
    }

    public struct TShellPlacement
    {
        /// <summary>
        /// Readonly, so once the struct is built this placement cannot be reassigned.
        /// </summary>
        public readonly TElementPlacement ElementPlacement;
    }

    public enum TShellType
    {
        Extruded,
        Revolved,
        Ruled
    }
}
