/*
 * Position references: interior, center and exterior are set at 0, 50 and 100.
 */
namespace MelroBex.UserData
{
    public enum TPositionReference
    {
        EReference = -9999,
        EInterior = 0,
        ECenter = 50,
        EExterior = 100
    }
}
