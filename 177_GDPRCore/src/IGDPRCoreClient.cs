/*
 * Defines the client contract for reading and changing per-app, per-user GDPR choices, plus the
 * customer's region and who is logged in. Reads return observables of a choice paired with an
 * isChoiceInfluenced flag. Writes return a bool for success.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using GDPR.Core.Services.Domain;
using GDPR.Core.Services.Localization;
using GDPR.Core.Services.Settings;
using GDPR.Core.Services.Wql;


namespace GDPR.Core
{
    public interface IGDPRCoreClient : IDisposable
    {
        IObservable<(bool choice, bool isChoiceInfluenced)> GDPRFor(string app, string user);

        /// <summary>
        /// The scheduler parameters default to null, so callers may leave them out.
        /// </summary>
        IObservable<(bool choice, bool isChoiceInfluenced)> GDPRForCurrentUser(string app, IScheduler scheduler = default);

        IObservable<(bool choice, bool isChoiceInfluenced)> GDPRMonitoringUser(string app, IScheduler scheduler = default);

        bool TryUpdate(string app, string user, bool choice);

        bool TryUpdateForCurrentUser(string app, bool choice, IScheduler scheduler = default);

        GDPRLocal CustomerLocation { get; }

        bool VELNONOREmployee { get; }

        IObservable<string> LoggedInUser { get; }

        IObservable<string> LoggedInUserDomain { get; }
    }

    public enum GDPRLocal
    {
        Europe,
        RestOfTheWorld
    }
}
