/*
 * Reads a process environment variable by name, giving null when it is unset.
 */
using System;

namespace GDPR.Core.Services.Localization
{
    internal class EnvironmentVariables : IEnvironmentVariables
    {
        public string this[string variable] => Environment.GetEnvironmentVariable(variable);
    }
}
