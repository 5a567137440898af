using System;

namespace GarviTor.General.Logging
{
    /// <summary>
    /// Console logger of a tool or processor: information and trace lines go to standard output,
    /// warnings are marked, errors go to standard error. The methods can be handed on as
    /// Action&lt;string&gt; progress callbacks.
    /// </summary>
    public class Logger
    {
        public enum Verbosity
        {
            Error,
            Warning,
            Info,
            Trace,
            Debug
        }

        public Logger(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The prefix that marks a message of the given verbosity ("" for plain information).
        /// </summary>
        public static string GetVerbosityPrefix(Verbosity verbosity)
        {
            return verbosity == Verbosity.Info ? string.Empty : $"[{verbosity}] ";
        }

        public void Info(string message)
        {
            Console.Out.WriteLine(message);
        }

        public void Trace(string message)
        {
            Console.Out.WriteLine(message);
        }

        public void Warning(string message)
        {
            Console.Out.WriteLine(GetVerbosityPrefix(Verbosity.Warning) + message);
        }

        public void Error(string message)
        {
            Console.Error.WriteLine(GetVerbosityPrefix(Verbosity.Error) + message);
        }

        public void SkipLine()
        {
            Console.Out.WriteLine();
        }
    }
}
