using System;
using System.Globalization;

namespace GarroDex.DialogsHost
{
    /// <summary>
    /// The command line GarroDex.Dialogs starts the host with:
    /// <c>&lt;Dialog&gt; -DeviceSerialNumber "&lt;serial&gt;" [-ScaleInMillimeters &lt;n&gt;] -ParentHandle &lt;hwnd&gt;</c>.
    /// </summary>
    internal sealed class DialogHostArguments
    {
        private DialogHostArguments(string dialog)
        {
            Dialog = dialog;
        }

        public string Dialog { get; }

        public string DeviceSerialNumber { get; private set; } = string.Empty;

        /// <summary>
        /// Null when the dialog is started without a scale.
        /// </summary>
        public double? ScaleInMillimeters { get; private set; }

        public IntPtr ParentHandle { get; private set; }

        /// <summary>
        /// The dialog name comes first, then "-Name value" pairs. A flag followed by another flag
        /// has an empty value (the launcher writes an empty serial number that way). The scale is
        /// written in the launcher's culture, which is this machine's. False for a missing dialog
        /// name, an unknown flag, or a scale or handle that is not a number.
        /// </summary>
        public static bool TryParse(string[] args, out DialogHostArguments arguments)
        {
            arguments = null;
            if (args.Length == 0 || args[0].StartsWith("-", StringComparison.Ordinal))
            {
                return false;
            }

            var result = new DialogHostArguments(args[0]);
            for (var i = 1; i < args.Length; i++)
            {
                var flag = args[i];
                var value = string.Empty;
                if (i + 1 < args.Length && !args[i + 1].StartsWith("-", StringComparison.Ordinal))
                {
                    value = args[++i];
                }

                switch (flag)
                {
                    case "-DeviceSerialNumber":
                        result.DeviceSerialNumber = value;
                        break;
                    case "-ScaleInMillimeters":
                        if (!double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out var scale))
                            return false;
                        result.ScaleInMillimeters = scale;
                        break;
                    case "-ParentHandle":
                        if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var handle))
                            return false;
                        result.ParentHandle = new IntPtr(handle);
                        break;
                    default:
                        return false;
                }
            }

            arguments = result;
            return true;
        }
    }
}
