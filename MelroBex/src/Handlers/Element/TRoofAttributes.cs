/*
 * Roof attributes, a placement wrapper and the plane or poly roof kind.
 */
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public struct TRoofAttributes
    {
        public TStringId PenId;
        public TStringId LineId;
        public TStringId ContourPenId;
        public TStringId ContourLineId;
        public TStructureInfo Structure;
        public TRoofType RoofType;
    }

    public struct TRoofPlacement
    {
        /// <summary>
        /// Readonly, so once the struct is built this placement cannot be reassigned.
        /// </summary>
        public readonly TElementPlacement ElementPlacement;
    }

    public enum TRoofType
    {
        Plane,
        Poly
    }
}
