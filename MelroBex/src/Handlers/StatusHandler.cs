/*
 * Base for status queries. Unless overridden, each query returns false without touching the
 * JObject and each setter does nothing; GetAddonInfo is the one member every subclass must supply.
 */
using Newtonsoft.Json.Linq;

namespace MelroBex.Handlers
{
    public abstract class StatusHandler
    {
        public virtual bool IsSelectionSupported()
        {
            return false;
        }
        public virtual bool IsPensSupported()
        {
            return false;
        }
        /// <summary>
        /// This default ignores withDetails.
        /// </summary>
        public virtual bool GetSelection(ref JObject json, bool withDetails)
        {
            return false;
        }
        public virtual void SetSelection(JObject json)
        {
        }
        public virtual bool GetPens(ref JObject json)
        {
            return false;
        }
        public abstract bool GetAddonInfo(ref JObject json);
        public virtual bool GetLocalizationInfo(ref JObject json)
        {
            return false;
        }
        public virtual void ReloadLocalizations()
        {
        }
    }
}
