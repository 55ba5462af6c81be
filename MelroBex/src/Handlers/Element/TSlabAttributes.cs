/*
 * Slab attribute record with contour, section and floor fill styling plus its structure, and a
 * placement wrapper.
 */
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public struct TSlabAttributes
    {
        public TStringId ContourPenId;
        public TStringId ContourLineId;
        public TStringId ContourSectionPenId;
        public TStringId FloorFillPenId;
        public TStringId FloorFillBgPenId;
        public TStringId FloorFillId;
        public TStructureInfo Structure;
    }

    public struct TSlabPlacement
    {
        public TElementPlacement ElementPlacement;
    }
}
