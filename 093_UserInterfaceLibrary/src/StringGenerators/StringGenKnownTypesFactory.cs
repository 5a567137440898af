/*
 * Lists every type in the executing assembly, abstract ones included, whose implemented interfaces
 * contain IStringGeneratorVM; the filter runs lazily when the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UserInterfaceLibrary.StringGenerators
{
    public static class StringGenKnownTypesFactory
    {
        public static IEnumerable<Type> GetIStringGeneratorVMKnowTypes()
        {
            return Assembly.GetExecutingAssembly().GetTypes().Where(tp => tp.GetInterfaces().Contains(typeof(IStringGeneratorVM)));
        }
    }
}
