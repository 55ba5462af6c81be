/*
 * Exposes a string vector owned elsewhere as a read-only sequence. Each enumeration reads the size
 * once, then fetches items by index as they are requested. The handle is never released here.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MelroBex
{
	public class ConstStringVector : IEnumerable<string>
	{
		private readonly IntPtr m_hdl;

		public ConstStringVector(IntPtr aVector)
		{
			m_hdl = aVector;
		}

		public IEnumerator<string> GetEnumerator()
		{
			int size = SolveriaCommon.StringVector_GetSize(m_hdl);
			for (int i = 0; i < size; i++)
				yield return SolveriaCommon.StringVector_Get(m_hdl, i);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
