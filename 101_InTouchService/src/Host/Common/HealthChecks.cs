/*
 * Reports whether the service's health endpoint answers with a success status. A fault or
 * cancellation yields false instead of throwing.
 */
using System.Net.Http;
using InTouch.Conventions;

namespace InTouch.Service.Host.Common;

internal class InTouchMonitor : IInTouchMonitor
{
	public Task<bool> IsServiceRunningAsync()
	{
		var url = InTouchService.Host + "/api/health";
		var client = new HttpClient();

		return client
			.GetAsync(url)
			.ContinueWith(a => !a.IsFaulted && !a.IsCanceled && a.Result.IsSuccessStatusCode);
	}
}
