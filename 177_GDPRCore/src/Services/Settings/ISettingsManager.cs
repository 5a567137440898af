/*
 * Publishes settings as a stream and reports update success as a bool.
 */
using System;
using GDPR.Core.Services.Domain;

namespace GDPR.Core.Services.Settings
{
    internal interface ISettingsManager : IDisposable
    {
        IObservable<GDPRSettings> Settings { get; }
        bool TryUpdate(string app, string user, bool choice);
    }
}
