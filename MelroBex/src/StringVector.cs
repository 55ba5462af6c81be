/*
 * Appends strings to a vector through a handle it neither creates nor releases.
 */
using System;

namespace MelroBex
{
	public class StringVector
	{
		private readonly IntPtr m_hdl;

		public StringVector(IntPtr aVector)
		{
			m_hdl = aVector;
		}

		public void Append(string aValue)
		{
			SolveriaCommon.StringVector_Append(m_hdl, aValue);
		}
	}
}
