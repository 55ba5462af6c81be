/*
 * Synchronisation modes: none is 0, and the others are 1 to 3.
 */
namespace MelroBex.UserData
{
    public enum TPositionSynchronisation
    {
        EPositionSyncNo = 0,
        EPositionSyncCartesian,
        EPositionSyncPlane,
        EPositionSyncElevation
    }
}
