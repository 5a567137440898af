/*
 * Lets derived classes publish a string-to-value map for each value type through a shared static
 * property. The base static constructor runs once per closed TValue. It finds every loaded type
 * assignable to EnumMap<TValue> and forces its static constructor, so derived classes can fill Map
 * before Instance is read. Types in assemblies not yet loaded at that moment are not initialised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Utilities.Enumerations
{
    public abstract class EnumMap<TValue> where TValue : struct
    {
        static EnumMap()
        {
            Static.InitialiseDerivedTypes<EnumMap<TValue>>();
        }

        /// <summary>
        /// Derived classes set this; only this class can read it, through Instance.
        /// </summary>
        protected static Dictionary<string, TValue> Map { private get; set; }

        public static IReadOnlyDictionary<string, TValue> Instance
        {
            get
            {
                // While Map is unset, a fresh empty dictionary is returned on each call and is not
                // stored.
                return Map ?? new Dictionary<string, TValue>();
            }
        }
    }

    internal static class Static
    {
        public static void InitialiseDerivedTypes<T>()
        {
            InitialiseDerivedTypes(typeof(T));
        }

        public static void InitialiseDerivedTypes(Type type)
        {
            // Scans every type in every loaded assembly. Types that fail to load are skipped.
            var derived = AppDomain.CurrentDomain
                                   .GetAssemblies()
                                   .SelectMany(s => GetLoadableTypes(s))
                                   .Where(p => type.IsAssignableFrom(p));

            foreach (var d in derived)
            {
                RuntimeHelpers.RunClassConstructor(d.TypeHandle);
            }
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // When some types fail to load, the exception still carries the loaded ones, with
                // nulls in place of the failures.
                return e.Types.Where(t => t != null);
            }
        }
    }
}
