using System.Diagnostics.CodeAnalysis;
using GarroDex.Net.Objects;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Interfaces;
using AutoMapper;
using GarroDex.Interfaces;
namespace GarroDex.Presentation.Helpers
{
    [ExcludeFromCodeCoverage]
    public sealed partial class SdkEntityMapper
    {
        #region Fields

        #endregion

        #region Constructors

        #endregion
        #region Methods

        #endregion
    }
}
