using System.Linq;
using GarviTor.Connect.Common;
using GarviTor.Spatial.Transformations;
using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;
using YamlDotNet.Serialization;

namespace GarviTor.DataFiles.Files
{
    /// <summary>
    /// Holds a 4x4 transform twice: as the flat row-major array written to and read from JSON, and
    /// as a matrix for processing. Setting TransformArray keeps the two in step.
    /// </summary>
    public class TransformFileContents
    {
        /// <summary>
        /// This is the original transform array as read from the JSON file - required due to the matrix being in row-major order
        /// </summary>
        [JsonIgnore] private double[] m_TransformationArray;

        /// <summary>
        /// Metadata from the JSON file
        /// </summary>
        [JsonProperty(PropertyName = "metadata", Required = Required.Always)]
        public JsonMetadata Metadata { get; set; }

        /// <summary>
        /// This is the transform array as stored in the JSON file - needed by Newtonsoft.Json in order to directly write it as an array
        /// </summary>
        [JsonProperty(PropertyName = "transformationMatrix", Required = Required.Always)]
        public double[] TransformArray
        {
            get => m_TransformationArray;
            set
            {
                m_TransformationArray = value;

                // Anything other than exactly 16 values (a 4x4 matrix) leaves TransformationMatrix
                // null instead of throwing, so callers must null-check it after deserialising.
                if (m_TransformationArray == null || m_TransformationArray.Length != 16)
                    TransformationMatrix = null;
                else
                    TransformationMatrix = Transformations.ToTransformationMatrixFromRowMajor(m_TransformationArray);
            }
        }

        /// <summary>
        /// This is the transformation matrix to use while processing
        /// </summary>
        [JsonIgnore]
        public Matrix<double> TransformationMatrix { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public TransformFileContents() {}

        /// <summary>
        /// Parameterised constructor
        /// </summary>
        /// <param name="datasetName"></param>
        /// <param name="transformationMatrix"></param>
        public TransformFileContents(string datasetName, Matrix<double> transformationMatrix)
        {
            Metadata = new JsonMetadata("constellation-matcher", "1.0", datasetName, "Control Point Alignment Matrix");

            // Assigning through the property rather than the field also rebuilds
            // TransformationMatrix from the array. Setting TransformationMatrix directly later
            // does not update the array that gets serialised.
            TransformArray = transformationMatrix.ToRowMajorArray();
        }
    }
}
