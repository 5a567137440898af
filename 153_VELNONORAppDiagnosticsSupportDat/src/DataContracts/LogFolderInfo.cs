/*
 * Holds one application's log-folder registration, a code and a folder path, and defines value
 * equality on that pair. LogsContext.Update uses this equality to decide whether an update changes
 * anything. Both field comparisons ignore letter case under the invariant culture.
 */
using System;
using System.Collections.Generic;
using VELNONOR.Utils;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.DataContracts
{
    public sealed class LogFolderInfo : IEquatable<LogFolderInfo>
    {
        public LogFolderInfo(string applicationCode, string logFolderPath)
        {
            ApplicationCode = applicationCode;
            LogFolderPath = logFolderPath;
        }

        public string ApplicationCode { get; set; }

        public string LogFolderPath { get; set; }

        /// <summary>
        /// Null never matches, and the same reference short-circuits to true. Otherwise both fields
        /// must match ignoring case, so "App" with "C:\Logs" equals "APP" with "c:\logs".
        /// </summary>
        public bool Equals(LogFolderInfo other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Equals(ApplicationCode, other.ApplicationCode, StringComparison.InvariantCultureIgnoreCase) &&
                   string.Equals(LogFolderPath, other.LogFolderPath, StringComparison.InvariantCultureIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact runtime-type check, so only another LogFolderInfo reaches the typed
            // comparison.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((LogFolderInfo) obj);
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.CombineHashCodes(new List<object> { ApplicationCode, LogFolderPath });
        }

        /// <summary>
        /// The static object.Equals handles null on either side before calling the overridden
        /// Equals, so two nulls compare equal.
        /// </summary>
        public static bool operator ==(LogFolderInfo left, LogFolderInfo right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(LogFolderInfo left, LogFolderInfo right)
        {
            return !Equals(left, right);
        }
    }
}
