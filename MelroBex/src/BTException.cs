/*
 * Wraps a native error as an exception, keeping its numeric code in HResult and its backtrace as
 * text.
 */
using System;

namespace MelroBex
{
	public class BTException : Exception
	{
		public string Backtrace { get; }

		public BTException(string aMessage, int aCode, string aBacktrace) :
			base(aMessage)
		{
			HResult = aCode;
			Backtrace = aBacktrace;
		}
	}
}
