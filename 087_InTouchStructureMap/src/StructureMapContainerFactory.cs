/*
 * Lets a Microsoft.Extensions host use a StructureMap container, created on first access, as its
 * service provider.
 */
namespace InTouch.StructureMap;

using System;
using Microsoft.Extensions.DependencyInjection;
using global::StructureMap;

public class StructureMapContainerFactory : IServiceProviderFactory<IContainer>, IDisposable
{
    private Container _container;

    public IContainer Container => _container ??= new Container();
    
    public IContainer CreateBuilder(IServiceCollection services)
    {
        // Service descriptors go into the shared container, which is returned as the builder.
        Container.Populate(services);
        return Container;
    }

    /// <summary>
    /// The provider is resolved from the container rather than built here.
    /// </summary>
    public IServiceProvider CreateServiceProvider(IContainer container) =>
        container.GetInstance<IServiceProvider>();

    public void Dispose() => Container.Dispose();
}
