/*
 * Lists the stages of data cleaning; every member except Extents and WriteLasz has a classifier
 * factory.
 */
namespace GarviTor.Tools.DataCleaning.Common;

public enum ProcessStage
{
    Extents,
    ThinByGrid,
    RangeFilter,
    SORFilter,
    NoiseFilter,
    IntensityFilter,
    ElevationFilter,
    NormalSpaceFilter,
    UniformSpaceFilter,
    RadiusOutlierFilter,
    TransientFilter,
    TimeFilter,
    EdgeFilter,
    CloudSmoother,
    WriteLasz
}
