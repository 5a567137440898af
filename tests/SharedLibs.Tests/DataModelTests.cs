using DataModel.Monitoring;
using Xunit;

namespace SharedLibs.Tests;

public class DataModelTests
{
    private static Alarm Unsaved(double averageChange, double threshold, AlarmMode mode)
        => new Alarm("scan", "alarms", averageChange, threshold, mode, AlarmType.Warning, null, save: false);

    [Theory]
    [InlineData(5.1, AlarmMode.Positive, true)]
    [InlineData(5.0, AlarmMode.Positive, false)]
    [InlineData(-5.1, AlarmMode.Positive, false)]
    [InlineData(-5.1, AlarmMode.Negative, true)]
    [InlineData(5.1, AlarmMode.Negative, false)]
    [InlineData(-5.1, AlarmMode.PositiveAndNegative, true)]
    [InlineData(5.1, AlarmMode.PositiveAndNegative, true)]
    [InlineData(50, AlarmMode.None, false)]
    public void AlarmTriggersOnlyBeyondTheThresholdInItsDirection(double averageChange, AlarmMode mode, bool triggered)
    {
        var alarm = Unsaved(averageChange, 5.0, mode);
        Assert.Equal(triggered, alarm.IsTriggered);
        Assert.Equal(triggered, alarm.IsActive);
    }

    [Fact]
    public void AlarmLoadsFromItsSavedFile()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "scan_Alarm.xml");
        try
        {
            File.WriteAllText(file,
                "<Alarm FileName=\"scan\" AverageChange=\"3.456\" AlarmThreshold=\"2\" AlarmMode=\"0\" AlarmType=\"1\" Cleared=\"True\" ClearedDate=\"2024-05-01T10:00:00\" />");

            var alarm = new Alarm(null, file);

            Assert.Equal("scan", alarm.FileName);
            Assert.Equal(AlarmMode.Positive, alarm.AlarmSetting);
            Assert.Equal(AlarmType.Alarm, alarm.AlarmType);
            Assert.True(alarm.IsTriggered);
            Assert.False(alarm.IsActive);
            Assert.Equal($"Alarm - Change: {System.Math.Round(3.456, 2)}mm - Threshold: 2mm", alarm.Description);
        }
        finally
        {
            Directory.Delete(Path.GetDirectoryName(file), true);
        }
    }
}
