/*
 * Runs one WQL query against the root\cimv2 namespace through a CIM session and wraps each
 * returned instance as a search object. The session opens at construction and is released by
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Management.Infrastructure;
using GDPR.Core.Services.Localization;

namespace GDPR.Core.Services.Wql
{
    internal class WqlObjectSearcher : IWqlObjectSearcher, IDisposable
    {
        private readonly CimSession _searcher;
        private readonly IEnvironmentVariables _environmentVariables;
        private const string Namespace = @"root\cimv2";
        private readonly string _query;

        public WqlObjectSearcher(string query, IEnvironmentVariables environmentVariables)
        {
            _query = query;
            _environmentVariables = environmentVariables;
            // A null computer name opens a session to the local machine.
            this._searcher = CimSession.Create(null);
        }

        public void Dispose() => _searcher?.Dispose();

        public IEnumerable<IWqlSearchObject> Get() => _searcher.QueryInstances(Namespace, "WQL", _query)
                .Select(managementObject => new WqlSearchObject(managementObject, _environmentVariables));
    }
}
