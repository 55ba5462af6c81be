/*
 * Abstract project settings: system properties are read and written through completion callbacks,
 * and the coordinate offset defaults to zero with a false result.
 */
using Newtonsoft.Json.Linq;

namespace MelroBex
{
	public abstract class ProjectSettings
	{
		public virtual bool GetCoordinateSystemOffset(out TPoint3D offset)
		{
			offset = default(TPoint3D);
			return false;
		}

		public abstract void ReadSystemProperties(JsonCompletedCallback callback);

		public abstract void WriteSystemProperties(JObject properties, IntCompletedCallback callback);
	}
}
