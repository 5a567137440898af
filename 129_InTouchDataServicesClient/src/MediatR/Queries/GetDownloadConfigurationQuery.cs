/*
 * Defines a parameterless download configuration query and its handler. The handler asks the data
 * services client for the configuration and returns null instead of throwing when that call
 * faults, so callers must handle a missing configuration.
 */
using System.Threading;
using System.Threading.Tasks;
using InTouch.DataServicesClient.Client;
using InTouch.DataServicesClient.DTOs.Downloads;
using InTouch.MediatR.Definitions;

namespace InTouch.DataServicesClient.MediatR.Queries;

public class GetDownloadConfigurationQuery : IQuery<DownloadConfiguration>
{
}

public class GetDownloadConfigurationQueryHandler : IQueryHandler<GetDownloadConfigurationQuery, DownloadConfiguration>
{
    private readonly IDataServicesClient _client;

    public GetDownloadConfigurationQueryHandler(IDataServicesClient client)
    {
        _client = client;
    }

    public async Task<DownloadConfiguration> Handle(GetDownloadConfigurationQuery query, CancellationToken cancellationToken) =>
        await _client.GetDownloadConfiguration()
            .ContinueWith(task =>
            {
                // A canceled call is not faulted, so reading Result below rethrows its
                // cancellation.
                if (task.IsFaulted)
                {
                    return null;
                }

                return task.Result;
            }, cancellationToken);
}
