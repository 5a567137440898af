/*
 * Connects ModuleBootstrapper's registration hooks to a StructureMap configuration expression, so
 * the types the client module registers go into the application's container with the matching
 * singleton or transient lifetime.
 */
using InTouch.Client;
using InTouch.Client.Clients;
using StructureMap;
using StructureMap.Pipeline;

namespace InTouch.FullUninstallerApp.Views
{
   public class InTouchClientBootstrapper : ModuleBootstrapper<ConfigurationExpression>
   {
       public InTouchClientBootstrapper(ConfigurationExpression container) : base(container)
       {
       }

       protected override void RegisterSingleton<TFrom, TTo>()
       {
           Container.For<TFrom>().Use<TTo>().Singleton();
       }

       protected override void RegisterSingleton<TFrom, TTo>(TTo instance)
       {
           Container.For<TFrom>().Use(() => instance).Singleton();
       }

       protected override void RegisterTransient<TFrom, TTo>()
       {
           Container.For<TFrom>().Use<TTo>().Transient();
       }

       protected override void RegisterTransient<TFrom, TTo>(TTo instance)
       {
           // The lambda captures a single instance, so every resolve of a transient registration
           // made this way still returns that same object.
           Container.For<TFrom>().Use(() => instance).Transient();
       }
   }
}
