using System.Collections.Generic;

namespace VELNONOR.AppDiagnostics.SupportData.Files.Services
{
    /// <summary>
    /// Builds JSON by string concatenation; values are wrapped in quotes but never escaped, so a
    /// quote or backslash in a message yields text that is not valid JSON.
    /// </summary>
    internal static class EventEntrySerializer
    {
        public static string EntriesAsJsonArrayString(IEnumerable<string> entries)
        {
            // An empty sequence gives "[]".
            return "[" + string.Join(",", entries) + "]";
        }
        public static string ConvertEntryLogEventToJsonString(System.Diagnostics.EventLogEntry entry)
        {
            // Every field, numbers included, is written as a JSON string; time is converted to UTC
            // with a "K" suffix, e.g. "2020-01-02T03:04:05Z".
            return "{" + 
                  ArgumentValuePair(nameof(entry.TimeGenerated), entry.TimeGenerated.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssK")) + ',' +
                  ArgumentValuePair(nameof(entry.Category), entry.Category) + ',' +
                  ArgumentValuePair("CategoryName", entry.CategoryNumber.ToString()) + ',' +
                  ArgumentValuePair(nameof(entry.EntryType), entry.EntryType.ToString()) + ',' +
                  ArgumentValuePair(nameof(entry.Index), entry.Index.ToString()) + ',' +
                  ArgumentValuePair(nameof(entry.InstanceId), entry.InstanceId.ToString()) + ',' +
                  ArgumentValuePair(nameof(entry.Message), entry.Message) + ',' +
                  ArgumentValuePair(nameof(entry.Source), entry.Source) +
            "}";
        }

        private static string ArgumentValuePair(string argument, string value)
        {
            return "\"" + argument + "\" : \"" + value + "\"";
        }
    }
}
