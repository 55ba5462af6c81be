/*
 * Wraps the IntPtr handle given at construction in a private read-only field.
 */
using System;

namespace MelroBex
{
	public class UndoableOperation
	{
		private readonly IntPtr m_hdl;

		public UndoableOperation(IntPtr aOperation)
		{
			m_hdl = aOperation;
		}
	}
}
