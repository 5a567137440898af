/*
 * Adds WaitOne overloads that wait on a handle and a cancellation token together. They return true
 * when the handle signals, return false on timeout, and throw OperationCanceledException when the
 * token fires.
 */
namespace InTouch.InstallUtility.Services;

static class WaitHandleExtension
{
	public static bool WaitOne(this WaitHandle handle, int millisecondsTimeout, CancellationToken cancellationToken)
	{
		const int WAIT_TIMEOUT = 258;
		const int WAIT_OBJECT_0 = 0;

		// WaitAny returns the lowest signalled index, so a set handle wins over cancellation, and
		// index 1 means the token.
		var index = WaitHandle.WaitAny(new[] { handle, cancellationToken.WaitHandle }, millisecondsTimeout);

		switch (index)
		{
			case WAIT_OBJECT_0:
				return true;

			case WAIT_TIMEOUT:
				return false;
		}

		// Index 1 reaches here with the token cancelled, so this throws.
		cancellationToken.ThrowIfCancellationRequested();

		return false;
	}

	public static bool WaitOne(this WaitHandle handle, CancellationToken cancellationToken)
	{
		const int WAIT_TIMEOUT = 258;
		const int WAIT_OBJECT_0 = 0;

		var index = WaitHandle.WaitAny(new[] { handle, cancellationToken.WaitHandle });

		switch (index)
		{
			case WAIT_OBJECT_0:
				return true;

			case WAIT_TIMEOUT:
				return false;
		}

		cancellationToken.ThrowIfCancellationRequested();

		return false;
	}
}
