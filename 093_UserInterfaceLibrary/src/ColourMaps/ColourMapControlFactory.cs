/*
 * Finds every type in the executing assembly that carries ColourMapControlAttribute, and builds
 * two lookups from those attributes: colour map name to control type, and colour map type to
 * control type. Both dictionaries are built lazily on first read through their private properties,
 * so no setup call is needed. Callers can list the names, turn a colour map type back into its
 * name through the shared control type, or build a control by name through a public constructor
 * picked by signature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using PointsLib.Rendering;
using System.Reflection;

namespace UserInterfaceLibrary.ColourMaps
{
    public static class ColourMapControlFactory
    {
        /// <summary>
        /// The colour map name given by the ColourMapControlAttribute as the key and the Type 
        /// marked with the ColourMapControlAttribute as the value.
        /// </summary> 
        static Dictionary<string, Type> _name2controltype_mapping;

        /// <summary>
        /// Colour map type (the attribute's ColourMapType) as key and the attributed control type
        /// as value.
        /// </summary>
        static Dictionary<Type, Type> _cmap2controltype_mapping;

        /// <summary>
        /// Null until first read; the getter then runs the reflection scan, which stores its result
        /// back through the setter.
        /// </summary>
        static Dictionary<string, Type> name2ControlTypeMapping { get { if (_name2controltype_mapping == null) generateCMap2ControlDictionary(); return _name2controltype_mapping; } set => _name2controltype_mapping = value; }
        static Dictionary<Type, Type> cMap2ControlTypeMapping { get { if (_cmap2controltype_mapping == null) generateName2ControlDictionary(); return _cmap2controltype_mapping; } set => _cmap2controltype_mapping = value; }

        /// <summary>
        /// Gets the name for the ColourMap supplied.
        /// </summary>
        public static string getNameForColourMapType(Type type_of_cmap)
        {
            if (type_of_cmap == null)
                throw new ArgumentNullException(nameof(type_of_cmap));

            if (!cMap2ControlTypeMapping.ContainsKey(type_of_cmap))
                throw new ArgumentException(nameof(type_of_cmap), "Type unknown");

            // Inverts the name lookup so that control type maps to name; ToDictionary throws if
            // two names share one control type.
            Dictionary<Type, string> cMapType2NameDict = name2ControlTypeMapping.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);

            // Two hops: colour map type to control type, then control type to name, e.g. type X
            // registered on control C under name "N" gives "N".
            return cMapType2NameDict[cMap2ControlTypeMapping[type_of_cmap]];
        }

        public static IEnumerable<string> GetColourMapNames()
        {
            // The first call here triggers the reflection scan.
            return name2ControlTypeMapping.Keys;
        }

        public static UserControl CreateUserControlForColourMapType(string cmap_name, double startMin, double start_max, IColourMap cmap_controller)
        {
            if (cmap_name == null)
                throw new ArgumentNullException(nameof(cmap_name));

            if (cmap_controller == null)
                throw new ArgumentNullException(nameof(cmap_controller));

            if (!name2ControlTypeMapping.ContainsKey(cmap_name))
                throw new InvalidOperationException();

            // Only a public constructor taking (double, double, IColourMap) matches, so every
            // registered control type must declare one.
            var ci = name2ControlTypeMapping[cmap_name].GetConstructor(new Type[] { typeof(double), typeof(double), typeof(IColourMap) });
            try
            {
                UserControl cmap = (UserControl)ci.Invoke(new object[] { startMin, start_max, cmap_controller });
            }
            catch (Exception ex)
            {
                // Reflection wraps exceptions thrown by the constructor in
                // TargetInvocationException, so the inner exception holds the constructor's own
                // message.
                Console.WriteLine(ex.InnerException.Message);
            }

            // The control handed back comes from this call, so a constructor failure here reaches
            // the caller.
            return (UserControl)ci.Invoke(new object[] { startMin, start_max, cmap_controller });
        }

        public static UserControl CreateUserControlForColourMapType(string cmap_name, double start_max, IColourMap cmap_controller)
        {
            if (cmap_name == null)
                throw new ArgumentNullException(nameof(cmap_name));

            if (cmap_controller == null)
                throw new ArgumentNullException(nameof(cmap_controller));

            if (!name2ControlTypeMapping.ContainsKey(cmap_name))
                throw new InvalidOperationException();

            // Same steps as the three-argument overload, but it matches a public (double,
            // IColourMap) constructor.
            var ci = name2ControlTypeMapping[cmap_name].GetConstructor(new Type[] { typeof(double), typeof(IColourMap) });
            try
            {
                UserControl cmap = (UserControl)ci.Invoke(new object[] { start_max, cmap_controller });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.InnerException.Message);
            }

            return (UserControl)ci.Invoke(new object[] { start_max, cmap_controller });
        }

        static void generateCMap2ControlDictionary()
        {
            // SelectMany yields one entry per attribute, so a type with several attributes
            // registers under several names; a repeated name makes ToDictionary throw on first
            // access.
            name2ControlTypeMapping = Assembly.GetExecutingAssembly().GetTypes().Where(tp => tp.IsDefined(typeof(ColourMapControlAttribute), true)).SelectMany(tp => tp.GetCustomAttributes(typeof(ColourMapControlAttribute), true).Cast<ColourMapControlAttribute>().Select(cma => new { name = cma.ColourMapName, ControlType = tp })).ToDictionary(kvp => kvp.name, kvp => kvp.ControlType);
        }

        static void generateName2ControlDictionary()
        {
            cMap2ControlTypeMapping = Assembly.GetExecutingAssembly().GetTypes().Where(tp => tp.IsDefined(typeof(ColourMapControlAttribute), true)).SelectMany(tp => tp.GetCustomAttributes(typeof(ColourMapControlAttribute), true).Cast<ColourMapControlAttribute>().Select(cma => new { name = cma.ColourMapType, ControlType = tp })).ToDictionary(kvp => kvp.name, kvp => kvp.ControlType);
        }
    }
}
