/*
 * Wraps a probe compensation message value from the device so it can be passed to subscribers as
 * an ordinary event argument.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Presentation.Services
{
	public class ErrorMsgEventArgs : EventArgs
	{
		public ProbeCompensationMessage ErrorId { get; private set; }

		public ErrorMsgEventArgs(ProbeCompensationMessage errorId)
		{
			ErrorId = errorId;
		}
	}
}
