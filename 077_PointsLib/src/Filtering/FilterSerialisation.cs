/*
 * Saves and restores filters through DataContractJsonSerializer. Serialise writes the filter as
 * UTF-8 JSON behind a prefix of "#", the closed type's assembly-qualified name and another "#";
 * Deserialise reads such JSON back into the requested type. Each filter class's SerialiseToString
 * and CreateFromString pair forwards to these two with its own closed type, so a string written by
 * one filter type is read back as that same type.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace PointsLib.Filtering
{
    /// <summary>
    /// The saved form of the filters of this library: "#&lt;assembly-qualified type name&gt;#&lt;JSON of
    /// the filter's data members&gt;", the form Filters.CreateFromString hands back to the type's
    /// CreateFromString (the part from the second "#" on).
    /// </summary>
    internal static class FilterSerialisation
    {
        internal static string Serialise<TFilter>(TFilter filter)
        {
            var serializer = new DataContractJsonSerializer(typeof(TFilter));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, filter);
                // As the closed generic type, the name also carries the point type argument, so
                // the exact filter type can be rebuilt from it.
                return $"#{typeof(TFilter).AssemblyQualifiedName}#{Encoding.UTF8.GetString(stream.ToArray())}";
            }
        }

        internal static TFilter Deserialise<TFilter>(string str)
        {
            var serializer = new DataContractJsonSerializer(typeof(TFilter));
            // TrimStart drops every leading "#", so both "#{...}" and a bare "{...}" parse; the
            // JSON of an object starts with "{", so none of it is cut.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(str.TrimStart('#'))))
            {
                return (TFilter)serializer.ReadObject(stream);
            }
        }
    }

    partial class FilterByInterQuartileRange<T>
    {
        /// <summary>
        /// Passing this makes TFilter the filter's own closed type, not a base class or interface.
        /// </summary>
        public string SerialiseToString() => FilterSerialisation.Serialise(this);

        public static FilterByInterQuartileRange<T> CreateFromString(string str) => FilterSerialisation.Deserialise<FilterByInterQuartileRange<T>>(str);
    }

    public partial class FilterByLocalCurvature<T>
    {
        public string SerialiseToString() => FilterSerialisation.Serialise(this);

        public static FilterByLocalCurvature<T> CreateFromString(string str) => FilterSerialisation.Deserialise<FilterByLocalCurvature<T>>(str);
    }

    public partial class FilterByLocalSpatialStandardDeviation<T>
    {
        public string SerialiseToString() => FilterSerialisation.Serialise(this);

        public static FilterByLocalSpatialStandardDeviation<T> CreateFromString(string str) => FilterSerialisation.Deserialise<FilterByLocalSpatialStandardDeviation<T>>(str);
    }

    partial class FilterByNearestNeighbours<T>
    {
        public string SerialiseToString() => FilterSerialisation.Serialise(this);

        public static FilterByNearestNeighbours<T> CreateFromString(string str) => FilterSerialisation.Deserialise<FilterByNearestNeighbours<T>>(str);
    }

    internal partial class FilterByNormals<T>
    {
        public string SerialiseToString() => FilterSerialisation.Serialise(this);

        public static FilterByNormals<T> CreateFromString(string str) => FilterSerialisation.Deserialise<FilterByNormals<T>>(str);
    }
}
