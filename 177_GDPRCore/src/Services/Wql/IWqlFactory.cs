/*
 * Defines the query plumbing for user data: a factory turns a query string into a searcher, and
 * the searcher's Get yields objects carrying UserName and Domain. IWqlUserDataService exposes User
 * and Domain as observables, and MonitorUser takes an optional scheduler.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Microsoft.Management.Infrastructure;

namespace GDPR.Core.Services.Wql
{
    internal interface IWqlFactory
    {
        IWqlObjectSearcher SearcherFor(string query);
    }

    internal interface IWqlObjectSearcher : IDisposable
    {
        IEnumerable<IWqlSearchObject> Get();
    }

    internal interface IWqlSearchObject
    {
        string UserName { get; }
        string Domain { get; }
    }

    internal interface IWqlUserDataService
    {
        IObservable<string> MonitorUser(IScheduler scheduler = null);
        IObservable<string> User { get; }
        IObservable<string> Domain { get; }
    }
}
