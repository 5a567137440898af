/*
 * Swaps what a StructureMap container resolves for a type with caller-supplied objects. Both
 * methods first eject existing instances of the type, then clear its configuration before
 * registering the new objects as transient, so earlier registrations do not remain alongside them.
 */
namespace InTouch.StructureMap.Extensions;

using System.Collections.Generic;
using global::StructureMap;

public static class ContainerExtensions
{
    public static void Replace<RegisteredType>(this IContainer container, RegisteredType newInstance)
        where RegisteredType : class
    {
        container.EjectAllInstancesOf<RegisteredType>();
        container.Configure(configurator => configurator.For<RegisteredType>().ClearAll().Use(newInstance).Transient());
    }

    public static void ReplaceAll<RegisteredType>(
        this IContainer container,
        IReadOnlyCollection<RegisteredType> newInstances)
        where RegisteredType : class
    {
        // An empty collection leaves the type with no registrations once ClearAll has run.
        container.EjectAllInstancesOf<RegisteredType>();
        container.Configure(configurator =>
        {
            configurator.For<RegisteredType>().ClearAll();
            foreach (var newInstance in newInstances)
            {
                configurator.For<RegisteredType>().Use(newInstance).Transient();
            }
        });
    }
}
