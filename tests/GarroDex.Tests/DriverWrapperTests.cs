using GarroDex.Interfaces;
using Xunit;

namespace GarroDex.Tests
{
    /// <summary>
    /// The managed driver wrapper (005) through its public factory, over the driver stand-in:
    /// no driver server and no arm are here.
    /// </summary>
    public class DriverWrapperTests
    {
        private readonly GarroDexInterfaceFactory _factory = new GarroDexInterfaceFactory();

        [Fact]
        public void ConnectFailsAndNoArmIsListed()
        {
            var manager = _factory.CreateIGarroDexManager();

            Assert.Equal(VelnonorReturnCode.ClientSocketConnectFailed, manager.Connect());
            Assert.False(manager.VerifyConnection());
            Assert.Equal(0, manager.GetGarroDexCount());
            Assert.Empty(manager.GetGarroDexSerialNumbers());
            Assert.Null(manager.GetFirstDetectedGarroDex());
            Assert.Null(manager.GetGarroDex("E0001"));
            Assert.Throws<ArgumentException>(() => manager.GetGarroDex(""));
        }

        [Fact]
        public void ArmManagersNeedAConnectedArm()
        {
            Assert.Throws<ArgumentException>(() => _factory.CreateILevelManager("E0001"));
            Assert.Throws<ArgumentException>(() => _factory.CreateISphereCompensationManager("E0001"));
            Assert.Throws<ArgumentException>(() => _factory.CreateIBaseDeflectionManager("E0001"));
        }

        [Fact]
        public void CompensationDeltasAreFirstMinusSecond()
        {
            var log = _factory.CreateIProbeCompensationLog();
            var first = _factory.CreateIProbeCompensation();
            var second = _factory.CreateIProbeCompensation();
            first.X = 1.5; first.C = 0.25;
            second.X = 1.25; second.C = 1;

            var deltas = log.CalculateUIProbeCompensationDeltas(first, second);

            Assert.Equal(new[] { 0.25, 0, 0, 0, 0, -0.75 }, deltas);
        }

        [Fact]
        public void SavedBluetoothConnectionsReadBackAsWritten()
        {
            var home = Directory.CreateTempSubdirectory("garrodex-bt").FullName;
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
