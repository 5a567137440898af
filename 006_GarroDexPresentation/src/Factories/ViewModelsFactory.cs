/*
 * Resolves view models from an Autofac lifetime scope. It maps probe types and laser-line-probe
 * setting types to the concrete view model class that is resolved for them. Several probe
 * generations share one view model class, so each new enum member must be placed under one of the
 * cases. CreateProbeViewModel falls back to the generic ProbeViewModel for unlisted types, while
 * CreateLlpSettingViewModel returns null for them.
 */
using Autofac;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.ViewModels.Probe;

namespace GarroDex.Presentation.Factories
{
    public class ViewModelsFactory : IViewModelsFactory
    {
        /// <summary>
        /// All resolution goes through this scope, so the instances returned follow the lifetimes
        /// their registrations give them within it.
        /// </summary>
        private readonly ILifetimeScope _container;

        public ViewModelsFactory(ILifetimeScope container)
        {
            _container = container;
        }

        public TService GetInstance<TService>()
        {
            return _container.Resolve<TService>();
        }

        /// <summary>
        /// Resolves the concrete TImplementer and returns it as TService, which the constraint
        /// allows. The implementer type itself must be registered; Autofac throws when it is not.
        /// </summary>
        public TService GetInstance<TImplementer, TService>() where TImplementer : TService
        {
            return _container.Resolve<TImplementer>();
        }

        public IProbeViewModel CreateProbeViewModel(ProbeType newProbeType)
        {
            switch (newProbeType)
            {
                case ProbeType.LaserLineV1:
                    return GetInstance<LaserLineV1ProbeViewModel>();
                case ProbeType.LaserLineV2:
                    return GetInstance<LaserLineV2ProbeViewModel>();
                case ProbeType.LaserLineV3:
                    return GetInstance<LaserLineV3ProbeViewModel>();
                case ProbeType.LaserLineV4:
                    return GetInstance<LaserLineV4ProbeViewModel>();
                case ProbeType.LaserLineV5:
                    return GetInstance<LaserLineV5ProbeViewModel>();
                case ProbeType.LaserLineV6:
                case ProbeType.LaserLineV6Color:
                case ProbeType.LaserLineV6DS:
                case ProbeType.LaserLineV6SD:
                case ProbeType.LaserLineV7P:
                case ProbeType.LaserLineV7R:
                case ProbeType.LaserLineV7S:
                case ProbeType.LaserLineV7E:
                    // All V6 variants and all V7 variants share the V6 view model.
                    return GetInstance<LaserLineV6ProbeViewModel>();
                case ProbeType.TriggerProbe:
                case ProbeType.SensorProbe:
                    // Trigger and sensor probes both use the touch-probe view model.
                    return GetInstance<TouchProbeViewModel>();
                case ProbeType.IntelligentProbe:
                case ProbeType.SmrIntelligentProbe:
                    return GetInstance<IntelligentProbeViewModel>();
                default:
                    // Any probe type not listed above gets the generic view model rather than an
                    // error or null.
                    return GetInstance<ProbeViewModel>();
            }
        }

        public ILlpSettingViewModel CreateLlpSettingViewModel(ProbLlpType newProbeType)
        {
            switch (newProbeType)
            {
                case ProbLlpType.LlpV1:
                    return GetInstance<LlpV1SettingViewModel>();
                case ProbLlpType.LlpV2:
                    return GetInstance<LlpV2SettingViewModel>();
                case ProbLlpType.LlpV3:
                    return GetInstance<LlpV3SettingViewModel>();
                case ProbLlpType.LlpV4:
                    return GetInstance<LlpV4SettingViewModel>();
                case ProbLlpType.LlpV5:
                    return GetInstance<LlpV5SettingViewModel>();
                case ProbLlpType.LlpV6:
                case ProbLlpType.LlpV6Color:
                case ProbLlpType.LlpV6SD:
                case ProbLlpType.LlpV6DS:
                case ProbLlpType.LlpV7P:
                case ProbLlpType.LlpV7R:
                case ProbLlpType.LlpV7S:
                case ProbLlpType.LlpV7E:
                    return GetInstance<LlpV6SettingViewModel>();
                // Unlike CreateProbeViewModel, an unlisted setting type yields null, so callers
                // must check the result before using it.
                default: return null;
            }
        }
    }
}
