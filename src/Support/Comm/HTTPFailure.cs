using System;

namespace Syteto.SqlScriptor.Support.Comm
{
	//
	// HTTPFailure: what went wrong with a request, and where
	//
	public class HTTPFailure
	{
		public HTTPFailure(Exception exception, string message)
		{
			Exception = exception;
			Message = message;
		}

		public Exception Exception { get; private set; }
		public string Message { get; private set; }
	}
}
