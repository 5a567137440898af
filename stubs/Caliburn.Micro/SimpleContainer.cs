// Stand-in for Caliburn.Micro 3.x SimpleContainer: singleton and per-request registrations,
// constructor injection of registered services, and property build-up.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Caliburn.Micro
{
    public class SimpleContainer
    {
        private readonly List<Entry> _entries = new List<Entry>();

        public SimpleContainer Singleton<TService, TImplementation>(string key = null) where TImplementation : TService
        {
            object instance = null;
            _entries.Add(new Entry(typeof(TService), key, () => instance ?? (instance = BuildInstance(typeof(TImplementation)))));
            return this;
        }

        public SimpleContainer PerRequest<TService, TImplementation>(string key = null) where TImplementation : TService
        {
            _entries.Add(new Entry(typeof(TService), key, () => BuildInstance(typeof(TImplementation))));
            return this;
        }

        /// <summary>
        /// The last registration for the service (and key); null when there is none.
        /// </summary>
        public object GetInstance(Type service, string key)
        {
            var entry = _entries.LastOrDefault(x => x.Service == service && x.Key == key)
                        ?? (key == null ? null : _entries.LastOrDefault(x => x.Key == key));
            return entry?.Create();
        }

        public IEnumerable<object> GetAllInstances(Type service)
        {
            return _entries.Where(x => x.Service == service).Select(x => x.Create()).ToList();
        }

        /// <summary>
        /// Sets each writable public property whose type is a registered service.
        /// </summary>
        public void BuildUp(object instance)
        {
            foreach (var property in instance.GetType().GetProperties().Where(x => x.CanWrite))
            {
                var value = _entries.Any(x => x.Service == property.PropertyType) ? GetInstance(property.PropertyType, null) : null;
                if (value != null)
                {
                    property.SetValue(instance, value);
                }
            }
        }

        /// <summary>
        /// Uses the public constructor with the most parameters and resolves each parameter.
        /// </summary>
        private object BuildInstance(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(x => x.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(x => GetInstance(x.ParameterType, null)).ToArray();
            return constructor.Invoke(arguments);
        }

        private sealed class Entry
        {
            public Entry(Type service, string key, Func<object> create)
            {
                Service = service;
                Key = key;
                Create = create;
            }

            public Type Service { get; }
            public string Key { get; }
            public Func<object> Create { get; }
        }
    }
}
