/*
 * Immutable progress record holding the completed step, the step total, an outcome flag and text;
 * it is marked serializable and implements IQueueMessage.
 */
using InTouch.DTO.IPC;
using System;

namespace InTouch.Uninstall.Lib
{
	[Serializable]
	public class UninstallProgressMessage : IQueueMessage
	{
		public int CompletedStep { get; }

		public int Total { get; }

		public bool Success { get; }

		public string Message { get; }

		public UninstallProgressMessage(int completedStep, int total, bool success, string message)
		{
			CompletedStep = completedStep;
			Total = total;
			Success = success;
			Message = message;
		}
	}
}
