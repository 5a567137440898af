/*
 * Uninstall request carrying the app name; the reply pairs a result with a list of dependent app
 * names.
 */
using System.Collections.Generic;
using InTouch.MediatR.Definitions;

namespace InTouch.Workflows.MediatR.Queries;

public class ValidateUninstallQuery(string appName) : IQuery<(ValidateUninstallResult, IList<string>)>
{
    public string Name { get; } = appName;
}
