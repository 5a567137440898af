/*
 * Tests both ends of the dialog launch. StringBuilder extensions append each flag in the host's
 * format, quoting the serial number by Windows argv rules. DialogHostArguments.TryParse reads the
 * split arguments back and accepts or rejects the whole line.
 */
using System.Globalization;
using System.Text;
using GarroDex.Dialogs;
using GarroDex.DialogsHost;
using Xunit;

namespace GarroDex.Tests
{
    /// <summary>
    /// The command line 002's dialog launcher builds for GarroDex.DialogsHost.exe, and the host's
    /// (003) reading of it.
    /// </summary>
    public class DialogArgumentsTests
    {
        /// <summary>
        /// Cases: a space is kept inside the quotes, an embedded quote is escaped as \", and a
        /// trailing backslash is doubled so it cannot escape the closing quote; an empty serial
        /// writes the flag with nothing after it, which leaves two spaces.
        /// </summary>
        [Theory]
        [InlineData("E0001", "Probes -DeviceSerialNumber \"E0001\" -ScaleInMillimeters 2")]
        [InlineData("E 1", "Probes -DeviceSerialNumber \"E 1\" -ScaleInMillimeters 2")]
        [InlineData("a\"b", "Probes -DeviceSerialNumber \"a\\\"b\" -ScaleInMillimeters 2")]
        [InlineData("C:\\x\\", "Probes -DeviceSerialNumber \"C:\\x\\\\\" -ScaleInMillimeters 2")]
        [InlineData("", "Probes -DeviceSerialNumber  -ScaleInMillimeters 2")]
        public void SerialNumberIsQuotedForTheWindowsCommandLine(string serial, string expected)
        {
            var arguments = new StringBuilder().Append("Probes").AppendDeviceSerialNumber(serial).AppendScaleInMillimeters(2);

            Assert.Equal(expected, arguments.ToString());
        }

        [Fact]
        public void HostReadsTheLaunchersArguments()
        {
            // Fixes the culture so the decimal "2.5" is read the same way on every machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            Assert.True(DialogHostArguments.TryParse(
                new[] { "Probes", "-DeviceSerialNumber", "E 1", "-ScaleInMillimeters", "2.5", "-ParentHandle", "656824" }, out var probes));
            Assert.Equal("Probes", probes.Dialog);
            Assert.Equal("E 1", probes.DeviceSerialNumber);
            Assert.Equal(2.5, probes.ScaleInMillimeters);
            Assert.Equal(new IntPtr(656824), probes.ParentHandle);

            // An empty serial number leaves its flag without a value; no scale is passed here.
            Assert.True(DialogHostArguments.TryParse(
                new[] { "HardwareConfiguration", "-DeviceSerialNumber", "-ParentHandle", "5" }, out var hardware));
            Assert.Equal("", hardware.DeviceSerialNumber);
            Assert.Null(hardware.ScaleInMillimeters);
        }

        /// <summary>
        /// Rejected cases: no arguments, a flag where the dialog name belongs, an unknown flag, a
        /// handle that is not a number, and a scale that is not a number.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("-DeviceSerialNumber E1")]
        [InlineData("Spat -Serial E1")]
        [InlineData("Spat -ParentHandle window")]
        [InlineData("Probes -ScaleInMillimeters mm")]
        public void HostRejectsAMalformedCommandLine(string commandLine)
        {
            // RemoveEmptyEntries turns the empty case into an empty array rather than one empty
            // string.
            var args = commandLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            Assert.False(DialogHostArguments.TryParse(args, out _));
        }
    }
}
