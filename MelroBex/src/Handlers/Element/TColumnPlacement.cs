/*
 * Column structs: placement wraps TElementPlacement, and the two segment structs are what
 * ColumnInfo_AddAttributeSegment and ColumnInfo_AddQuantitySegment take by value.
 */
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public struct TColumnPlacement
    {
        public TElementPlacement ElementPlacement;
    }

    public struct TColumnSegmentAttributes
    {
    }

    public struct TColumnSegmentQuantity
    {
    }
}
