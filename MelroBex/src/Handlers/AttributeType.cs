/*
 * Numbers attribute kinds from Layer = 1 up to ZoneCategory = 9, so the default value 0 names no
 * kind.
 */
namespace MelroBex.Handlers
{
    public enum AttributeType
    {
        Layer = 1,
        Pen,
        LineType,
        Fill,
        Material,
        BuildingMaterial,
        Composite,
        Profile,
        ZoneCategory
    }
}
