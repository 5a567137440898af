using System;
using Serilog;

namespace Velnonor.Licensing.Logging
{
    /// <summary>
    /// Hands out Serilog loggers whose source context is the calling class.
    /// </summary>
    public static class Log
    {
        public static ILogger For<T>() => For(typeof(T));

        public static ILogger For(object source) => For(source as Type ?? source.GetType());

        public static ILogger For(Type type) => global::Serilog.Log.ForContext(type);
    }
}
