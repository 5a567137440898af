/*
 * Stores user preferences in the application's Properties.Settings store, with each public
 * property reading and writing the setting of the same name. Every read and write runs inside
 * Within on one static semaphore shared by all instances. Booleans and jump items are stored as
 * objects directly. Filter options are serialised to a JSON string, with enums written as names,
 * and parsed back on read. Each write saves the store immediately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text.Json;
using InTouch.App.Flow.Presentation.MainPage.Streams;
using InTouch.App.Properties;
using InTouch.App.Services.Shell.JumpLists;
using System.Text.Json.Serialization;

namespace InTouch.App.Services.Shell.Settings
{
    internal class UserSettings : IUserSettings
    {
        /// <summary>
        /// Created with one initial and one maximum slot, so it admits a single holder at a time.
        /// Being static, it covers every UserSettings instance in the process.
        /// </summary>
        static readonly Semaphore _readWrite = new Semaphore(1, 1);
        private JsonSerializerOptions _serializerOptions;

        public UserSettings()
        {
            _serializerOptions = new JsonSerializerOptions();
            // Makes enum values serialise as their names rather than numbers; only SetEnumToJson
            // and GetEnumFromJson use these options.
            _serializerOptions.Converters.Add(new JsonStringEnumConverter());
        }
        public bool DismissHideInsteadOfClose
        {
            get => GetFromJson<bool>(nameof(DismissHideInsteadOfClose));
            set => SetToJson(nameof(DismissHideInsteadOfClose), value);
        }

        public bool AutoUpdateNotifications
        {
            get => GetFromJson<bool>(nameof(AutoUpdateNotifications));
            set => SetToJson(nameof(AutoUpdateNotifications), value);
        }

        public IEnumerable<CustomJumpItem> JumpItems
        {
            get => GetEnumerableFromJson<CustomJumpItem>(nameof(JumpItems));
            set => SetToJson(nameof(JumpItems), value);
        }

        public IEnumerable<AppFilterOption> FilterOptions
        {
            get => GetEnumFromJson<IEnumerable<AppFilterOption>>(nameof(FilterOptions));
            set => SetEnumToJson(nameof(FilterOptions), value);
        }

        /// <summary>
        /// Stores the value object itself and saves at once, so the setting's declared type must
        /// accept T.
        /// </summary>
        private static void SetToJson<T>(string prop, T value) => _readWrite.Within(() =>
        {
            Properties.Settings.Default[prop] = value;
            Properties.Settings.Default.Save();
        });

        /// <summary>
        /// Converts the value to a JSON string before storing it, so the setting holds text rather
        /// than the collection.
        /// </summary>
        private void SetEnumToJson<T>(string prop, T value) => _readWrite.Within(() =>
        {
            var json = JsonSerializer.Serialize(value, _serializerOptions);
            Properties.Settings.Default[prop] = json;
            Properties.Settings.Default.Save();
        });

        /// <summary>
        /// Casts the stored object straight to T, and no JSON parsing happens here.
        /// </summary>
        private static T GetFromJson<T>(string prop) => _readWrite.Within(() => (T)Properties.Settings.Default[prop]);

        /// <summary>
        /// A null stored value becomes an empty sequence, so JumpItems never returns null. The Func
        /// cast fixes the lambda's return type as IEnumerable&lt;T&gt;.
        /// </summary>
        private static IEnumerable<T> GetEnumerableFromJson<T>(string prop) => _readWrite.Within((Func<IEnumerable<T>>)(() =>
            (IEnumerable<T>)Properties.Settings.Default[prop] ?? Enumerable.Empty<T>()));

        /// <summary>
        /// A missing or empty string yields default(T), so FilterOptions returns null rather than
        /// an empty sequence, unlike JumpItems.
        /// </summary>
        private T GetEnumFromJson<T>(string prop) => _readWrite.Within(() =>
        {
            var json = (string)Properties.Settings.Default[prop];
            T value = default;
            if (!string.IsNullOrEmpty(json))
            {
                value = JsonSerializer.Deserialize<T>(json, _serializerOptions);
            }
            return value;
        });
    }
}
