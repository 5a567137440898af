/*
 * Finds the active compensation: the first one in sequence order with IsActive set, or null if
 * none is.
 */
using System.Collections.Generic;
using System.Linq;

namespace GarroDex.Server.ProbeManagement
{
    internal static class EnumerableOfCompensationExtensions
    {
        public static Compensation GetActive(this IEnumerable<Compensation> compensations)
        {
            return compensations.FirstOrDefault(x => x.IsActive);
        }
    }
}
