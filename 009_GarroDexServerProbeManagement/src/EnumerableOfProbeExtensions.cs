/*
 * Lookup and type-filter helpers over probe sequences. Each Find method returns the first match in
 * sequence order, or null when nothing matches, so duplicates after the first are never seen. The
 * filter methods are deferred OfType queries that yield only probes of the given runtime type,
 * subclasses included.
 */
using System.Collections.Generic;
using System.Linq;

namespace GarroDex.Server.ProbeManagement
{
    internal static class EnumerableOfProbeExtensions
    {
        public static Probe FindById(this IEnumerable<Probe> probes, long id)
        {
            return probes.FirstOrDefault(x => x.Id.Equals(id));
        }

        public static Probe FindByName(this IEnumerable<Probe> probes, string name)
        {
            // The comparison ignores case, so "Probe1" matches "PROBE1". A probe whose Name is
            // null throws NullReferenceException here.
            return probes.FirstOrDefault(x => x.Name.Equals(name, System.StringComparison.InvariantCultureIgnoreCase));
        }

        public static Probe FindBySerialNumber(this IEnumerable<Probe> probes, string serialNumber)
        {
            // Only probes that implement IHaveSerialNumber are searched, and the match is cast
            // back to Probe.
            return probes.OfType<IHaveSerialNumber>().FirstOrDefault(x => x.SerialNumber.Equals(serialNumber, System.StringComparison.InvariantCultureIgnoreCase)) as Probe;
        }
        /// <summary>
        /// These filters are lazy: they read the source collection each time the result is
        /// enumerated, not when the method is called.
        /// </summary>
        public static IEnumerable<HardProbe> HardProbes(this IEnumerable<Probe> probes)
        {
            return probes.OfType<HardProbe>();
        }

        public static IEnumerable<TouchProbe> TouchProbes(this IEnumerable<Probe> probes)
        {
            return probes.OfType<TouchProbe>();
        }

        public static IEnumerable<SensorProbe> SensorProbes(this IEnumerable<Probe> probes)
        {
            return probes.OfType<SensorProbe>();
        }

        public static IEnumerable<IntelligentProbe> IntelligentProbes(this IEnumerable<Probe> probes)
        {
            return probes.OfType<IntelligentProbe>();
        }

        public static IEnumerable<CustomProbe> CustomProbes(this IEnumerable<Probe> probes)
        {
            return probes.OfType<CustomProbe>();
        }

        public static IEnumerable<SmrProbe> SmrProbes(this IEnumerable<Probe> probes)
        {
            return probes.OfType<SmrProbe>();
        }

        public static IEnumerable<LaserLineProbe> LaserLineProbes(this IEnumerable<Probe> probes)
        {
            return probes.OfType<LaserLineProbe>();
        }
    }
}
