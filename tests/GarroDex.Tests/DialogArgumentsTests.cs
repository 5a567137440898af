using System.Text;
using GarroDex.Dialogs;
using Xunit;

namespace GarroDex.Tests
{
    /// <summary>
    /// The command line 002's dialog launcher builds for GarroDex.DialogsHost.exe.
    /// </summary>
    public class DialogArgumentsTests
    {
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
    }
}
