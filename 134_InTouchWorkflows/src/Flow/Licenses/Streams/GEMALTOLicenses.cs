/*
 * Persisted table keyed by flavor string, holding the license evaluations for each flavor together
 * with a check status.
 */
using System.Collections.Generic;

using Flow.Reactive.Streams.Persisted.Table;
using InTouch.DTO;

namespace InTouch.Workflows.Flow.Licenses.Streams
{
    public class GEMALTOLicenses : TablePersistedData<string, IEnumerable<LicenseEvaluation>>
    {
        public CheckLicenseStatus Status { get; set; }

        public IEnumerable<LicenseEvaluation> Ensure(string flavor)
        {
            // An unseen flavor gets an empty array first, so GetData reads a key that exists and
            // the caller receives an empty sequence.
            if (!ContainsKey(flavor))
            {
                UpdateOrInsert(flavor, new LicenseEvaluation[0]);
            }

            return GetData(flavor);
        }
    }

    public class LicenseEvaluation
    {
        public string SalesforceProductVersion { get; set; }

        public LicenseStatus Type { get; set; }
    }
}
