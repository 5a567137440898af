/*
 * Builds a static map, on first use, from method names to control types by scanning the executing
 * assembly for types that carry any subclass of BaseScanToScanControlAttribute. It then lists
 * those names and creates controls by name. Each attribute instance on a type adds its MethodName
 * as a key, so one type can appear under several names. Both public methods read the lazily filled
 * property, so whichever runs first pays for the reflection scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;

namespace UserInterfaceLibrary.ScanToScan
{
    public abstract class BaseScanToScanControlAttribute : Attribute
    {
        public abstract string MethodName { get; }

        protected string _localised_resource;

        public BaseScanToScanControlAttribute(string localised_resource)
        {
            _localised_resource = localised_resource;
        }
    }

    public static class ScanToScanControlFactory
    {
        private static Dictionary<string, Type> _name2controltype_mapping;
        /// <summary>
        /// Fills the backing field on the first read; the setter is private and is only used by the
        /// generator below.
        /// </summary>
        private static Dictionary<string, Type> name2ControlTypeMapping
        {
            get
            {
                if (_name2controltype_mapping == null)
                {
                    generateName2ControlDictionary();
                }

                return _name2controltype_mapping;
            }
            set { _name2controltype_mapping = value; }
        }

        public static IEnumerable<string> GetMethodNames()
        {
            return name2ControlTypeMapping.Keys;
        }

        public static UserControl CreateUserControlForColourMapType(string method_name)
        {
            if (method_name == null) { throw new ArgumentNullException("cmap_name"); }
            if (!name2ControlTypeMapping.ContainsKey(method_name)) { throw new InvalidOperationException(); }

            // The mapped type needs a public parameterless constructor, because the lookup asks
            // for an empty parameter list and invokes it with no arguments.
            return (UserControl)name2ControlTypeMapping[method_name].GetConstructor(new Type[0]).Invoke(new object[0]);
        }

        private static void generateName2ControlDictionary()
        {
            // ToDictionary throws if two attributes anywhere in the assembly report the same
            // MethodName.
            name2ControlTypeMapping =
                Assembly.GetExecutingAssembly().GetTypes().Where(tp => tp.IsDefined(typeof(BaseScanToScanControlAttribute), true))
                .SelectMany(tp =>
                                tp.GetCustomAttributes(typeof(BaseScanToScanControlAttribute), true).Cast<BaseScanToScanControlAttribute>()
                                .Select(cma => new { name = cma.MethodName, ControlType = tp })
                           ).ToDictionary(kvp => kvp.name, kvp => kvp.ControlType);
        }
    }
}
