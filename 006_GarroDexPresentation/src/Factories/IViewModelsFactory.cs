/*
 * Contract for creating probe and Llp setting view models from a type value, and for resolving
 * other instances by type.
 */
using GarroDex.Presentation.Interfaces;


namespace GarroDex.Presentation.Factories
{
    public interface IViewModelsFactory
    {
        IProbeViewModel CreateProbeViewModel(ProbeType newProbeType);
        ILlpSettingViewModel CreateLlpSettingViewModel(ProbLlpType newProbeType);
        TService GetInstance<TService>();
        TService GetInstance<TImplementer, TService>() where TImplementer : TService;
    }
}
