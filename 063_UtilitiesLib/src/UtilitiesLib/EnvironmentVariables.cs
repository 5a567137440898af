using System;

namespace UtilitiesLib
{
    public static class EnvironmentVariables
    {
        /// <summary>
        /// Get the specific top level (Computer, User, Process) environment variable value
        /// </summary>
        /// <param name="name">The name of the variable</param>
        /// <param name="type">The type of environment variable</param>
        /// <returns>Returns the value of the Environment variable, null if no variable exists</returns>
        public static string GetEnvironmentVariable(string name, EnvironmentVariableTarget type)
        {
            string rValue = Environment.GetEnvironmentVariable(name, type);
            // Whitespace-only values are treated the same as an unset variable.
            if (string.IsNullOrWhiteSpace(rValue))
            {
                return null;
            }

            return rValue;
        }

        /// <summary>
        /// Get the specific top level (Computer, User, Process) environment variable value.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <returns>Returns the value of the highest top level environment variable found in order: { Process, User, Machine }, null if no variable exists</returns>
        public static string GetEnvironmentVariable(string name)
        {
            // Enum.GetValues returns values in numeric order, Process (0), User (1), Machine (2),
            // so the process scope wins over user and machine.
            foreach (EnvironmentVariableTarget evt in Enum.GetValues(typeof(EnvironmentVariableTarget)))
            {
                string rValue = GetEnvironmentVariable(name, evt);
                // IsNullOrEmpty is enough here because the overload above already turned
                // whitespace into null.
                if (!string.IsNullOrEmpty(rValue))
                {
                    return rValue;
                }
            }

            return null;
        }
    }
}
