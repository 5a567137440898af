/*
 * Builds a point-cloud filter that thins points with a uniform-sampling wrapper, using a
 * configurable cell edge length that defaults to 0.1. One shared routine parses the pipeline's
 * string pairs. It is used both to construct the processor and to verify parameters without
 * building one. The "voxelSize" key sets the cell size, and every other key goes to the classifier
 * parameters. FindRetainedIndices passes the cloud's coordinates and currently active indices to
 * the wrapper, which writes the retained indices into the inherited fields.
 */
using System.Collections.Generic;
using System.Globalization;
using GarviTor.Classifiers;
using GarviTor.General.Logging;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.PCL;
using GarviTor.Spatial;

namespace GarviTor.Tools.UniformSpaceFilter.Common
{
    public class UniformSpaceFilterProcessor : LicensedClassifier<PointCloudData>
    {
        private readonly double m_VoxelSize = 0.1;

        /// <summary>
        /// Instances come only through CreateUniformSpaceFilter, and a null voxelSize keeps the 0.1
        /// default.
        /// </summary>
        private UniformSpaceFilterProcessor( double? voxelSize, ClassifierParameters classifierParameters, Logger logger ) :
            base( new UniformSpaceFilterToolInfo(), classifierParameters, logger )
        {
            if ( voxelSize != null )
            {
                m_VoxelSize = voxelSize.Value;
            }
        }

        public static readonly LasPointDataTypes[] RequiredDataTypes = new LasPointDataTypes[ 1 ];

        /// <summary>
        /// Returns null instead of throwing when any pair is rejected, so callers must check the
        /// result.
        /// </summary>
        public static UniformSpaceFilterProcessor CreateUniformSpaceFilter( Dictionary<string, string> parameterDefinitions, Logger logger )
        {
            if ( !GetParametersFromPipelineStrings( parameterDefinitions, out double? voxelSize, out var classifierParameters ) )
                return null;

            return new UniformSpaceFilterProcessor( voxelSize, classifierParameters, logger );
        }

        /// <summary>
        /// Runs the same parsing as construction and discards the results, so both accept exactly
        /// the same inputs.
        /// </summary>
        public static bool UniformSpaceFilterParameterVerification( Dictionary<string, string> parameterPairs ) =>
            GetParametersFromPipelineStrings(parameterPairs, out _, out _);

        /// <summary>
        /// For example, {"voxelSize":"0.25"} gives 0.25, and "0" or "-1" returns false. A null
        /// dictionary returns false, while an empty one returns true with voxelSize null. Any empty
        /// key or value rejects the whole set.
        /// </summary>
        private static bool GetParametersFromPipelineStrings( Dictionary<string, string> parameterPairs, out double? voxelSize, out ClassifierParameters classifierParameters )
        {
            string parameterError = null;
            voxelSize = null;
            classifierParameters = new ClassifierParameters();

            if ( parameterPairs == null )
                return false;

            foreach ( var pair in parameterPairs )
            {
                if ( string.IsNullOrEmpty( pair.Key ) || string.IsNullOrEmpty( pair.Value ) )
                    return false;

                if( pair.Key == "voxelSize" )
                {
                    // TryParse uses the invariant culture, so "0.5" parses regardless of the
                    // machine's decimal separator.
                    if ( !double.TryParse( pair.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var voxelSizeVal ) )
                        return false;

                    if( voxelSizeVal <= 0.0 )
                        return false;

                    voxelSize = voxelSizeVal;
                }
                else
                {
                    // The error text from unrecognised or invalid keys is not passed on.
                    if ( !classifierParameters.SetParameterFromFileStrings( pair, out parameterError ) )
                        return false;
                }

                if ( voxelSize <= 0.0 )
                    return false;
            }

            return true;
        }

        protected override bool FindRetainedIndices( ref PointCloudData cloudPoints, out string errorMessage )
        {
            m_Logger?.Info( "Starting uniform space filtering..." );

            var uSampling = new UniformSamplingFilterWrapper( m_VoxelSize );

            // With no logger, a null reporter delegate is passed, and only active indices are
            // sampled.
            bool success = uSampling.ApplyFilter( cloudPoints.XValues, cloudPoints.YValues, cloudPoints.ZValues,
                m_Classifier.ActiveIndices, m_Classifier.ActiveIndicesCount,
                m_Logger == null ? ( PCLFilter.MessageReporter ) null : m_Logger.Info, null,
                ref m_IndicesToRetain, ref m_NumberOfRetainedIndices, out errorMessage );

            uSampling.Dispose();

            if ( !success )
                return false;
            return true;
        }

    }
}
