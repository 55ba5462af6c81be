/*
 * Owns a server pointer and hands it to HTTPServer_Delete on Dispose, then zeroes it so later
 * Dispose calls do nothing; subclasses may override DoDispose.
 */
using System;

namespace MelroBex
{
	public class HTTPServer : IDisposable
	{
		protected IntPtr m_Impl;

		public HTTPServer(IntPtr aImpl)
		{
			m_Impl = aImpl;
		}

		public IntPtr GetImpl()
		{
			return m_Impl;
		}

		protected virtual void DoDispose()
		{
			if (m_Impl != IntPtr.Zero)
			{
				SolveriaCommon.HTTPServer_Delete(m_Impl);
				m_Impl = IntPtr.Zero;
			}
		}

		public void Dispose()
		{
			DoDispose();
		}
	}
}
