/*
 * Turns event log entries into JSON text by hand: each entry becomes one object of eight fields,
 * and the objects are joined into an array. Every value, including numbers and enum names, passes
 * through the same escaping helper and is written as a quoted JSON string.
 */
using System.Collections.Generic;

namespace VELNONOR.AppDiagnostics.SupportData.Files.Services
{
    /// <summary>
    /// Builds JSON by string concatenation; values are wrapped in quotes and escaped as JSON strings.
    /// </summary>
    internal static class EventEntrySerializer
    {
        /// <summary>
        /// Entries are expected to be JSON already and are joined unchanged; an empty sequence
        /// gives "[]".
        /// </summary>
        public static string EntriesAsJsonArrayString(IEnumerable<string> entries)
        {
            return "[" + string.Join(",", entries) + "]";
        }
        public static string ConvertEntryLogEventToJsonString(System.Diagnostics.EventLogEntry entry)
        {
            // TimeGenerated is converted to UTC before formatting, so the K specifier appends "Z".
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
            return "\"" + argument + "\" : \"" + EscapeJsonString(value) + "\"";
        }

        private static string EscapeJsonString(string value)
        {
            // A null value, such as an entry without a message, becomes an empty JSON string.
            if (value == null) return string.Empty;
            var sb = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
