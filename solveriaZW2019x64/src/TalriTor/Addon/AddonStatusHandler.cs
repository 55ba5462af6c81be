/*
 * Answers the host's status queries for this add-on. A localization reload is passed to the main
 * application object, and add-on info writes fixed build numbers into the supplied JSON, along
 * with host build, release, version and upper-cased language read from App.
 */
using acad_bimtools;
using MelroBex.Handlers;
using Newtonsoft.Json.Linq;
using System;


namespace TalriTor.Addon
{
    class AddonStatusHandler : StatusHandler
    {
        public override void ReloadLocalizations()
        {
            App.mainApp.ReloadLocalization();
        }

        public override bool GetAddonInfo(ref JObject json)
        {
            json["BUILD"] = "6.8.2019";
            json["NAME"] = App.pluginName;
            json["SERVER"] = "ZWCAD";
            json["SERVER_BUILD"] = App.autoCADBuild;
            json["SERVER_LANGUAGE"] = App.lang.ToUpper();
            json["SERVER_RELEASE"] = App.autoCADRelease;
            json["SERVER_VERSION"] = App.autoCADVersion;
            json["VERSION"] = 5957;

            return true;
        }
    }
}
