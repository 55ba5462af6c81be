/*
 * Skylight attributes, placement and measured quantities. Identifiers mix short TStringId fields
 * and long TLongStringId fields, and size appears both as attributes and as quantities.
 */
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public struct TSkylightAttributes
    {
        public TStringId PenId;
        public TStringId MaterialId;
        public double Width;
        public double Height;
        /// <summary>
        /// The object, object type and name fields use the long identifier type, unlike the other
        /// identifiers here.
        /// </summary>
        public TLongStringId ObjectId;
        public TLongStringId ObjectTypeId;
        public TStringId ParentId;
        public TStringId Label;
        public TLongStringId Name;
        public TObjectParameters ObjectParameters;
        public double AzimuthAngle;
        public double ElevationAngle;
    }

    public struct TSkylightPlacement
    {
        /// <summary>
        /// Not readonly, unlike the roof and shell placements, so this can be reassigned after
        /// construction.
        /// </summary>
        public TElementPlacement ElementPlacement;
    }

    public struct TSkylightQuantities
    {
        public double Width;
        public double Height;
        public double Surface;
        public double Volume;
        public double SillHeight;
        public double HeaderHeight;
        public TCompositeQuantities CompositeQuantities;
    }
}
