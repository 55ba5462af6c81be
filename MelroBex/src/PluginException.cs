/*
 * Reports a failed plugin call and keeps the plugin name, the JSON it was given and any JSON
 * result alongside the error message.
 */
using System;
using Newtonsoft.Json.Linq;

namespace MelroBex
{
	public class PluginException : Exception
	{
		public string Plugin { get; }
		public JObject InputData { get; }
		public JObject Result { get; }

		public PluginException(string aPlugin, JObject aInputData, string aError, JObject aResult) :
			base(aError)
		{
			Plugin = aPlugin;
			InputData = aInputData;
			Result = aResult;
		}
	}
}
