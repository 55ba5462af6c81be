/*
 * Holds a handle from Config_Create for the object's whole life, reads named properties through
 * it, and hands it to Config_Delete only when the finalizer runs.
 */
using System;

namespace MelroBex
{
	public class Config
	{
		private readonly IntPtr m_hdl;

		public Config()
		{
			m_hdl = SolveriaCommon.Config_Create();
		}

		~Config()
		{
			SolveriaCommon.Config_Delete(m_hdl);
		}

		public string GetProperty(string aProperty)
		{
			return SolveriaCommon.Config_GetProperty(m_hdl, aProperty);
		}
	}
}
