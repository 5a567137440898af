/*
 * Turns a cleaning stage chosen from ProcessStage into a classifier over PointCloudData. It does
 * this by handing the stage's string parameters and a logger to the matching tool's static
 * factory. The class holds no state, so each call is independent. The parameter dictionary and
 * logger pass through untouched, which leaves parsing and checking the parameters to each tool.
 * Stages that have no classifier come back as null rather than raising an exception.
 */
using System.Collections.Generic;
using GarviTor.Classifiers;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Tools.CloudSmoother.Common;
using GarviTor.Tools.CloudThinning.Common;
using GarviTor.Tools.EdgeFilter.Common;
using GarviTor.Tools.ElevationFilter.Common;
using GarviTor.Tools.IntensityFilter.Common;
using GarviTor.Tools.NoiseFilter.Common;
using GarviTor.Tools.NormalSpaceFilter.Common;
using GarviTor.Tools.RadiusOutlierFilter.Common;
using GarviTor.Tools.RangeFiltering.Common;
using GarviTor.Tools.SORFilter.Common;
using GarviTor.Tools.TimeFilter.Common;
using GarviTor.Tools.TransientFilter.Common;
using GarviTor.Tools.UniformSpaceFilter.Common;

namespace GarviTor.Tools.DataCleaning.Common;

public static class LicensedCleaningClassifierFactory
{
    #region Methods

    /// <summary>
    /// Callers get one classifier per call, and the keys expected in parameterDefinitions depend on
    /// the stage chosen, since each branch forwards the same dictionary to a different tool's
    /// factory.
    /// </summary>
    public static LicensedClassifier<PointCloudData> CreateClassifier(
        ProcessStage processType,
        Dictionary<string, string> parameterDefinitions,
        Logger m_Logger)
    {
        // Each case returns directly, so no case falls through; a new ProcessStage member added
        // without a case here reaches the null return below.
        switch (processType)
        {
            // Thinning is the one stage whose factory method is named after the operation rather
            // than Create..., but it is called the same way as the others.
            case ProcessStage.ThinByGrid:
                return
                    CloudThinningProcessor.ThinByGrid(parameterDefinitions, m_Logger);
            case ProcessStage.RangeFilter:
                return
                    RangeFilter.CreateRangeFilter(parameterDefinitions, m_Logger);
            case ProcessStage.SORFilter:
                return
                    SORFilterProcessor.CreateSORFilter(parameterDefinitions, m_Logger);
            case ProcessStage.NoiseFilter:
                return
                    NoiseFilterProcessor.CreateNoiseFilter(parameterDefinitions, m_Logger);
            case ProcessStage.IntensityFilter:
                return
                    IntensityFilterProcessor.CreateIntensityFilter(
                        parameterDefinitions,
                        m_Logger);
            case ProcessStage.ElevationFilter:
                return
                    ElevationFilterProcessor.CreateElevationFilter(
                        parameterDefinitions,
                        m_Logger);
            case ProcessStage.NormalSpaceFilter:
                return
                    NormalSpaceFilterProcessor.CreateNormalSpaceFilter(
                        parameterDefinitions,
                        m_Logger);
            case ProcessStage.UniformSpaceFilter:
                return
                    UniformSpaceFilterProcessor.CreateUniformSpaceFilter(
                        parameterDefinitions,
                        m_Logger);
            case ProcessStage.RadiusOutlierFilter:
                return
                    RadiusOutlierFilterProcessor.CreateRadiusOutlierFilter(
                        parameterDefinitions,
                        m_Logger);
            case ProcessStage.TransientFilter:
                return
                    TransientFilterProcessor.CreateTransientFilter(
                        parameterDefinitions,
                        m_Logger);
            case ProcessStage.TimeFilter:
                return
                    TimeFilterProcessor.CreateTimeFilter(
                        parameterDefinitions,
                        m_Logger);
            case ProcessStage.EdgeFilter:
                return
                    EdgeFilterProcessor.CreateEdgeFilter(
                        parameterDefinitions,
                        m_Logger);
            case ProcessStage.CloudSmoother:
                return
                    CloudSmootherProcessor.CreateCloudSmoother(
                        parameterDefinitions,
                        m_Logger);
        }

        // Reached for Extents and WriteLasz, which have no case, and for any value cast from
        // outside the enum; callers must check for null before using the result.
        return null;
    }

    #endregion
}
