/*
 * Abstract pair of handlers for project data and add-on data. Each gets the reply callback, a
 * type, a module and a byte buffer with its length, and returns a bool.
 */
namespace MelroBex.Handlers
{
    public abstract class CustomDataHandler
    {
        public abstract bool HandleProjectData(HTTPRequestCallback aCallback, string aType, string aModule, byte[] aDataToSet, int aDataLength);
        public abstract bool HandleAddonData(HTTPRequestCallback aCallback, string aType, string aModule, byte[] aDataToSet, int aDataLength);
    }
}
