/*
 * Sends one HTTP response, for the request with the given completable id, through
 * CompleteHTTPRequest. In a using block, Dispose answers 500 with an empty body if nothing was
 * sent.
 */
using System;
using System.Net;
using System.Text;

namespace MelroBex
{
	public class HTTPRequestCallback : IDisposable
	{
		private readonly int iCompletableId;
		public bool IsCompleted { get; private set; }

		public HTTPRequestCallback(int aCompletableId)
		{
			iCompletableId = aCompletableId;
		}

		public void Completed(HttpStatusCode aHTTPCode, string aData, string aContentType)
		{
			byte[] data = Encoding.UTF8.GetBytes(aData);
			// The status text is the enum name, so HttpStatusCode.NotFound goes out as 404 with
			// text "NotFound".
			SolveriaCommon.CompleteHTTPRequest(iCompletableId, (int)aHTTPCode, data, data.Length, aContentType, aHTTPCode.ToString());
			// This is set only after the native call returns, so if that call throws, Dispose
			// still sends the 500.
			IsCompleted = true;
		}

		public void Dispose()
		{
			if (!IsCompleted)
				Completed(HttpStatusCode.InternalServerError, "", "");
		}
	}
}
