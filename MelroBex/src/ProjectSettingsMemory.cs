/*
 * Keeps system properties in an in-memory JObject and completes each call at once with code 0.
 */
using Newtonsoft.Json.Linq;

namespace MelroBex
{
	public class ProjectSettingsMemory : ProjectSettings
	{
		private JObject properties = new JObject();

		public override void ReadSystemProperties(JsonCompletedCallback callback)
		{
			callback.Completed(properties, 0);
		}

		public override void WriteSystemProperties(JObject properties, IntCompletedCallback callback)
		{
			// Stores the caller's object itself, so later edits to it show up in the next read.
			this.properties = properties;
			callback.Completed(0);
		}
	}
}
