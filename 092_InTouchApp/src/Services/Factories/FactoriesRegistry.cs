/*
 * Registers six factory interfaces with StructureMap, each mapped to one concrete implementation,
 * and the container uses these mappings when this registry is part of its configuration.
 */
using InTouch.App.Services.Factories.Flyouts;
using InTouch.App.Services.Factories.Tile;
using InTouch.App.Services.Factories.Toolbar;
using StructureMap;

namespace InTouch.App.Services.Factories
{
    public class FactoriesRegistry : Registry
    {
        public FactoriesRegistry()
        {
            // A transient lifetime makes the container build a fresh factory on every resolution,
            // so consumers never share a factory instance or its state.
            For<ISettingsViewModelFactory>()
                .Use<SettingsViewModelFactory>()
                .Transient();
            For<ISystemStatusViewModelFactory>()
                .Use<SystemStatusViewModelFactory>()
                .Transient();
            For<IToolbarMessageFactory>()
                .Use<ToolbarMessageFactory>()
                .Transient();
            For<ITilePromptErrorMessageTitleFactory>()
                .Use<TilePromptErrorMessageTitleFactory>()
                .Transient();
            For<ITilePromptErrorMessageFactory>()
                .Use<TilePromptErrorMessageFactory>()
                .Transient();
            For<ITileErrorMessageTitleFactory>()
                .Use<TileErrorMessageTitleFactory>()
                .Transient();
        }
    }
}
