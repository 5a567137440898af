/*
 * Uses the managed driver wrapper only through GarroDexInterfaceFactory, which creates every
 * object under test. One test computes compensation deltas. The other writes Bluetooth connections
 * and reads them back, with the settings location redirected to a temporary folder.
 */
using GarroDex.Interfaces;
using Xunit;

namespace GarroDex.Tests
{
    /// <summary>
    /// The managed driver wrapper (005) through its public factory.
    /// </summary>
    public class DriverWrapperTests
    {
        private readonly GarroDexInterfaceFactory _factory = new GarroDexInterfaceFactory();

        [Fact]
        public void CompensationDeltasAreFirstMinusSecond()
        {
            var log = _factory.CreateIProbeCompensationLog();
            var first = _factory.CreateIProbeCompensation();
            var second = _factory.CreateIProbeCompensation();
            first.X = 1.5; first.C = 0.25;
            second.X = 1.25; second.C = 1;

            var deltas = log.CalculateUIProbeCompensationDeltas(first, second);

            // Deltas are first minus second in the order X, Y, Z, A, B, C: X is 1.5 − 1.25 = 0.25,
            // C is 0.25 − 1 = −0.75, and the unset Y, Z, A and B give 0.
            Assert.Equal(new[] { 0.25, 0, 0, 0, 0, -0.75 }, deltas);
        }

        [Fact]
        public void SavedBluetoothConnectionsReadBackAsWritten()
        {
            var home = Directory.CreateTempSubdirectory("garrodex-bt").FullName;
            // XDG_CONFIG_HOME is process-wide, so the old value is saved here and restored in
            // finally, and the saved connections land in the temporary folder.
            var previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            try
            {
                var manager = _factory.CreateINetworkConfigurationManager();
                var device = _factory.CreateINetworkConfigurationBluetoothDevice();
                device.COMPort = "COM7";
                device.IsRegistryDefined = true;
                var other = _factory.CreateINetworkConfigurationBluetoothDevice();
                other.COMPort = "COM9";

                Assert.True(manager.SetSavedBluetoothConnections(new[] { device, other }));
                var saved = manager.GetSavedBluetoothConnections();

                Assert.Equal(new[] { "COM7", "COM9" }, saved.Select(x => x.COMPort));
                Assert.Equal(new[] { true, false }, saved.Select(x => x.IsRegistryDefined));
                // ConnectionId was never set on either device and reads back as −1 for both.
                Assert.All(saved, x => Assert.Equal(-1, x.ConnectionId));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
                Directory.Delete(home, true);
            }
        }
    }
}
