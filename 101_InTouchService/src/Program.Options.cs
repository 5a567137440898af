using InTouch.Configurations;
using StructureMap;

namespace InTouch.Service {

  public static partial class Program {

    /// <summary>
    /// Registers the parsed options under their own mode type too, when they are of that type, so
    /// a mode's host service can ask for its options by type.
    /// </summary>
    private static void AddServiceOptions<TOptions>(
      ConfigurationExpression cfg,
      InTouchOptions options
    ) where TOptions : InTouchOptions {
      if (options is TOptions modeOptions) {
        cfg.For<TOptions>().Use(modeOptions).Singleton();
      }
    }

  }

}
