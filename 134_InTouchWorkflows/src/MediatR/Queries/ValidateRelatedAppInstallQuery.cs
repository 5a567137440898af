/*
 * Install-validation query for a related app; it adds, to the base query's arguments, the minimum
 * version the app must reach.
 */
using InTouch.DTO;

namespace InTouch.Workflows.MediatR.Queries;

public class ValidateRelatedAppInstallQuery : ValidateInstallQuery
{
	public string MinVersion { get; }

	public ValidateRelatedAppInstallQuery(string appName, string minVersion, string channel, OperationContext operationContext, string cache, bool checkLatestRelated) 
        : base(appName, channel, operationContext, cache, checkLatestRelated)
	{
        MinVersion = minVersion;
    }
}
