using System;
using System.IO;
using Newtonsoft.Json;

namespace Flow.Reactive.Streams.Persisted.Json
{
    /// <summary>
    /// A state that is also written to disk, so it outlives the process.
    /// </summary>
    public abstract class JsonStreamData : PersistedStreamData
    {
    }

    /// <summary>
    /// Persisted stream kept as JSON in the file "&lt;Directory&gt;/&lt;data type name&gt;.json": read
    /// when the flow first uses it, written after each update.
    /// </summary>
    public abstract class JsonStream<T> : PersistedStream<T> where T : JsonStreamData
    {
        protected abstract DirectoryInfo Directory { get; }

        /// <summary>
        /// With no file yet, the state starts as a new empty data object.
        /// </summary>
        public override T InitialState => (T)Activator.CreateInstance(typeof(T), nonPublic: true);

        private FileInfo File => new FileInfo(Path.Combine(Directory.FullName, $"{typeof(T).Name}.json"));

        /// <summary>
        /// A missing, unreadable or empty file gives the initial state.
        /// </summary>
        internal override T Load()
        {
            var file = File;
            if (!file.Exists)
            {
                return InitialState;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(System.IO.File.ReadAllText(file.FullName)) ?? InitialState;
            }
            catch (JsonException)
            {
                return InitialState;
            }
        }

        internal override void Save(T state)
        {
            var file = File;
            file.Directory?.Create();
            System.IO.File.WriteAllText(file.FullName, JsonConvert.SerializeObject(state, Formatting.Indented));
        }
    }
}
