/*
 * Wraps a request handle without using or releasing it; m_hdl is internal so other code in the
 * assembly can pass it on.
 */
using System;

namespace MelroBex
{
	public class HTTPRequest
	{
		internal readonly IntPtr m_hdl;

		public HTTPRequest(IntPtr aRequest)
		{
			m_hdl = aRequest;
		}
	}
}
