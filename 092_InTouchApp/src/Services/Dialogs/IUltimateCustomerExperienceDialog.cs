/*
 * Shows a dialog for the given app names, completes with a bool, and is disposable.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace InTouch.App.Services.Dialogs;

internal interface IUltimateCustomerExperienceDialog : IDisposable
{
    Task<bool> ShowFor(IEnumerable<string> apps);
}
