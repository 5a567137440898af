using GarviTor.E57.CSWrapper;

namespace GarviTor.Tools.Flash.Common.IO
{
    public static partial class FlashE57Writes
    {
        /// <summary>
        /// Flags the points at the first count of the indices as invalid in every channel the cloud has,
        /// so a structured scan keeps their grid cells without showing them.
        /// </summary>
        public static void UpdateInvalidStates(int[] indices, int count, ref E57PointCloudData pointCloudData)
        {
            CreateInvalidStates(pointCloudData);
            for (int i = 0; i < count; i++)
                SetInvalid(pointCloudData, indices[i]);
        }

        /// <summary>
        /// Flags count points from startIndex on as invalid, as above.
        /// </summary>
        public static void UpdateInvalidStates(int startIndex, int count, ref E57PointCloudData pointCloudData)
        {
            CreateInvalidStates(pointCloudData);
            for (int i = startIndex; i < startIndex + count; i++)
                SetInvalid(pointCloudData, i);
        }

        // Every point starts valid in each channel the cloud carries.
        private static void CreateInvalidStates(E57PointCloudData pointCloudData)
        {
            int size = pointCloudData.XValues.Length;
            pointCloudData.CartesianInvalidStates ??= new E57CoordinateInvalidState[size];
            if (pointCloudData.SphericalRange != null)
                pointCloudData.SphericalInvalidStates ??= new E57CoordinateInvalidState[size];
            if (pointCloudData.Intensity != null)
                pointCloudData.IntensityInvalidStates ??= new E57DataInvalidState[size];
            if (pointCloudData.GpsTime != null)
                pointCloudData.TimeInvalidStates ??= new E57DataInvalidState[size];
            if (pointCloudData.RGB != null)
                pointCloudData.ColourInvalidStates ??= new E57DataInvalidState[size];
        }

        private static void SetInvalid(E57PointCloudData pointCloudData, int index)
        {
            pointCloudData.CartesianInvalidStates[index] = E57CoordinateInvalidState.Invalid;
            if (pointCloudData.SphericalInvalidStates != null)
                pointCloudData.SphericalInvalidStates[index] = E57CoordinateInvalidState.Invalid;
            if (pointCloudData.IntensityInvalidStates != null)
                pointCloudData.IntensityInvalidStates[index] = E57DataInvalidState.Invalid;
            if (pointCloudData.TimeInvalidStates != null)
                pointCloudData.TimeInvalidStates[index] = E57DataInvalidState.Invalid;
            if (pointCloudData.ColourInvalidStates != null)
                pointCloudData.ColourInvalidStates[index] = E57DataInvalidState.Invalid;
        }
    }
}
