/*
 * Reads and writes one object per id as a JSON file. Load maps the id to a path, returns null for
 * an absent or blank file, and otherwise hands the text to the subclass's FromJson and passes the
 * result to the optional callback. Store creates the directory if needed and overwrites the file
 * with the subclass's ToJson text. The arm store fills a new GarroDex from a JSON object. The
 * profiles store reads and writes a bare JSON array, so the record's id lives only in the file
 * name.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace GarroDex.Server.ProbeManagement
{
    /// <summary>
    /// One JSON file per id in the given directory, named id plus the store's file suffix.
    /// Property names are camel case, which ProbesJsonConverter reads; a missing or blank file
    /// loads as null.
    /// </summary>
    internal abstract class JsonStore<T> : IStorage<T> where T : class
    {
        /// <summary>
        /// Both stores and every call share this one instance; with camel case naming a property
        /// such as MaxError is written and read as "maxError".
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            Formatting = Formatting.Indented
        };

        private readonly string _directoryName;
        /// <summary>
        /// The suffix is not checked; string.Concat treats a null suffix as empty, so the file name
        /// would be the bare id.
        /// </summary>
        private readonly string _fileSuffix;

        protected JsonStore(string directoryName, string fileSuffix)
        {
            Guard.NullEmptyOrWhiteSpace(directoryName, nameof(directoryName));

            _directoryName = directoryName;
            _fileSuffix = fileSuffix;
        }

        public T Load(string id, Action<T> callback = null)
        {
            Guard.NullEmptyOrWhiteSpace(id, nameof(id));

            var file = GetFilePath(id);
            // A missing file is turned into empty text so that it takes the same null path as a
            // file holding only whitespace.
            var json = File.Exists(file) ? File.ReadAllText(file) : string.Empty;

            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            var value = FromJson(id, json, Settings);
            // The callback runs only when a value was actually loaded, and it runs before the
            // value is returned.
            callback?.Invoke(value);
            return value;
        }

        public void Store(string id, T value)
        {
            Guard.NullEmptyOrWhiteSpace(id, nameof(id));
            Guard.Null(value, nameof(value));

            // CreateDirectory does nothing when the directory already exists, so only the first
            // Store creates it; WriteAllText then replaces the whole file.
            Directory.CreateDirectory(_directoryName);
            File.WriteAllText(GetFilePath(id), ToJson(value, Settings));
        }

        public string GetFilePath(string id)
        {
            // For example, directory "probes", id "123" and suffix "Settings.json" give
            // "probes/123Settings.json", with the platform's separator.
            return Path.Combine(_directoryName, string.Concat(id, _fileSuffix));
        }

        protected abstract T FromJson(string id, string json, JsonSerializerSettings settings);

        protected abstract string ToJson(T value, JsonSerializerSettings settings);
    }

    /// <summary>
    /// An arm's probe setup as "&lt;serial&gt;Probes.json".
    /// </summary>
    internal sealed class JsonGarroDexStore : JsonStore<GarroDex>
    {
        public JsonGarroDexStore(string directoryName) : base(directoryName, "Probes.json")
        {
        }

        protected override GarroDex FromJson(string id, string json, JsonSerializerSettings settings)
        {
            // The arm is built from the id taken from the file name; PopulateObject then
            // overwrites only the properties that appear in the JSON.
            var arm = new GarroDex(id);
            JsonConvert.PopulateObject(json, arm, settings);
            return arm;
        }

        protected override string ToJson(GarroDex value, JsonSerializerSettings settings)
        {
            return JsonConvert.SerializeObject(value, settings);
        }
    }

    /// <summary>
    /// A laser line probe's profiles as "&lt;serial&gt;Settings.json", a JSON array of profiles.
    /// </summary>
    internal sealed class JsonLaserLineProfilesStore : JsonStore<LaserLineProbeProfiles>
    {
        public JsonLaserLineProfilesStore(string directoryName) : base(directoryName, "Settings.json")
        {
        }

        protected override LaserLineProbeProfiles FromJson(string id, string json, JsonSerializerSettings settings)
        {
            var profiles = new LaserLineProbeProfiles(id);
            // Profiles are added in file order and keep the ids stored in the JSON, so the ids of
            // new profiles continue from these.
            foreach (var profile in JsonConvert.DeserializeObject<LaserLineProbeProfile[]>(json, settings))
            {
                profiles.AddProfile(profile);
            }

            return profiles;
        }

        protected override string ToJson(LaserLineProbeProfiles value, JsonSerializerSettings settings)
        {
            // Only the list is written, without the record's id; on load the id is recovered from
            // the file name.
            return JsonConvert.SerializeObject(value.Profiles, settings);
        }
    }
}
