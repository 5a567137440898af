/*
 * Fills the StructureMap container with MediatR request and notification handlers and a mediator
 * that resolves them from the same container. Scanning closes handler interfaces over their
 * request types. ContainerServiceProvider turns MediatR's service lookups into container calls,
 * building typed arrays for IEnumerable requests.
 */
using InTouch.MediatR.Definitions;
using MediatR;
using StructureMap;

namespace InTouch.MediatR;

/// <summary>
/// Registers the mediator and every request and event handler found in the InTouch assemblies
/// beside the program.
/// </summary>
public class MediatRRegistry : Registry
{
    public MediatRRegistry()
    {
        Scan(scanner =>
        {
            // The name test is ordinal, so case must match, and "== true" skips assemblies with no
            // name.
            scanner.AssembliesAndExecutablesFromApplicationBaseDirectory(assembly =>
                assembly.GetName().Name?.StartsWith("InTouch", StringComparison.Ordinal) == true);
            scanner.ConnectImplementationsToTypesClosing(typeof(IRequestHandler<>));
            scanner.ConnectImplementationsToTypesClosing(typeof(IRequestHandler<,>));
            scanner.ConnectImplementationsToTypesClosing(typeof(INotificationHandler<>));
        });

        For<IMediator>().Use(context => new Mediator(new ContainerServiceProvider(context.GetInstance<IContainer>())));
        For<IEventsMediator>().Use<EventsMediator>();
    }

    /// <summary>
    /// Lets MediatR resolve handlers (and lists of them) from the StructureMap container.
    /// </summary>
    private sealed class ContainerServiceProvider(IContainer container) : IServiceProvider
    {
        public object GetService(Type serviceType)
        {
            // For a request such as IEnumerable<INotificationHandler<E>>, all instances are copied
            // into an array of that exact item type, and an empty array is returned when none are
            // registered.
            if (serviceType.IsGenericType && serviceType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                var itemType = serviceType.GetGenericArguments()[0];
                var items = container.GetAllInstances(itemType).Cast<object>().ToArray();
                var array = Array.CreateInstance(itemType, items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }

            // An unregistered interface or abstract type gives null; an unregistered concrete type
            // is built by the container.
            return container.TryGetInstance(serviceType) ?? (serviceType.IsInterface || serviceType.IsAbstract ? null : container.GetInstance(serviceType));
        }
    }
}
