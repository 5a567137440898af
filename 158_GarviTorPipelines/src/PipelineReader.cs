namespace GarviTor.Pipelines
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// A possible pipeline reader implementation for the objects in this assembly.
    /// </summary>
    public static class PipelineReader
    {
        #region Private

        /// <summary>
        /// Smallest number of elements a stored pipeline definition must hold to be read.
        /// </summary>
        private const int s_MinimumElementCount = 3;
        /// <summary>
        /// Key naming the stored type identifier in each pipeline object.
        /// </summary>
        private const string s_TypeId = "type";

        #endregion
    }
}
